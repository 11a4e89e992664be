/*
 * Property bag describing a current account: ids, bank, number and agency data, manager contact,
 * type, balance, credit limit and an initial-balance date. It holds no logic; every field is a
 * settable auto-property.
 */
using System;

namespace MelbeTro.PDV.Desktop.DTO
{
    public class ContaCorrenteDTO
    {
        public long? loc_id { get; set; }
        public int? emp_id { get; set; }
        /// <summary>
        /// ctc_id is a non-null long while loc_id and emp_id are nullable, so a new instance has
        /// ctc_id 0.
        /// </summary>
        public long ctc_id { get; set; }
        public string ctc_descricao { get; set; }
        public string ctc_numeroconta { get; set; }
        public string ctc_numeroagencia { get; set; }
        public bool? ctc_ativo { get; set; }
        public string ban_id { get; set; }
        public string ban_descricao { get; set; }
        /// <summary>
        /// Nullable decimal; null is not the same as a zero balance.
        /// </summary>
        public decimal? saldo { get; set; }
        public string ctc_gerenteconta { get; set; }
        public string ctc_fonegerente { get; set; }
        public int? tcc_id { get; set; }
        public string tcc_descricao { get; set; }
        /// <summary>
        /// Non-nullable even though tcc_id is nullable, so it reads 0 whenever the type was not
        /// filled.
        /// </summary>
        public int tcc_tipoconta { get; set; }
        public string ctc_digitoverificadoragencia { get; set; }
        public string ctc_digitoverificadorconta { get; set; }
        public string ctc_observacoes { get; set; }
        public string ctc_emailgerente { get; set; }
        public string ctc_cepagencia { get; set; }
        public decimal? ctc_limitecredito { get; set; }
        public string ctc_enderecoagencia { get; set; }
        public string ctc_nroagencia { get; set; }
        public string ctc_bairroagencia { get; set; }
        public string ctc_complementoagencia { get; set; }
        public string ctc_cidadeagencia { get; set; }
        public string ctc_ufagencia { get; set; }
        public int? ctc_unidadeatendimento { get; set; }
        /// <summary>
        /// Nullable DateTime; null when no initial-balance date is set.
        /// </summary>
        public DateTime? ctc_datasaldoinicial { get; set; }
    }
}
