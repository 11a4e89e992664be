using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;

namespace MelbeTro.Helpers
{
    public static class EnumHelper
    {
        /// <summary>The member's [Description], or its name when it has none.</summary>
        public static string retornaDescricao(this Enum valor)
        {
            if (valor == null)
                return null;

            var campo = valor.GetType().GetField(valor.ToString());
            var descricao = campo?.GetCustomAttribute<DescriptionAttribute>();
            return descricao != null ? descricao.Description : valor.ToString();
        }

        /// <summary>The member with this name (any case), e.g. a state's acronym.</summary>
        public static T ToEnum<T>(string valor) where T : struct
        {
            return (T)Enum.Parse(typeof(T), valor.Trim(), true);
        }

        /// <summary>The member whose [XmlEnum] name is this text (or, failing that, whose own name is).</summary>
        public static T ParseXmlEnum<T>(string valor) where T : struct
        {
            foreach (var campo in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                var xmlEnum = campo.GetCustomAttribute<XmlEnumAttribute>();
                if (xmlEnum != null && xmlEnum.Name == valor)
                    return (T)campo.GetValue(null);
            }
            return ToEnum<T>(valor);
        }
    }
}
