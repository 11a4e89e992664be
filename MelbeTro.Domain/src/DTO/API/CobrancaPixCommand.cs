namespace MelbeTro.Domain.DTO.API
{
    /// <summary>
    /// Request to create a Pix charge for the given amount and description, settled through the
    /// payment method in IdFormaPagamento.
    /// </summary>
    public class CobrancaPixCommand
    {

        /// <summary>
        /// Valor da Cobrança do Pix
        /// </summary>
        public decimal Valor { get; set; }

        /// <summary>
        /// Descrição da Cobrança do Pix
        /// </summary>
        public string Descricao { get; set; }

        /// <summary>
        /// Chave da Forma de Pagamento do Pix Saída
        /// </summary>
        public long IdFormaPagamento { get; set; }
    }
}
