/*
 * Holds every field of one boleto record as a flat set of properties, together with joined payer,
 * note-number, installment and bank text. Most codes and digits are strings, so leading zeros are
 * kept and no format is checked here. Money fields are decimal, and the two dates are non-nullable
 * DateTime. The class holds values only; it neither computes digits nor validates them.
 */
using System;

namespace MelbeTro.Domain.DTO
{
    public class BoletoDTO
    {
        public long bol_id { get; set; }
        public long loc_id { get; set; }
        public long pes_id { get; set; }
        public string pes_nome { get; set; }
        public string ban_id { get; set; }
        public string bol_moeda { get; set; }
        public string bol_localpagamento { get; set; }
        public string bol_tiporegistro { get; set; }
        public string bol_tipocarteira { get; set; }
        public string bol_nossonumero { get; set; }
        public string bol_dvnossonumero { get; set; }
        public string bol_dvprimeirocampo { get; set; }
        public string bol_dvsegundocampo { get; set; }
        public string bol_dvterceirocampo { get; set; }
        public string bol_agencia { get; set; }
        public string bol_dvagencia { get; set; }
        public string bol_unidadeatendimento { get; set; }
        public string bol_cedente { get; set; }
        /// <summary>
        /// A bool, so an unset status reads as false.
        /// </summary>
        public bool bol_status { get; set; }
        public string bol_digitoverificador { get; set; }
        public string bol_fatorvencimento { get; set; }
        /// <summary>
        /// decimal avoids the binary rounding of double; unset amounts read as 0m.
        /// </summary>
        public decimal bol_valor { get; set; }
        public decimal bol_valordeducoes { get; set; }
        /// <summary>
        /// Non-nullable DateTime: if never assigned it holds DateTime.MinValue rather than null, so
        /// check for that value where a missing date matters.
        /// </summary>
        public DateTime bol_dataemissao { get; set; }
        public string bol_especie { get; set; }
        public string bol_tipodocumento { get; set; }
        public DateTime bol_datavencimento { get; set; }
        public string bol_nomesacado { get; set; }
        public string bol_enderecosacado { get; set; }
        public string bol_cidadesacado { get; set; }
        public string bol_ufsacado { get; set; }
        public string bol_cpfcnpjsacado { get; set; }
        public string bol_tipopessoasacado { get; set; }
        public string bol_cepsacado { get; set; }
        /// <summary>
        /// The only nullable field in the class; null here means no note number is attached, while
        /// prc_numeroparcela and prc_status default to 0.
        /// </summary>
        public Nullable<long> ntf_numero { get; set; }
        public int prc_numeroparcela { get; set; }
        public int prc_status { get; set; }
        public string ban_descricao { get; set; }
    }
}
