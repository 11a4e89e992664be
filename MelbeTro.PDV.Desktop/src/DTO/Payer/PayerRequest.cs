/*
 * Shape of a payment command: a command string plus a decimal value and string fields for the
 * payer id, installments and payment method, type and subtype.
 */
namespace MelbeTro.PDV.Desktop.DTO.Payer {
    public class PayerRequest {
        public string command { get; set; }
        public decimal value { get; set; }
        public string idPayer { get; set; }
        /// <summary>
        /// Installments is a string here, not a number, and nothing in the class converts it.
        /// </summary>
        public string installments { get; set; }
        public string paymentMethod { get; set; }
        public string paymentType { get; set; }
        public string paymentMethodSubType { get; set; }
    }
}
