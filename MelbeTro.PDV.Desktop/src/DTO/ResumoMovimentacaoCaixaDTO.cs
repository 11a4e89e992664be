/*
 * Flat mvx_ row with optional joined fpg_, cpg_, ctg_ and ctc_ fields, notes and card data. The
 * only non-nullable value-type fields are mvx_tipomovimento, mvx_operacaomovimento,
 * mvx_datahoramovimento, fpg_id and mvx_valormovimento.
 */
using MelbeTro.Data.Local.Entidades;
using System;

namespace MelbeTro.PDV.Desktop.DTO
{
    public class ResumoMovimentacaoCaixaDTO
    {
        public int mvx_tipomovimento { get; set; }
        public int mvx_operacaomovimento { get; set; }
        public DateTime mvx_datahoramovimento { get; set; }
        public long fpg_id { get; set; }
        public string fpg_descricao { get; set; }
        public long? cpg_id { get; set; }
        public string cpg_descricao { get; set; }
        public decimal? mvx_valorjuros { get; set; }
        public decimal? mvx_valormulta { get; set; }
        public decimal? mvx_valordesconto { get; set; }
        public decimal mvx_valormovimento { get; set; }
        /// <summary>
        /// ntf_numero is a string here, while ListaNotaFiscalDTO holds a field of the same name as
        /// a long.
        /// </summary>
        public string ntf_numero { get; set; }
        public int? prc_numeroparcela { get; set; }
        public string cpr_numerodocumento { get; set; }
        public long? ctg_id { get; set; }
        public string ctg_descricao { get; set; }
        public string mvx_observacao { get; set; }
        public long? ctc_iddestinotransferencia { get; set; }
        public string ctc_descricao { get; set; }
        public string bnd_nome { get; set; }
        public string rcc_nsu { get; set; }

    }

}
