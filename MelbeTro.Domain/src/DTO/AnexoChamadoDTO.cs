/*
 * Carries one attachment as strings: an id, a base64 field, the file type and two names.
 */
namespace MelbeTro.Domain.DTO
{
    public class AnexoChamadoDTO
    {
        public string id { get; set; }
        public string base64 { get; set; }
        public string tipoArquivo { get; set; }
        public string nome { get; set; }
        public string nomeArquivo { get; set; }
    }
}
