namespace MelbeTro.Domain.DTO.CheckoutMelbeTro
{
    /// <summary>
    /// Cartão tokenizado devolvido pelo gateway junto com o token.
    /// </summary>
    public class DadosCartaoCreditoTokenDTO
    {
        public string first_six_digits { get; set; }
        public string last_four_digits { get; set; }
        public string holder_name { get; set; }
        public int exp_month { get; set; }
        public int exp_year { get; set; }
        public string brand { get; set; }
    }

    /// <summary>
    /// Endereço de cobrança do titular do cartão.
    /// </summary>
    public class EnderecoTitularCartaoCreditoDTO
    {
        public string cep { get; set; }
        public string logradouro { get; set; }
        public string numero { get; set; }
        public string complemento { get; set; }
        public string bairro { get; set; }
        public string cidade { get; set; }
        public string uf { get; set; }
    }
}
