/*
 * Payment method with id, description, optional default condition and discount, a principal flag
 * and a numeric payment type.
 */
namespace MelbeTro.PDV.Desktop.RestServer.DTO
{
    public class FormaPagamentoDTO
    {
        public long fpg_id { get; set; }
        public string fpg_descricao { get; set; }
        public long? fpg_condicaopadrao { get; set; }
        public bool fpg_principal { get; set; }
        public int fpg_tipopagamento { get; set; }
        public decimal? fpg_descontopadrao { get; set; }
    }
}
