/*
 * Describes one PDV chamado attachment, whose file content travels as a Base64 string along with
 * its type and names.
 */
namespace MelbeTro.PDV.Desktop.DTO
{
    public class AnexoChamadoPdvDTO
    {
        public string id { get; set; }
        public string base64 { get; set; }
        public string tipoArquivo { get; set; }
        public string nome { get; set; }
        public string nomeArquivo { get; set; }
    }
}
