/*
 * One import check result: message, line number, field name, and whether it marks an error.
 */
namespace MelbeTro.Domain.DTO
{
    public class ValidacaoImportacaoDTO
    {
        public string mensagem { get; set; }
        public int linha { get; set; }
        public string campo { get; set; }
        public bool possuiErro { get; set; }
    }
}
