/*
 * Carries a user id, a hash string and the new password value.
 */
namespace MelbeTro.Domain.DTO.API
{
    public class AlterarSenha
    {
        public long usu_id { get; set; }

        public string hash { get; set; }

        public string novaSenha { get; set; }
    }
}
