/*
 * User summary with an optional Id beside usu_id, plus name, e-mail, active flag and a device
 * number.
 */
namespace MelbeTro.PDV.Desktop.RestServer.DTO
{
    public class UsuarioDTO
    {
        public int? Id { get; set; }
        public long usu_id { get; set; }
        public string usu_nome { get; set; }
        public string usu_email { get; set; }
        public bool usu_ativo { get; set; }
        public int numeroDispositivo { get; set; }
    }
}
