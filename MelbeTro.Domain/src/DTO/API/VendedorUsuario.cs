/*
 * Pairs an e-mail and a nullable operation code with a selected user.
 */
namespace MelbeTro.Domain.DTO.API
{
    public class VendedorUsuario
    {
        public string email { get; set; }
        public int? operacao { get; set; }
        public VendedorUsuarioSelecionado selecionado { get; set; }
    }
}
