/*
 * Holds the issuer and its address as plain properties for XML serialization. Strings left null
 * are omitted, and the nullable country code and phone are omitted through ShouldSerialize
 * methods.
 */
using MelbeTro.Domain.Enuns;

namespace MelbeTro.Domain.Entities.NFe.Informacoes.Emitente
{
    /// <summary>
    /// Emitente da NF-e (grupo C).
    /// </summary>
    public class emit
    {
        /// <summary>
        /// CNPJ and CPF are both strings, so either can be left null and only the filled one is
        /// written.
        /// </summary>
        public string CNPJ { get; set; }

        public string CPF { get; set; }

        public string xNome { get; set; }

        public string xFant { get; set; }

        public enderEmit enderEmit { get; set; }

        public string IE { get; set; }

        public string IEST { get; set; }

        public string IM { get; set; }

        /// <summary>
        /// Not nullable, so CRT is always written, its default enum value included.
        /// </summary>
        public CRT CRT { get; set; }
    }

    public class enderEmit
    {
        public string xLgr { get; set; }

        public string nro { get; set; }

        public string xCpl { get; set; }

        public string xBairro { get; set; }

        /// <summary>
        /// A non-nullable long, so cMun is always written, 0 included.
        /// </summary>
        public long cMun { get; set; }

        public string xMun { get; set; }

        public string UF { get; set; }

        public string CEP { get; set; }

        public int? cPais { get; set; }

        public string xPais { get; set; }

        /// <summary>
        /// Held as a number, so a leading zero in a phone number cannot be kept. It is omitted when
        /// null.
        /// </summary>
        public long? fone { get; set; }

        public bool ShouldSerializecPais() { return cPais.HasValue; }

        public bool ShouldSerializefone() { return fone.HasValue; }
    }
}
