/*
 * Describes the transport block of an NF-e for XmlSerializer. transp points to the carrier, the
 * vehicle and a list of volumes, and each volume carries its own list of seals. Optional numbers
 * are nullable and left out through ShouldSerialize methods. The two weights go through
 * ValorHelper.Arredondar with 3 places on set and get.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using MelbeTro.Domain.Enuns;
using MelbeTro.Helpers;

namespace MelbeTro.Domain.Entities.NFe.Informacoes.Transporte
{
    /// <summary>
    /// Informações do transporte (grupo X).
    /// </summary>
    public class transp
    {
        /// <summary>
        /// Nullable so the freight mode can be left out; ShouldSerializemodFrete checks it.
        /// </summary>
        public ModalidadeFrete? modFrete { get; set; }

        public transporta transporta { get; set; }

        public veicTransp veicTransp { get; set; }

        /// <summary>
        /// [XmlElement] on the list writes each volume as a sibling vol element with no wrapper,
        /// and a null list writes nothing.
        /// </summary>
        [XmlElement("vol")]
        public List<vol> vol { get; set; }

        public bool ShouldSerializemodFrete() { return modFrete.HasValue; }
    }

    public class transporta
    {
        public string CNPJ { get; set; }

        public string CPF { get; set; }

        public string xNome { get; set; }

        public string IE { get; set; }

        public string xEnder { get; set; }

        public string xMun { get; set; }

        public string UF { get; set; }
    }

    public class veicTransp
    {
        public string placa { get; set; }

        public string UF { get; set; }

        public string RNTC { get; set; }
    }

    public class vol
    {
        private decimal? _pesoL;
        private decimal? _pesoB;

        public int? qVol { get; set; }

        public string esp { get; set; }

        public string marca { get; set; }

        public string nVol { get; set; }

        /// <summary>
        /// Weights use 3 places, not the 2 used for money values.
        /// </summary>
        public decimal? pesoL
        {
            get { return ValorHelper.Arredondar(this._pesoL, 3); }
            set { this._pesoL = ValorHelper.Arredondar(value, 3); }
        }

        public decimal? pesoB
        {
            get { return ValorHelper.Arredondar(this._pesoB, 3); }
            set { this._pesoB = ValorHelper.Arredondar(value, 3); }
        }

        /// <summary>
        /// Same flat layout as vol: each seal becomes its own lacres element.
        /// </summary>
        [XmlElement("lacres")]
        public List<lacres> lacres { get; set; }

        public bool ShouldSerializeqVol() { return qVol.HasValue; }

        public bool ShouldSerializepesoL() { return pesoL.HasValue; }

        public bool ShouldSerializepesoB() { return pesoB.HasValue; }
    }

    public class lacres
    {
        public string nLacre { get; set; }
    }
}
