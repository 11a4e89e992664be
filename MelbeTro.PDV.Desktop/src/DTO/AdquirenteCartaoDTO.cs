/*
 * Holds a card acquirer's name and CNPJ as plain strings, with no validation.
 */
namespace MelbeTro.PDV.Desktop.DTO
{
    public class AdquirenteCartaoDTO
    {
        public string nome { get; set; }
        public string cnpj { get; set; }
    }
}
