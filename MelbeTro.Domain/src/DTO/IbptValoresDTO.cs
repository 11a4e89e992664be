/*
 * Holds an IBPT key and four tax amounts: federal, state, municipal and total.
 */
namespace MelbeTro.Domain.DTO
{
    public class IbptValoresDTO
    {
        public string chaveIbpt { get; set; }
        public decimal valorIbptFederal { get; set; }
        public decimal valorIbptEstadual { get; set; }
        public decimal valorIbptMunicipal { get; set; }
        /// <summary>
        /// Stored separately from the three parts, so it is not recomputed; for example, setting
        /// 1.20, 0.80 and 0 leaves this at 0 unless 2.00 is assigned too.
        /// </summary>
        public decimal valorIbptTotal { get; set; }
    }
}
