/*
 * Links orc_id to for_id and pes_nome. orc_datainclusao is held as text here, not as a DateTime.
 */
namespace MelbeTro.Domain.DTO
{
    public class OrdemCompraFornecedor
    {
        public long orc_id { get; set; }
        public long for_id { get; set; }
        public string pes_nome { get; set; }
        public string orc_datainclusao { get; set; }
    }
}
