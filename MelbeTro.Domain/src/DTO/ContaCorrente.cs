/*
 * Holds a bank account record: bank id as a string, agency address fields, account and agency
 * numbers with check digits, manager contact, an optional credit limit, an opening balance with
 * its date, and the users allowed to see the balance.
 */
using System;
using System.Collections.Generic;
namespace MelbeTro.Domain.DTO.API
{
    public class ContaCorrente
    {
        public long? ctc_id { get; set; }

        public string ban_id { get; set; }

        public bool ctc_ativo { get; set; }

        public string ctc_bairroagencia { get; set; }

        public string ctc_cepagencia { get; set; }

        public string ctc_cidadeagencia { get; set; }

        public string ctc_complementoagencia { get; set; }

        public DateTime? ctc_datasaldoinicial { get; set; }

        public string ctc_descricao { get; set; }

        public string ctc_digitoverificadoragencia { get; set; }

        public string ctc_digitoverificadorconta { get; set; }

        public string ctc_emailgerente { get; set; }

        public string ctc_enderecoagencia { get; set; }

        public string ctc_fonegerente { get; set; }

        public string ctc_gerenteconta { get; set; }

        public decimal? ctc_limitecredito { get; set; }

        /// <summary>
        /// ctc_nroagencia and ctc_numeroagencia are separate strings; nothing here ties one to the
        /// other.
        /// </summary>
        public string ctc_nroagencia { get; set; }

        public string ctc_numeroconta { get; set; }

        public string ctc_numeroagencia { get; set; }

        public string ctc_observacoes { get; set; }

        public string ctc_operacao { get; set; }

        public string ctc_ufagencia { get; set; }

        public int? ctc_unidadeatendimento { get; set; }

        /// <summary>
        /// ctc_saldoinicial and ctc_datasaldoinicial are both nullable and are set independently.
        /// </summary>
        public decimal? ctc_saldoinicial { get; set; }

        public int tcc_id { get; set; }

        public long? ctg_id { get; set; }

        /// <summary>
        /// Null until assigned, not an empty list.
        /// </summary>
        public List<Usuario> usuariosPermissaoSaldo { get; set; }
    }
}
