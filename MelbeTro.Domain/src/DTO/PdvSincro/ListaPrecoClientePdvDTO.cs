/*
 * Links one price list to one customer by their ids.
 */
namespace MelbeTro.Domain.DTO.PdvSincro
{
    public class ListaPrecoClientePdvDTO
    {
        public long ltp_id { get; set; }
        public long cli_id { get; set; }
    }
}
