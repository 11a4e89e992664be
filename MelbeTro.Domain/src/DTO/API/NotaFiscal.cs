/*
 * Plain data holder with no logic: a NotaFiscal header of ids, flags, dates and optional amounts,
 * which nests one NotaFiscalDestinatario, one NotaFiscalTransportadora and lists of NotaFiscalItem
 * and NotaFiscalFaturamento declared alongside it. Nothing here checks or links these parts, so
 * any rule tying them together must be applied by the code that fills or reads the object.
 */
namespace MelbeTro.Domain.DTO.API
{
    using System;
    using System.Collections.Generic;

    public class NotaFiscal
    {
        /// <summary>
        /// Nullable ids stay null when unset, while ope_id below is a plain long and reads 0 when
        /// never assigned.
        /// </summary>
        public long? ntf_id { get; set; }

        public long? pdv_id { get; set; }

        public long? ven_id { get; set; }

        public long? ctg_id { get; set; }

        public long ope_id { get; set; }

        public long? ser_id { get; set; }

        public int ntf_consumidorfinal { get; set; }

        public bool ntf_docfiscal { get; set; }

        public DateTime ntf_dataemissao { get; set; }

        public string ntf_infcomplementar { get; set; }

        public string ntf_infadicionafisco { get; set; }

        public decimal? valorFrete { get; set; }

        public decimal? valorSeguro { get; set; }

        public decimal? valorDesconto { get; set; }

        public decimal? valorAcrescimo { get; set; }

        public long? orc_id { get; set; }

        public long? vnc_id { get; set; }

        public long? ped_id { get; set; }

        public int ntf_indicadorpresenca { get; set; }

        public NotaFiscalDestinatario notaFiscalDestinatario { get; set; }

        /// <summary>
        /// Neither list is initialised, so each is null rather than empty until assigned.
        /// </summary>
        public List<NotaFiscalItem> notaFiscalItem { get; set; }

        public NotaFiscalTransportadora notaFiscalTransportadora { get; set; }

        public List<NotaFiscalFaturamento> notaFiscalFaturamento { get; set; }
    }
}
