/*
 * One item row of an orc_ record that mixes ocp_ values with pro_, prg_, mgp_ and ump_ labels.
 */
namespace MelbeTro.Domain.DTO
{
    public class OrdemCompraItemDTO
    {
        public long? ocp_id { get; set; }
        public long? orc_id { get; set; }
        public decimal? ocp_quantidade { get; set; }
        public long? prg_id { get; set; }
        public decimal? ocp_valorun { get; set; }
        public decimal? ocp_desconto { get; set; }
        public decimal? ocp_frete { get; set; }
        /// <summary>
        /// ocp_valortotal is stored, not computed from ocp_quantidade, ocp_valorun, ocp_desconto
        /// and ocp_frete.
        /// </summary>
        public decimal? ocp_valortotal { get; set; }
        public long? pro_id { get; set; }
        public long? pro_codigo { get; set; }
        public string pro_codigoetiqueta { get; set; }
        public string pro_referencia { get; set; }
        public string pro_ean { get; set; }
        public string pro_descricao { get; set; }
        public string prg_ean { get; set; }
        public string prg_codigoetiqueta { get; set; }
        public string mgp_descricao { get; set; }
        /// <summary>
        /// ump_casasdecimais is nullable, and nothing here rounds any quantity to it.
        /// </summary>
        public int? ump_casasdecimais { get; set; }
        /// <summary>
        /// ocp_quantidaderecebida is the only non-nullable number in the row, so it reads 0 until
        /// set, while every other number can be null.
        /// </summary>
        public decimal ocp_quantidaderecebida { get; set; }
        public decimal? lpi_valorvenda { get; set; }
        public decimal? prg_valorvenda { get; set; }
    }
}
