/*
 * Wraps a single nullable usu_id for the selected user.
 */
namespace MelbeTro.Domain.DTO.API
{
    public class VendedorUsuarioSelecionado
    {
        public long? usu_id { get; set; }
    }
}
