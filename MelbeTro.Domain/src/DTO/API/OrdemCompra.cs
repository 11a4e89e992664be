/*
 * Two shapes of similar item data: OrdemCompra with OrdemCompraItem rows, and ReceberOrdemCompra,
 * which adds nested holders for ctg_id and ctc_id and a list of FaturamentoDuplicatas. The classes
 * only hold values, and no property reads or updates another, so totals and quantities stay as the
 * caller sets them.
 */
using System;
using System.Collections.Generic;
namespace MelbeTro.Domain.DTO.API
{
    public class OrdemCompra
    {
        public Int64 orc_id { get; set; }
        public DateTime? orc_prazomaximo { get; set; }
        public DateTime? orc_datainclusao { get; set; }
        public Int32? orc_status { get; set; }
        public String orc_observacao { get; set; }
        public Int64 for_id { get; set; }
        public String orc_formapagamento { get; set; }
        public Int64? trn_id { get; set; }
        public String orc_atendente { get; set; }
        public Decimal? orc_valorfrete { get; set; }
        public String orc_nropedido { get; set; }
        public Decimal? orc_valortotal { get; set; }
        /// <summary>
        /// itens starts null until assigned, so code walking it must handle a missing list.
        /// </summary>
        public List<OrdemCompraItem> itens { get; set; }
    }

    public class OrdemCompraItem
    {
        public Int64 pro_id { get; set; }
        public Decimal ocp_quantidade { get; set; }
        public Decimal? ocp_valorun { get; set; }
        public Decimal? ocp_desconto { get; set; }
        public Decimal? ocp_frete { get; set; }
        public Int64? prg_id { get; set; }
        /// <summary>
        /// ocp_id is nullable here but a plain Int64 in ReceberOrdemCompraItem, where an unset
        /// value reads 0 rather than null.
        /// </summary>
        public Int64? ocp_id { get; set; }
    }

    public class ReceberOrdemCompra
    {
        public Int64 orc_id { get; set; }
        /// <summary>
        /// gerarMovimentacaoFinanceira is a plain Boolean, so leaving it unset gives false.
        /// </summary>
        public Boolean gerarMovimentacaoFinanceira { get; set; }
        public String orc_observacao { get; set; }
        public Int64 for_id { get; set; }
        public String orc_nropedido { get; set; }
        public Decimal orc_valortotal { get; set; }
        public String duplicata { get; set; }
        public ReceberOrdemCompraContaGerencial contaGerencial { get; set; }
        public ReceberOrdemCompraContaCorrente contaCorrente { get; set; }
        public ReceberOrdemCompraFaturamento faturamento { get; set; }
        public List<ReceberOrdemCompraItem> itens { get; set; }
    }

    public class ReceberOrdemCompraItem
    {
        public Int64 pro_id { get; set; }
        public Int64? prg_id { get; set; }
        public Int64 ocp_id { get; set; }
        public Decimal ocp_quantidade { get; set; }
        public Decimal ocp_valorun { get; set; }
        public Decimal? ocp_desconto { get; set; }
        public Decimal? ocp_frete { get; set; }
        /// <summary>
        /// ocp_quantidade, ocp_quantidaderecebida and ocp_faltareceber are three independent
        /// fields; none is derived from the others in this class.
        /// </summary>
        public Decimal ocp_quantidaderecebida { get; set; }
        public Decimal ocp_faltareceber { get; set; }
    }

    public class ReceberOrdemCompraContaGerencial
    {
        public Int64? ctg_id { get; set; }
    }

    public class ReceberOrdemCompraContaCorrente
    {
        public Int64? ctc_id { get; set; }
    }

    public class ReceberOrdemCompraFaturamento
    {
        public List<FaturamentoDuplicatas> duplicatas { get; set; }
    }

    public class FaturamentoDuplicatas
    {
        public Decimal vDup { get; set; }
        public DateTime dVenc { get; set; }
        /// <summary>
        /// quitar is a nullable Boolean, so it carries three states: true, false, or null when not
        /// given.
        /// </summary>
        public Boolean? quitar { get; set; }
        public String duplicata { get; set; }
    }
}
