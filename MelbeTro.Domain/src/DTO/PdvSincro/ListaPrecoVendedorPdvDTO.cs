/*
 * Links one price list to one seller by their ids.
 */
namespace MelbeTro.Domain.DTO.PdvSincro
{
    public class ListaPrecoVendedorPdvDTO
    {
        public long ltp_id { get; set; }
        public long ven_id { get; set; }
    }
}
