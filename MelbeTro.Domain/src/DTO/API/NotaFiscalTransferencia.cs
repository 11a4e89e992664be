/*
 * Carries a note header with a list of items and a carrier object. The header amounts are nullable
 * decimals, and the item type NotaFiscalItemTransferencia sits beside the header class at
 * namespace level rather than nested inside it.
 */
using System;
using System.Collections.Generic;

namespace MelbeTro.Domain.DTO.API
{
    public class NotaFiscalTransferencia
    {

        /// <summary>
        /// ntf_id, ctg_id, ser_id and ped_id are nullable, while loc_id is a plain long that reads
        /// 0 when unset.
        /// </summary>
        public long? ntf_id { get; set; }
        public long? ctg_id { get; set; }
        public long loc_id { get; set; }
        public long? ser_id { get; set; }
        public DateTime ntf_dataemissao { get; set; }
        public string ntf_infcomplementar { get; set; }
        public string ntf_infadicionafisco { get; set; }
        public decimal? valorFrete { get; set; }
        public decimal? valorSeguro { get; set; }
        public decimal? valorDesconto { get; set; }
        public decimal? valorAcrescimo { get; set; }
        public long? ped_id { get; set; }

        /// <summary>
        /// Both notaFiscalItem and notaFiscalTransportadora start null until assigned.
        /// </summary>
        public List<NotaFiscalItemTransferencia> notaFiscalItem { get; set; }
        public NotaFiscalTransportadora notaFiscalTransportadora { get; set; }

    }

    public class NotaFiscalItemTransferencia
    {
        public long? nfi_id { get; set; }
        public long pro_id{ get; set; }
        public long? prg_id { get; set; }
        public int nfi_numeroitem { get; set; }
        public decimal nfi_qtde { get; set; }
        public decimal nfi_valorunitario { get; set; }
        public decimal? nfi_valordesconto { get; set; }
        public decimal? nfi_valoroutros { get; set; }
        public decimal? nfi_valorfrete { get; set; }
        public decimal? nfi_valorseguro { get; set; }
        public string nfi_informacaoadicional { get; set; }
        /// <summary>
        /// nfi_cfop and nfi_ncm are typed as ValueObjects.CFOP and ValueObjects.NCM, not as plain
        /// strings or numbers.
        /// </summary>
        public ValueObjects.CFOP nfi_cfop { get; set; }
        /// <summary>
        /// icm_id is a plain long defaulting to 0, while cso_id and cst_id are nullable.
        /// </summary>
        public long icm_id { get; set; }

        public long? cso_id { get; set; }
        public long? cst_id  { get; set; }

        public ValueObjects.NCM nfi_ncm { get; set; }
    }


}
