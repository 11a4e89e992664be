/*
 * One fpg_/cpg_ pair with description strings and a decimal rcc_valor; cpg_id is nullable while
 * fpg_id is not.
 */
namespace MelbeTro.PDV.Desktop.DTO
{
    public class ResumoRecebimentoCartaoDTO
    {
        public long fpg_id { get; set; }
        public string fpg_descricao { get; set; }
        public long? cpg_id { get; set; }
        public string cpg_descricao { get; set; }
        public decimal rcc_valor { get; set; }
 
    }

}
