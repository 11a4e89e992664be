/*
 * Flat list-row record whose only behaviour is a constructor that starts formasPgto as an empty
 * list, so code can call Add on a row without a null check. Identity and numbering fields such as
 * ntf_id and ntf_numero are non-nullable and read 0 when unset. Links such as pes_id, ser_id and
 * ope_id are nullable, so a missing link reads as null rather than 0.
 */
using System.Collections.Generic;

namespace MelbeTro.Domain.DTO
{
    public class ListaNotaFiscalDTO
    {
        public long ntf_id { get; set; }
        public int ntf_status { get; set; }
        public long ntf_numero { get; set; }
        public long? pes_id { get; set; }
        public string pes_nome { get; set; }
        public int? ntf_serie { get; set; }
        public long? ser_id { get; set; }
        public string ser_serie { get; set; }
        public string ntf_modelo { get; set; }
        public int ser_numero { get; set; }
        public string mdf_id { get; set; }
        public int? ser_emitentedocumento { get; set; }
        public System.DateTime ntf_dataemissao { get; set; }
        public int ntf_tipooperacao { get; set; }
        public int? ntf_finalidade { get; set; }
        public int ope_finalidadenfe { get; set; }
        public int tip_finalidadenfe { get; set; }
        public int tip_entradasaida { get; set; }
        public string ntf_chavenfe { get; set; }
        /// <summary>
        /// valor_total is nullable, so a sum over rows must handle null separately from zero.
        /// </summary>
        public decimal? valor_total { get; set; }
        public string tip_descricao { get; set; }
        public string ntf_nomedest { get; set; }
        /// <summary>
        /// statusTransferencia, statusNota, finalidadeNota and vendedor have no prefix and sit
        /// beside the prefixed columns; nothing in this type derives them from the other fields.
        /// </summary>
        public int statusTransferencia { get; set; }
        public long? nft_entrada { get; set; }
        public long? ope_id { get; set; }
        public int? ntf_tiponota { get; set; }
        public int? ntf_cstat { get; set; }
        public string ntf_xmotivo { get; set; }
        public bool ntf_nroinutilizadosefaz { get; set; }
        public string ntf_cnpjcpfdest { get; set; }
        public string mdf_descricao { get; set; }
        public int ntf_ambiente { get; set; }
        public bool ntf_docfiscal { get; set; }
        public long? dfr_id { get; set; }
        public string vendedor { get; set; }
        public string statusNota { get; set; }
        public string finalidadeNota { get; set; }
        public long? odc_id { get; set; }
        public List<NotaFiscalFormaPgtoDTO> formasPgto { get; set; }

        public ListaNotaFiscalDTO()
        {
            formasPgto = new List<NotaFiscalFormaPgtoDTO>();
        }
    }
}
