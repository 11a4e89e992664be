/*
 * Marital-status entry with an optional id and its description.
 */
namespace MelbeTro.PDV.Desktop.RestServer.DTO
{
    public class EstadoCivilDTO
    {
        public int? ecv_id { get; set; }
        public string ecv_descricao { get; set; }
    }
}
