/*
 * Carries an order as it arrives from the interface: a header, a list of ItemPedido, a list of
 * FaturaPedido and a delivery address. The header totals sit next to the items and are not summed
 * from them. With items of 30.00 and 20.00, ped_valorTotalitens is whatever was sent, not a
 * computed 50.00. Unlike the local Pedido entity, ped_numero is a number here rather than a
 * string, and ven_id is nullable.
 */
using System;
namespace MelbeTro.Domain.DTO.API
{
    /// <summary>
    /// Every amount is non-nullable and reads 0 when unset. Bases, percentages and tax values are
    /// carried as supplied, and none is computed from another here.
    /// </summary>
    public class ItemPedido
    {
        /// <summary>
        /// prg_id is nullable, so an item can name only the product.
        /// </summary>
        public Int64 pro_id { get; set; }
        public Int64? prg_id { get; set; }
        public Decimal pdi_valortotal { get; set; }
        public Decimal pdi_valordesconto { get; set; }
        public Decimal pdi_valoracrescimo { get; set; }
        public Decimal pdi_valorunitario { get; set; }
        public Decimal pdi_quantidade { get; set; }
        public Decimal pdi_basecalculoicms { get; set; }
        public Decimal pdi_percentualicms { get; set; }
        public Decimal pdi_valoricms { get; set; }
        public Decimal pdi_basecalculoicmsst { get; set; }
        public Decimal pdi_percentualicmsst { get; set; }
        public Decimal pdi_valoricmsst { get; set; }
        public Decimal pdi_basecalculoipi { get; set; }
        public Decimal pdi_percentualipi { get; set; }
        public Decimal pdi_valoripi { get; set; }
    }

    /// <summary>
    /// cpg_id may be null. fpg_id and the value are required.
    /// </summary>
    public class FaturaPedido
    {
        /// <summary>
        /// The instalment count and discount percentages found on the quote's invoice lines are
        /// absent here.
        /// </summary>
        public Int64 fpg_id { get; set; }
        public Int64? cpg_id { get; set; }
        public Decimal pfp_valor { get; set; }
    }

    /// <summary>
    /// Pedido como chega da interface: cabeçalho, itens, fatura e endereço de entrega.
    /// </summary>
    public class Pedido
    {
        public Int64 ped_id { get; set; }
        public Int32 emp_id { get; set; }
        public Int64 loc_id { get; set; }
        /// <summary>
        /// loc_id_transferencia is nullable and is kept separate from loc_id.
        /// </summary>
        public Int64? loc_id_transferencia { get; set; }
        public Int64? stp_id { get; set; }
        /// <summary>
        /// ped_numero is an Int64 and reads 0 when unset.
        /// </summary>
        public Int64 ped_numero { get; set; }
        public Int64? cli_id { get; set; }
        public Int64? pes_id { get; set; }
        public Int64? ven_id { get; set; }
        public Int64? trn_id { get; set; }
        public Int64? trv_id { get; set; }
        public Int64? ope_id { get; set; }
        public Int64 usu_id { get; set; }
        /// <summary>
        /// All three dates are non-nullable, so an unset one holds DateTime.MinValue rather than
        /// null.
        /// </summary>
        public DateTime ped_datainclusao { get; set; }
        public DateTime ped_dataprevisaoentrega { get; set; }
        public DateTime ped_datavalidade { get; set; }
        public Boolean ped_ativo { get; set; }
        public Int32 ped_modalidadefrete { get; set; }
        /// <summary>
        /// ped_precoutilizado is nullable, unlike ped_modalidadefrete, which reads 0 when unset.
        /// </summary>
        public Int32? ped_precoutilizado { get; set; }
        public String ped_responsavelpedido { get; set; }
        public String ped_observacao { get; set; }
        public String peh_observacao { get; set; }
        public Decimal ped_valorfrete { get; set; }
        public Decimal ped_valoroutrasdespesas { get; set; }
        public Decimal ped_valorTotalitens { get; set; }
        public Decimal ped_valorTotalDesc { get; set; }
        public Decimal ped_valorTotalAcre { get; set; }
        public String pes_endereco { get; set; }
        public String pes_nroestabelecimento { get; set; }
        public String pes_bairro { get; set; }
        public String pes_cidade { get; set; }
        public String pes_uf { get; set; }
        public String pes_cep { get; set; }
        public String pes_telefone { get; set; }
        /// <summary>
        /// Both lists are null unless the sender fills them.
        /// </summary>
        public System.Collections.Generic.List<ItemPedido> itensPedido { get; set; }
        public System.Collections.Generic.List<FaturaPedido> fatura { get; set; }
    }
}
