/*
 * A link row that pairs one ltp_id with one ven_id. Both are non-nullable longs.
 */
namespace MelbeTro.Domain.DTO
{
    public class listapreco_vendedorDTO
    {
        public long ltp_id { get; set; }
        public long ven_id { get; set; }
    }
}
