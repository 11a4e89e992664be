/*
 * One cheque taken at the PDV: bank, branch, number, account, amount, issuer identity, status and
 * CMC7 line, with optional movement links.
 */
using System;

namespace MelbeTro.PDV.Desktop.DTO
{
    public class ChequesPdvDTO
    {
        public long chq_id { get; set; }
        public long pes_id { get; set; }
        public string ban_id { get; set; }
        public string chq_agencia { get; set; }
        public string chq_numero { get; set; }
        public DateTime chq_dataemissao { get; set; }
        public decimal chq_valor { get; set; }
        public string chq_codigocompensacao { get; set; }
        public string chq_serie { get; set; }
        public string chq_contacorrente { get; set; }
        public string chq_c1 { get; set; }
        public string chq_c2 { get; set; }
        public string chq_c3 { get; set; }
        public long ClienteId { get; set; }
        /// <summary>
        /// Optional; when null, only chq_dataemissao dates the cheque.
        /// </summary>
        public DateTime? chq_bompara { get; set; }
        /// <summary>
        /// mcc_id and MovimentoCaixaId are both nullable and stay null when the cheque is not tied
        /// to those records.
        /// </summary>
        public long? mcc_id { get; set; }
        public string chq_nomeemissor { get; set; }
        public string chq_cpfcnpjemissor { get; set; }
        public string chq_rgieemissor { get; set; }
        public string chq_telefoneemissor { get; set; }
        public int? chq_emissorclientedesde { get; set; }
        public string chq_observacao { get; set; }
        /// <summary>
        /// A plain int status code; chq_id, pes_id and ClienteId are non-nullable and read 0 when
        /// unset.
        /// </summary>
        public int chq_status { get; set; }
        public string chq_cmc7 { get; set; }
        public long? MovimentoCaixaId { get; set; }
    }
}
