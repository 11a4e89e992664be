using System.Xml.Serialization;
using MelbeTro.Domain.Enuns;

namespace MelbeTro.Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Municipal
{
    /// <summary>
    /// ISSQN do item de serviço (grupo U).
    /// </summary>
    public class ISSQN
    {
        public decimal vBC { get; set; }

        public decimal vAliq { get; set; }

        public decimal vISSQN { get; set; }

        public long cMunFG { get; set; }

        public string cListServ { get; set; }

        public decimal? vDeducao { get; set; }

        public decimal? vOutro { get; set; }

        public decimal? vDescIncond { get; set; }

        public decimal? vDescCond { get; set; }

        public decimal? vISSRet { get; set; }

        [XmlElement("indISS")]
        public IndicadorISS IndicadorIss { get; set; }

        public string cServico { get; set; }

        public long? cMun { get; set; }

        public int? cPais { get; set; }

        public string nProcesso { get; set; }

        public indIncentivo indIncentivo { get; set; }

        public bool ShouldSerializevDeducao() { return vDeducao.HasValue; }

        public bool ShouldSerializevOutro() { return vOutro.HasValue; }

        public bool ShouldSerializevDescIncond() { return vDescIncond.HasValue; }

        public bool ShouldSerializevDescCond() { return vDescCond.HasValue; }

        public bool ShouldSerializevISSRet() { return vISSRet.HasValue; }

        public bool ShouldSerializecMun() { return cMun.HasValue; }

        public bool ShouldSerializecPais() { return cPais.HasValue; }
    }
}
