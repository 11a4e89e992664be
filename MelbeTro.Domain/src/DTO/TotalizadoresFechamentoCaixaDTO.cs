/*
 * Closing totals held as plain decimals that read 0 when unset. valorVendaLiquida is stored, not
 * computed here from the other valor fields. qtdeVendas and both Nfce numbers are nullable.
 */
namespace MelbeTro.Domain.DTO
{
    public class TotalizadoresFechamentoCaixaDTO
    {
        public int? qtdeVendas { get; set; }
        public long? numeroPrimeiraNfce { get; set; }
        public long? numeroUltimaNfce { get; set; }
        public decimal valorVendaBruta { get; set; }
        public decimal valorCancelamentos { get; set; }
        public decimal valorAcrescimos { get; set; }
        public decimal valorDescontos { get; set; }
        public decimal valorVendaLiquida { get; set; }
        public decimal valorVendaDevolvida { get; set; }
    }
}
