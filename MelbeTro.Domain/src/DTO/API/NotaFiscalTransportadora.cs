/*
 * Carries the transport part of a NotaFiscal: the freight modality, optional carrier and vehicle
 * ids, vehicle details as strings, the exit date and time, and optional volume weights and counts.
 */
namespace MelbeTro.Domain.DTO.API
{
    using System;

    public class NotaFiscalTransportadora
    {
        public int ntf_modalidadefrete { get; set; }

        public long? trn_id { get; set; }

        public long? trv_id { get; set; }

        public string trv_observacao { get; set; }

        public string trv_placa { get; set; }

        public string trv_uf { get; set; }

        public string trv_marca { get; set; }

        public string trv_modelo { get; set; }

        public string trv_rntc { get; set; }

        /// <summary>
        /// Not nullable, so an unset value is DateTime.MinValue rather than null.
        /// </summary>
        public DateTime ntf_dhsaient { get; set; }

        public decimal? nvl_pesoliquido { get; set; }

        public int? nvl_qtdevolumes { get; set; }

        public decimal? nvl_pesobruto { get; set; }

        public string nvl_especievolume { get; set; }

        public string nvl_marcavolume { get; set; }

        public string nvl_numeracaovolume { get; set; }
    }
}
