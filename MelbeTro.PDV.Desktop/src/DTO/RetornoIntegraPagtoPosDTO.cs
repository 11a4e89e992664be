/*
 * Result returned by a payment terminal integration, with every field, valor and parcelas
 * included, held as a string.
 */
namespace MelbeTro.PDV.Desktop.DTO
{
    public class RetornoIntegraPagtoPosDTO
    {
        public string serial { get; set; }
        public string bandeira { get; set; }
        public string numCartao { get; set; }
        public string transacao { get; set; }
        /// <summary>
        /// valor and parcelas arrive as text and must be parsed before use as numbers.
        /// </summary>
        public string valor { get; set; }
        public string parcelas { get; set; }
        public string autorizacao { get; set; }
        public string nsu { get; set; }
        public string cnpj_adquirente { get; set; }
        public string nome_adquirente { get; set; }
        public string cnpj_estabelecimento { get; set; }
        public string nome_estabelecimento { get; set; }
        public string comprovante { get; set; }
    }
}
