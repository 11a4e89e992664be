/*
 * One payment method's total for a cash movement, with its type code and a system-default flag.
 */
namespace MelbeTro.Domain.DTO
{
    public class FormaPagamentoMovimentoCaixaDTO
    {
        public long fpg_id { get; set; }
        public string fpg_descricao { get; set; }
        public int fpg_tipopagamento { get; set; }
        /// <summary>
        /// A stored total; nothing here sums it from individual movements.
        /// </summary>
        public decimal valorMovimento { get; set; }
        public bool fpg_padraosistema { get; set; }
    }
}
