using System.Collections.Generic;
using System.Xml.Serialization;

namespace MelbeTro.Domain.Entities.NFe.Informacoes.Cobranca
{
    /// <summary>
    /// Cobrança (grupo Y): fatura and duplicatas.
    /// </summary>
    public class cobr
    {
        public fat fat { get; set; }

        [XmlElement("dup")]
        public List<dup> dup { get; set; }
    }

    public class fat
    {
        public string nFat { get; set; }

        public decimal? vOrig { get; set; }

        public decimal? vDesc { get; set; }

        public decimal? vLiq { get; set; }

        public bool ShouldSerializevOrig() { return vOrig.HasValue; }

        public bool ShouldSerializevDesc() { return vDesc.HasValue; }

        public bool ShouldSerializevLiq() { return vLiq.HasValue; }
    }

    public class dup
    {
        public string nDup { get; set; }

        public string dVenc { get; set; }

        public decimal vDup { get; set; }
    }
}
