/*
 * Models the recipient of an NF-e and its address for XML output. Identification fields are plain
 * strings, and a serializer that skips null references writes only the ones that are set. In the
 * address, cPais and fone have ShouldSerialize methods, so they are left out when null.
 */
using MelbeTro.Domain.Enuns;

namespace MelbeTro.Domain.Entities.NFe.Informacoes.Destinatario
{
    /// <summary>
    /// Destinatário da NF-e (grupo E).
    /// </summary>
    public class dest
    {
        public dest()
        {
        }

        /// <summary>
        /// Only layout 4.00 is written, so the version the callers pass changes nothing.
        /// </summary>
        public dest(VersaoServico versao)
        {
        }

        public string CNPJ { get; set; }

        public string CPF { get; set; }

        public string idEstrangeiro { get; set; }

        public string xNome { get; set; }

        public enderDest enderDest { get; set; }

        /// <summary>
        /// indIEDest is a non-nullable enum, so it always holds a value, its default if never
        /// assigned.
        /// </summary>
        public indIEDest indIEDest { get; set; }

        public string IE { get; set; }

        public string ISUF { get; set; }

        public string IM { get; set; }

        public string email { get; set; }
    }

    public class enderDest
    {
        public string xLgr { get; set; }

        public string nro { get; set; }

        public string xCpl { get; set; }

        public string xBairro { get; set; }

        /// <summary>
        /// cMun is a non-nullable long, so it is always written, as 0 when not set.
        /// </summary>
        public long cMun { get; set; }

        public string xMun { get; set; }

        public string UF { get; set; }

        public string CEP { get; set; }

        public int? cPais { get; set; }

        public string xPais { get; set; }

        public long? fone { get; set; }

        public bool ShouldSerializecPais() { return cPais.HasValue; }

        public bool ShouldSerializefone() { return fone.HasValue; }
    }
}
