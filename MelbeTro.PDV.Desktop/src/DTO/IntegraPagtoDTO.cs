/*
 * Payment integration request: three int codes, the amount and an installment count, all non-null.
 */
namespace MelbeTro.PDV.Desktop.DTO
{
    public class IntegraPagtoDTO
    {
        public int imp_submetodopgto { get; set; }
        public int imp_metodopgto { get; set; }
        public int imp_tipopgto { get; set; }
        public decimal imp_valor { get; set; }
        public int imp_qtdeparcelas { get; set; }
    }
}
