using System.Collections.Generic;
using System.Xml.Serialization;
using MelbeTro.Domain.Enuns;

namespace MelbeTro.Domain.Entities.NFe.Informacoes.Transporte
{
    /// <summary>
    /// Informações do transporte (grupo X).
    /// </summary>
    public class transp
    {
        public ModalidadeFrete? modFrete { get; set; }

        public transporta transporta { get; set; }

        public veicTransp veicTransp { get; set; }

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
        public int? qVol { get; set; }

        public string esp { get; set; }

        public string marca { get; set; }

        public string nVol { get; set; }

        public decimal? pesoL { get; set; }

        public decimal? pesoB { get; set; }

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
