/*
 * Minimal listing row: an id plus the e-mail and name strings.
 */
namespace MelbeTro.Domain.DTO
{
    public class ListaUsuarioDTO
    {
        public long usu_id { get; set; }
        public string usu_email { get; set; }
        public string usu_nome { get; set; }
    }
}
