using System.Xml.Serialization;
using MelbeTro.Domain.Enuns;

namespace MelbeTro.Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Federal
{
    /// <summary>
    /// Grupo IPI do item (grupo O): the enquadramento code and one of IPITrib or IPINT.
    /// </summary>
    public class IPI
    {
        public string clEnq { get; set; }

        public string CNPJProd { get; set; }

        public string cSelo { get; set; }

        public int? qSelo { get; set; }

        public int cEnq { get; set; }

        [XmlElement("IPITrib", typeof(IPITrib))]
        [XmlElement("IPINT", typeof(IPINT))]
        public IPIBasico TipoIPI { get; set; }

        public bool ShouldSerializeqSelo() { return qSelo.HasValue; }
    }

    public abstract class IPIBasico
    {
        public CSTIPI CST { get; set; }
    }

    /// <summary>
    /// IPI tributado: by rate (vBC, pIPI) or by unit (qUnid, vUnid).
    /// </summary>
    public class IPITrib : IPIBasico
    {
        public decimal? vBC { get; set; }

        public decimal? pIPI { get; set; }

        public decimal? qUnid { get; set; }

        public decimal? vUnid { get; set; }

        public decimal vIPI { get; set; }

        public bool ShouldSerializevBC() { return vBC.HasValue; }

        public bool ShouldSerializepIPI() { return pIPI.HasValue; }

        public bool ShouldSerializeqUnid() { return qUnid.HasValue; }

        public bool ShouldSerializevUnid() { return vUnid.HasValue; }
    }

    /// <summary>
    /// IPI não tributado.
    /// </summary>
    public class IPINT : IPIBasico
    {
    }

    /// <summary>
    /// IPI devolvido (grupo UA, inside impostoDevol).
    /// </summary>
    public class IPIDevolvido
    {
        public decimal vIPIDevol { get; set; }
    }
}
