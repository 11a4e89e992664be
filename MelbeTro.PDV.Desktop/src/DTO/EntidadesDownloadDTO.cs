/*
 * One selectable entry: a key, a description and a selected flag.
 */
namespace MelbeTro.PDV.Desktop.DTO
{
    public class EntidadesDownloadDTO
    {
        public string entidade { get; set; }
        public string descricao { get; set; }
        public bool selecionado { get; set; }
    }
}
