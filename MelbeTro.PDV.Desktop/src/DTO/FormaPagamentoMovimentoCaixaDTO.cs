/*
 * A payment form with its type, a movement total and a system-default flag, all non-null.
 */
namespace MelbeTro.PDV.Desktop.DTO
{
    public class FormaPagamentoMovimentoCaixaDTO
    {
        public long fpg_id { get; set; }
        public string fpg_descricao { get; set; }
        public int fpg_tipopagamento { get; set; }
        public decimal valorMovimento { get; set; }
        public bool fpg_padraosistema { get; set; }
    }
}
