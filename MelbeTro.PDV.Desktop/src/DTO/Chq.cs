/*
 * Pairs a nullable long id with one string; DadosFormaPagamentoDTO keeps a list of these.
 */
namespace MelbeTro.PDV.Desktop.DTO
{
    public class Chq
    {
        public long? chq_id { get; set; }
        public string chq_agencia { get; set; }
    }
}
