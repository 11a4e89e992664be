/*
 * Links one seller to a price list through ven_id, ltp_id and pes_id, plus the person name.
 */
namespace MelbeTro.Domain.DTO
{
    public class ListaPrecoVendedoresDTO
    {
        public long ven_id { get; set; }
        public long ltp_id { get; set; }
        public long pes_id { get; set; }
        public string pes_nome { get; set; }
    }
}
