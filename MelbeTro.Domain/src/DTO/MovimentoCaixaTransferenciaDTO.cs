/*
 * Holds one transfer total for an account id with that account's description.
 */
namespace MelbeTro.Domain.DTO
{
    public class MovimentoCaixaTransferenciaDTO
    {
        public long ctc_id { get; set; }
        public string ctc_descricao { get; set; }
        public decimal mcc_valor { get; set; }
    }
}
