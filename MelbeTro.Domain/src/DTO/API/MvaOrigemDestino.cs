namespace MelbeTro.Domain.DTO.API
{
    /// <summary>
    /// MVA de um NCM para um par de UFs (origem, destino).
    /// </summary>
    public class MvaOrigemDestino
    {
        public long ncm_id { get; set; }
        public string mva_uforigem { get; set; }
        public string mva_ufdestino { get; set; }
        public decimal mva_percmva { get; set; }
        public decimal mva_percaliquotaicms { get; set; }
        public decimal? mva_percaliquotaicmsreducao { get; set; }
        public decimal? mva_ajustado { get; set; }
        public decimal? mva_simplesnacional { get; set; }
        public string mva_formulabc { get; set; }
        public string mva_formulast { get; set; }
    }
}
