namespace MelbeTro.Domain.DTO.PdvSincro
{
    /// <summary>
    /// NCM code sent to the PDV, with the IPI CSTs for entry and exit.
    /// </summary>
    public class NcmDTO
    {
        public long ncm_id { get; set; }
        public string cip_entrada { get; set; }
        public string cip_saida { get; set; }
        public string ncm_codigo { get; set; }
        public string ncm_extipi { get; set; }
        public string ncm_descricao { get; set; }
        public decimal? ncm_percentual { get; set; }
    }
}
