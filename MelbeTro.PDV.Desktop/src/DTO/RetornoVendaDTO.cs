/*
 * Sale outcome: a success flag, a details string and an optional idNotaFiscal.
 */
namespace MelbeTro.PDV.Desktop.DTO
{
    public class RetornoVendaDTO
    {
        public bool vendaRealizada { get; set; }
        public string detalhes { get; set; }
        public int? idNotaFiscal { get; set; }

        /// <summary>
        /// Leaves vendaRealizada false and both other properties null.
        /// </summary>
        public RetornoVendaDTO() { }

        /// <summary>
        /// idNotaFiscal defaults to null, so callers can pass only the flag and details.
        /// </summary>
        public RetornoVendaDTO(bool vendaRealizada, string detalhes, int? idNotaFiscal = null)
        {
            this.vendaRealizada = vendaRealizada;
            this.detalhes = detalhes;
            this.idNotaFiscal = idNotaFiscal;
        }
    }
}
