/*
 * Flat record of one nota fiscal row for a global search, carrying plain scalar columns only, with
 * no behavior or validation.
 */
using System;

namespace MelbeTro.Domain.DTO.BuscaGlobal
{
    public class NotaFiscalDTO
    {
        public long ntf_id { get; set; }
        public int ntf_status { get; set; }
        public long ntf_numero { get; set; }
        public string pes_nome { get; set; }
        public string ser_serie { get; set; }
        public int ser_numero { get; set; }
        public DateTime ntf_dataemissao { get; set; }
        public int ntf_tipooperacao { get; set; }
        /// <summary>
        /// ntf_finalidade is nullable while ope_finalidadenfe and tip_finalidadenfe below are plain
        /// ints, so a missing value reads as null here but as 0 there.
        /// </summary>
        public int? ntf_finalidade { get; set; }
        public int ope_finalidadenfe { get; set; }
        public int tip_finalidadenfe { get; set; }
        public int tip_entradasaida { get; set; }
        public string ntf_chavenfe { get; set; }
        public decimal? valor_total { get; set; }
        public string tip_descricao { get; set; }
        public string ntf_nomedest { get; set; }
        public int statusTransferencia { get; set; }
        public long? nft_entrada { get; set; }
        public long? ope_id { get; set; }
    }
}
