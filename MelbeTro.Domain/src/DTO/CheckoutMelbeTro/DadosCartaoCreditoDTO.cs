/*
 * Card data for checkout, nesting holder data and that holder's address. The card number and cvv
 * are strings, which keeps any leading zeros.
 */
namespace MelbeTro.Domain.DTO.CheckoutMelbeTro
{
    public class DadosCartaoCreditoDTO
    {
        public string numero { get; set; }
        public string nome { get; set; }
        public int mesValidade { get; set; }
        public int anoValidade { get; set; }
        public string cvv { get; set; }
        public DadosTitularCartaoCreditoDTO dadosTitular { get; set; }
    }

    public class DadosTitularCartaoCreditoDTO
    {
        public string cpfCnpj { get; set; }
        public EnderecoTitularCartaoCreditoDTO endereco { get; set; }
    }

}
