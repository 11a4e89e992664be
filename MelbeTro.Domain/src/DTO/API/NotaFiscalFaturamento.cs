/*
 * Describes one billing entry of a NotaFiscal: a required fpg_id and nfp_valor, optional ids, and
 * three child lists whose element types Parcelas, Cheques and Antecipacoes are declared below. The
 * classes only carry data; nothing checks that parcel, cheque or advance amounts add up to
 * nfp_valor, so a caller needing that has to check it.
 */
using System;
using System.Collections.Generic;

namespace MelbeTro.Domain.DTO.API
{
    public class NotaFiscalFaturamento
    {
        public long? nfp_id { get; set; }

        /// <summary>
        /// Not nullable, so an unset value is 0, unlike the optional ids around it.
        /// </summary>
        public long fpg_id { get; set; }

        public long? cpg_id { get; set; }

        public long? ctc_id { get; set; }

        public decimal nfp_valor { get; set; }

        public string nfp_codigovalepresente { get; set; }

        public long? bce_id { get; set; }

        public string rcc_nsu { get; set; }

        public long? pea_id { get; set; }

        /// <summary>
        /// None of the three lists is initialised, so each is null until assigned.
        /// </summary>
        public List<Parcelas> parcelas { get; set; }

        public List<Cheques> cheques { get; set; }

        public List<Antecipacoes> antecipacoes { get; set; }
    }

    /// <summary>
    /// One parcel with its number, due date, duplicate number and amount.
    /// </summary>
    public class Parcelas
    {
        public int prc_numeroparcela { get; set; }

        public DateTime prc_datavencimento { get; set; }

        public string prc_numeroduplicata { get; set; }

        public decimal prc_valor { get; set; }
    }

    /// <summary>
    /// chq_bompara and chq_emissorclientedesde are nullable dates, while chq_dataemissao is
    /// required and holds DateTime.MinValue when unset.
    /// </summary>
    public class Cheques
    {
        public string ban_id { get; set; }

        public string chq_agencia { get; set; }

        public DateTime? chq_bompara { get; set; }

        public decimal chq_valor { get; set; }

        public long pes_id { get; set; }

        public string chq_numero { get; set; }

        public DateTime chq_dataemissao { get; set; }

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

        public DateTime? chq_emissorclientedesde { get; set; }

        public string chq_observacao { get; set; }   

        public string chq_cmc7 { get; set; }
    }

    /// <summary>
    /// Names an existing advance by acf_id and how much of it, valorUtilizado, this billing entry
    /// uses.
    /// </summary>
    public class Antecipacoes
    {
        public long acf_id { get; set; }

        public decimal valorUtilizado { get; set; }
    }
}
