/*
 * Models the billing group of an NF-e for XML output. cobr holds an optional invoice (fat) and a
 * list of instalments (dup). Every money value is passed through ValorHelper.Arredondar with 2,
 * both when set and when read. The invoice values are written only when they hold a value.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using MelbeTro.Helpers;

namespace MelbeTro.Domain.Entities.NFe.Informacoes.Cobranca
{
    /// <summary>
    /// Cobrança (grupo Y): fatura and duplicatas.
    /// </summary>
    public class cobr
    {
        public fat fat { get; set; }

        /// <summary>
        /// XmlElement on the list writes each item as its own dup element directly under cobr, with
        /// no wrapping element; a null or empty list writes none.
        /// </summary>
        [XmlElement("dup")]
        public List<dup> dup { get; set; }
    }

    public class fat
    {
        private decimal? _vOrig;
        private decimal? _vDesc;
        private decimal? _vLiq;

        public string nFat { get; set; }

        public decimal? vOrig
        {
            get { return ValorHelper.Arredondar(this._vOrig, 2); }
            set { this._vOrig = ValorHelper.Arredondar(value, 2); }
        }

        public decimal? vDesc
        {
            get { return ValorHelper.Arredondar(this._vDesc, 2); }
            set { this._vDesc = ValorHelper.Arredondar(value, 2); }
        }

        public decimal? vLiq
        {
            get { return ValorHelper.Arredondar(this._vLiq, 2); }
            set { this._vLiq = ValorHelper.Arredondar(value, 2); }
        }

        /// <summary>
        /// Each check tests only HasValue, so an explicit 0 is still written, and only null drops
        /// the element.
        /// </summary>
        public bool ShouldSerializevOrig() { return vOrig.HasValue; }

        public bool ShouldSerializevDesc() { return vDesc.HasValue; }

        public bool ShouldSerializevLiq() { return vLiq.HasValue; }
    }

    public class dup
    {
        private decimal _vDup;

        public string nDup { get; set; }

        public string dVenc { get; set; }

        /// <summary>
        /// vDup is non-nullable with no ShouldSerialize method, so every instalment writes it, 0
        /// included.
        /// </summary>
        public decimal vDup
        {
            get { return ValorHelper.Arredondar(this._vDup, 2); }
            set { this._vDup = ValorHelper.Arredondar(value, 2); }
        }
    }
}
