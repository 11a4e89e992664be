/*
 * Plain property classes: an Orcamento owns two child lists, ItemOrcamento rows and
 * FaturaOrcamento rows, and none of the three types has logic, so every total, discount and date
 * is kept exactly as assigned.
 */
using System;
using System.Collections.Generic;
namespace MelbeTro.Domain.DTO.API
{
    public class Orcamento
    {
        public Int64 orc_id { get; set; }
        /// <summary>
        /// cli_id is nullable while pes_id and ven_id are not, so an unset cli_id reads null but an
        /// unset pes_id reads 0.
        /// </summary>
        public Int64? cli_id { get; set; }
        public Int64 pes_id { get; set; }
        public DateTime orc_datainclusao { get; set; }
        public DateTime orc_datavalidade { get; set; }
        public String orc_numero { get; set; }
        public String orc_observacao { get; set; }
        public String orc_responsavelorcamento { get; set; }
        public Int64 ven_id { get; set; }
        public List<ItemOrcamento> itensOrcamento { get; set; }
        public List<FaturaOrcamento> fatura { get; set; }
    }

    public class ItemOrcamento
    {
        /// <summary>
        /// oit_valortotal is stored as given; nothing in this class derives it from oit_qtde or
        /// oit_valorunitario.
        /// </summary>
        public Decimal oit_valortotal { get; set; }
        public Decimal? oit_desconto { get; set; }
        public Decimal oit_valorunitario { get; set; }
        public Decimal oit_qtde { get; set; }
        public Int64 pro_id { get; set; }
        public Int64? prg_id { get; set; }
    }

    public class FaturaOrcamento
    {
        public Decimal pfp_valor { get; set; }
        public Int64 fpg_id { get; set; }
        public Int64? cpg_id { get; set; }
        public Decimal? orf_percentualdesconto { get; set; }
        public Decimal? orf_percentualacrescimo { get; set; }
        public Int32 orf_pagamento { get; set; }
        public Decimal? orf_valorfrete { get; set; }
        public Int32 orf_numeroparcelas { get; set; }
    }
}
