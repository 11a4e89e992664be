/*
 * Describes a dashboard panel by name, description, image, size, directive, category and minimum
 * plan, with public setters and no validation. The only constructor is protected, so instances
 * come from derived types or reflection.
 */
using System;
using System.Runtime.Serialization;


namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class PainelDashboard
    {
        [DataMember]
        public long pnd_id { get; set; }
        [DataMember]
        public string pnd_nome { get; set; }
        [DataMember]
        public string pnd_descricao { get; set; }
        public byte[] pnd_imagem { get; set; }
        [DataMember]
        public Int32 pnd_altura { get; set; }
        [DataMember]
        public Int32 pnd_largura { get; set; }
        [DataMember]
        public string pnd_diretiva { get; set; }
        public Int32 pnd_categoria { get; set; }
        public Int32 pnd_planominimo { get; set; }

        #region Construtor
        protected PainelDashboard()
        {

        }
        #endregion
    }
}
