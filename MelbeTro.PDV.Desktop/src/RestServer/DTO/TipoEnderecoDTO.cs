/*
 * Address type: an integer id and its description.
 */
namespace MelbeTro.PDV.Desktop.RestServer.DTO
{
    public class TipoEnderecoDTO
    {
        public int tpe_id { get; set; }
        public string tpe_descricao { get; set; }
    }
}
