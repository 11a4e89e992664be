namespace MelbeTro.Domain.Entities.Cobranca.Enderecador.Pix
{
    /// <summary>
    /// Cobrança imediata PIX (cob) no formato da API PIX do Bacen, enviada ao banco e devolvida por
    /// ele com txid, revisão, status, location e o texto copia e cola.
    /// </summary>
    public class CobrancaPix
    {
        public Calendario calendario { get; set; }
        public Devedor devedor { get; set; }
        public Loc loc { get; set; }
        public string location { get; set; }
        public string status { get; set; }
        public string txid { get; set; }
        public int revisao { get; set; }
        public Valor valor { get; set; }
        public string chave { get; set; }
        public string solicitacaoPagador { get; set; }
        public InfoAdicional[] infoAdicionais { get; set; }
        public string pixCopiaECola { get; set; }
    }

    public class Devedor
    {
        public string cpf { get; set; }
        public string cnpj { get; set; }
        public string nome { get; set; }
    }
}
