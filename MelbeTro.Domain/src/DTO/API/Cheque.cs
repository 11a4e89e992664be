/*
 * Holds one cheque's data as plain auto-properties with no behaviour, and nothing in it checks the
 * agency, number, dates, amount or emitter document values.
 */
namespace MelbeTro.Domain.DTO.API
{
    public class Cheque
    {
        public long chq_id { get; set; }
        public long loc_id { get; set; }
        public string ban_id { get; set; }
        /// <summary>
        /// mcc_id is the only nullable id here; loc_id and pes_id read 0 when unset, and ban_id is
        /// a string rather than a number.
        /// </summary>
        public long? mcc_id { get; set; }
        public long pes_id { get; set; }
        public string chq_agencia { get; set; }
        public string chq_numero { get; set; }
        /// <summary>
        /// chq_dataemissao, chq_bompara and chq_emissorclientedesde are strings, so their format is
        /// whatever the sender supplies and any parsing into dates is up to the reader.
        /// </summary>
        public string chq_dataemissao { get; set; }
        public string chq_bompara { get; set; }
        /// <summary>
        /// chq_valor is a decimal, which keeps base-10 amounts exact; chq_status is a plain int
        /// that defaults to 0.
        /// </summary>
        public decimal chq_valor { get; set; }
        public string chq_codigocompensacao { get; set; }
        public string chq_c1 { get; set; }
        public string chq_c2 { get; set; }
        public string chq_c3 { get; set; }
        public string chq_serie { get; set; }
        public string chq_contacorrente { get; set; }
        public string chq_nomeemissor { get; set; }
        public string chq_cpfcnpjemissor { get; set; }
        public string chq_rgieemissor { get; set; }
        public string chq_telefoneemissor { get; set; }
        public string chq_emissorclientedesde { get; set; }
        public string chq_observacao { get; set; }
        public int chq_status { get; set; }
        public string chq_cmc7 { get; set; }
    }
}
