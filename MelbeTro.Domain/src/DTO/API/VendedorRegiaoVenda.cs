/*
 * Links a seller to one sales region through its reg_id alone.
 */
namespace MelbeTro.Domain.DTO.API
{
    public class VendedorRegiaoVenda
    {
        public long reg_id { get; set; }
    }
}
