/*
 * Plain reg_ record tied to one loc_id, with an active flag.
 */
namespace MelbeTro.Domain.DTO
{
    public class RegiaoVendaDTO
    {
        public long reg_id { get; set; }
        public long loc_id { get; set; }
        public string reg_nome { get; set; }
        public bool reg_ativo { get; set; }
    }
}
