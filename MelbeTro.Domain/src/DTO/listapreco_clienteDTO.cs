/*
 * A link row that pairs one ltp_id with one cli_id. Both are non-nullable longs.
 */
namespace MelbeTro.Domain.DTO
{
    public class listapreco_clienteDTO
    {
        public long ltp_id { get; set; }
        public long cli_id { get; set; }
    }
}
