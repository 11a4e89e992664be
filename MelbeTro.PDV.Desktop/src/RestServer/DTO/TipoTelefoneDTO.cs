/*
 * Phone type: an integer id and its description.
 */
namespace MelbeTro.PDV.Desktop.RestServer.DTO
{
    public class TipoTelefoneDTO
    {
        public int tpt_id { get; set; }
        public string tpt_descricao { get; set; }
    }
}
