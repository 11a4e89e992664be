namespace MelbeTro.Domain.DTO.API
{
    /// <summary>
    /// Alíquotas de ICMS de uma tributação para um par de UFs, como chegam da interface.
    /// </summary>
    public class IcmsOrigemDestino
    {
        public long icm_id { get; set; }
        public string cst_id { get; set; }
        public string cso_id { get; set; }
        public string iod_uforigem { get; set; }
        public string iod_ufdestino { get; set; }
        public decimal iod_percicms { get; set; }
        public decimal iod_percicmsreducaobc { get; set; }
        public decimal iod_percdiferimentoicms { get; set; }
        public string iod_observacao { get; set; }
    }
}
