/*
 * A key and four decimal values; nothing here checks that valorIbptTotal equals the other three
 * summed.
 */
namespace MelbeTro.PDV.Desktop.DTO
{
    public class IbptDTO
    {
        public string chaveIbpt { get; set; }
        public decimal valorIbptFederal { get; set; }
        public decimal valorIbptEstadual { get; set; }
        public decimal valorIbptMunicipal { get; set; }
        public decimal valorIbptTotal { get; set; }
    }
}
