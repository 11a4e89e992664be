using System.Collections.Generic;
using System.Xml.Serialization;
using MelbeTro.Domain.Enuns;

namespace MelbeTro.Domain.Entities.NFe.Informacoes.Pagamento
{
    /// <summary>
    /// Informações de pagamento (grupo YA).
    /// </summary>
    public class pag
    {
        [XmlElement("detPag")]
        public List<detPag> detPag { get; set; }

        public decimal? vTroco { get; set; }

        public bool ShouldSerializevTroco() { return vTroco.HasValue; }
    }

    public class detPag
    {
        public IndicadorPagamento? indPag { get; set; }

        public MelbeTro.Domain.Enuns.FormaPagamento tPag { get; set; }

        public decimal vPag { get; set; }

        public card card { get; set; }

        public bool ShouldSerializeindPag() { return indPag.HasValue; }
    }

    /// <summary>
    /// Grupo de cartões, PIX e outros pagamentos eletrônicos.
    /// </summary>
    public class card
    {
        public TipoIntegracaoPagamento tpIntegra { get; set; }

        public string CNPJ { get; set; }

        public MelbeTro.Domain.Enuns.BandeiraCartao? tBand { get; set; }

        public string cAut { get; set; }

        public bool ShouldSerializetBand() { return tBand.HasValue; }
    }
}
