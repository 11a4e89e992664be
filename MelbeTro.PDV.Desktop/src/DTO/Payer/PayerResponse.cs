/*
 * Result record for a payment operation. It nests the PayerRequest object alongside the outcome,
 * and a RejectionInfo for refusal details. It also holds company, store and terminal ids, acquirer
 * and flag strings, authorizer identifiers and several receipt texts. Dates, status and
 * installments are kept as raw strings and are never parsed here.
 */
namespace MelbeTro.PDV.Desktop.DTO.Payer {
    public class PayerResponse {
        /// <summary>
        /// This is a nested object, so a response can carry request fields next to its own value
        /// and payment fields.
        /// </summary>
        public PayerRequest request { get; set; }
        /// <summary>
        /// Nullable, so it stays null until assigned, unlike value, which defaults to 0.
        /// </summary>
        public long? Id { get; set; }
        public string idPayer { get; set; }
        public string operationType { get; set; }
        public string companyId { get; set; }
        public string storeId { get; set; }
        public string terminalId { get; set; }
        public string transactionDateTime { get; set; }
        public decimal value { get; set; }
        public string paymentType { get; set; }
        public string paymentMethod { get; set; }
        public string paymentMethodSubType { get; set; }
        public string installments { get; set; }
        public string paymentDate { get; set; }
        public string statusTransaction { get; set; }
        /// <summary>
        /// Null unless something assigns it, so check for null before reading rejectionCode or
        /// rejectionMessage.
        /// </summary>
        public RejectionInfo rejectionInfo { get; set; }
        public string acquirer { get; set; }
        public string flag { get; set; }
        public string thirdPartyId { get; set; }
        public string authorizerId { get; set; }
        public string authorizerUsn { get; set; }
        public string documentNumber { get; set; }
        public string service { get; set; }
        /// <summary>
        /// Four receipt variants, full and reduced for shop and customer, each stored as a single
        /// string.
        /// </summary>
        public string shopTextReceipt { get; set; }
        public string customerTextReceipt { get; set; }
        public string reducedShopPaymentReceipt { get; set; }
        public string reducedCustomerPaymentReceipt { get; set; }
        public string acquirerCNPJ { get; set; }
    }
}
