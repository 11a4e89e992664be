/*
 * Describes payment information: pag holds the detPag entries, written as repeated <detPag>
 * elements with no wrapper, and an optional change amount. Each detPag has a payment type, an
 * amount and an optional card group. Amounts go through ValorHelper.Arredondar with 2 on set and
 * get. Nullable fields are paired with ShouldSerialize methods, so null ones are left out.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using MelbeTro.Domain.Enuns;
using MelbeTro.Helpers;

namespace MelbeTro.Domain.Entities.NFe.Informacoes.Pagamento
{
    /// <summary>
    /// Informações de pagamento (grupo YA).
    /// </summary>
    public class pag
    {
        private decimal? _vTroco;

        /// <summary>
        /// A null or empty list writes no &lt;detPag&gt; element.
        /// </summary>
        [XmlElement("detPag")]
        public List<detPag> detPag { get; set; }

        public decimal? vTroco
        {
            get { return ValorHelper.Arredondar(this._vTroco, 2); }
            set { this._vTroco = ValorHelper.Arredondar(value, 2); }
        }

        public bool ShouldSerializevTroco() { return vTroco.HasValue; }
    }

    public class detPag
    {
        private decimal _vPag;

        public IndicadorPagamento? indPag { get; set; }

        /// <summary>
        /// tPag and vPag are non-nullable and always written for every entry.
        /// </summary>
        public MelbeTro.Domain.Enuns.FormaPagamento tPag { get; set; }

        public decimal vPag
        {
            get { return ValorHelper.Arredondar(this._vPag, 2); }
            set { this._vPag = ValorHelper.Arredondar(value, 2); }
        }

        /// <summary>
        /// A null card writes no &lt;card&gt; element.
        /// </summary>
        public card card { get; set; }

        public bool ShouldSerializeindPag() { return indPag.HasValue; }
    }

    /// <summary>
    /// Grupo de cartões, PIX e outros pagamentos eletrônicos.
    /// </summary>
    public class card
    {
        /// <summary>
        /// tpIntegra is not nullable and is always written inside &lt;card&gt;, while tBand is left
        /// out when null.
        /// </summary>
        public TipoIntegracaoPagamento tpIntegra { get; set; }

        public string CNPJ { get; set; }

        public MelbeTro.Domain.Enuns.BandeiraCartao? tBand { get; set; }

        public string cAut { get; set; }

        public bool ShouldSerializetBand() { return tBand.HasValue; }
    }
}
