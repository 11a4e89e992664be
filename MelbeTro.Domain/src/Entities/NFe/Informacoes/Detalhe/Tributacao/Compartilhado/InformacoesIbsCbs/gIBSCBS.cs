namespace MelbeTro.Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Compartilhado.InformacoesIbsCbs
{
    using System.Xml.Serialization;
    using MelbeTro.Helpers;
    using MelbeTro.Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Compartilhado.InformacoesIbsCbs.InformacoesCbs;
    using MelbeTro.Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Compartilhado.InformacoesIbsCbs.InformacoesIbs;

    /// <summary>
    /// XmlElement Order sets the element sequence in the serialized XML. XmlSerializer rejects a
    /// mix of ordered and unordered elements, so any new member needs an Order too.
    /// </summary>
    public class gIBSCBS
    {
        private decimal _vBc;
        private decimal _vIbs;

        /// <summary>
        /// Base de Cálculo do IBS e da CBS
        /// </summary>
        [XmlElement(Order = 1)]
        public decimal vBC
        {
            get { return ValorHelper.Arredondar(this._vBc, 2); }
            set { this._vBc = ValorHelper.Arredondar(value, 2); }
        }

        /// <summary>
        /// Grupo do IBS na UF
        /// </summary>
        [XmlElement(Order = 2)]
        public gIBSUF gIBSUF { get; set; }

        /// <summary>
        /// Grupo do IBS no Município
        /// </summary>
        [XmlElement(Order = 3)]
        public gIBSMun gIBSMun { get; set; }

        /// <summary>
        /// Valor do IBS
        /// </summary>
        [XmlElement(Order = 4)]
        public decimal vIBS
        {
            get
            {
                return ValorHelper.Arredondar(this._vIbs, 2);
            }
            set { this._vIbs = ValorHelper.Arredondar(value, 2); }
        }

        /// <summary>
        /// Grupo da CBS
        /// </summary>
        [XmlElement(Order = 5)]
        public gCBS gCBS { get; set; }

        /// <summary>
        /// Null group properties are left out of the XML instead of being written as empty
        /// elements.
        /// </summary>
        [XmlElement(Order = 6)]
        public gTribRegular gTribRegular { get; set; }

        [XmlElement(Order = 9)]
        public gTribCompraGov gTribCompraGov { get; set; }
    }
}
