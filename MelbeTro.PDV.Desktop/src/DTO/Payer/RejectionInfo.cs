/*
 * Refusal detail pair; rejectionCode is nullable, so a missing code stays null rather than
 * becoming 0.
 */
namespace MelbeTro.PDV.Desktop.DTO.Payer {
    public class RejectionInfo {
        public int? rejectionCode { get; set; }
        public string rejectionMessage { get; set; }
    }
}
