/*
 * Two plain records: OrcamentoDTO carries orc_ header fields, client and ven_ data,
 * OrcamentoItemDTO rows and OrcamentoFormaPagamentoDTO entries. OrcamentoDTO repeats every orf_
 * field of OrcamentoFormaPagamentoDTO at header level, and nothing here keeps that header copy in
 * step with the formasPagamento entries. Neither list is initialized, so both stay null until
 * assigned.
 */
using MelbeTro.Data.Local.Entidades;
using System;
using System.Collections.Generic;

namespace MelbeTro.PDV.Desktop.DTO
{
    public class OrcamentoDTO
    {
        /// <summary>
        /// Id, orc_id and cli_id are nullable, while ClienteId is a non-nullable long, so an unset
        /// ClienteId reads 0 instead of null.
        /// </summary>
        public int? Id { get; set; }
        public long? orc_id { get; set; }
        public long? cli_id { get; set; }
        public long ClienteId { get; set; }
        public string pes_nome { get; set; }
        public string pef_cpf { get; set; }
        public string pej_cnpj { get; set; }
        public long ven_id { get; set; }
        public string ven_nome { get; set; }
        public DateTime orc_datainclusao { get; set; }
        public DateTime orc_datavalidade { get; set; }
        public string orc_observacao { get; set; }
        public string orc_responsavelorcamento { get; set; }
        public string orc_numero { get; set; }
        public int orf_pagamento { get; set; }
        public decimal orf_valortotal { get; set; }
        public decimal? orf_valorfrete { get; set; }
        /// <summary>
        /// orf_percdesconto is nullable while orf_valortotal is not, so only the former can tell
        /// unset from 0.
        /// </summary>
        public decimal? orf_percdesconto { get; set; }
        public string orf_observacoes { get; set; }
        public int orf_numeroparcelas { get; set; }
        public List<OrcamentoItemDTO> itens { get; set; }
        public List<OrcamentoFormaPagamentoDTO> formasPagamento { get; set; }
    }

    public class OrcamentoFormaPagamentoDTO
    {
        public int orf_pagamento { get; set; }
        public long fpg_id { get; set; }
        public long? cpg_id { get; set; }
        public decimal orf_valortotal { get; set; }
        public decimal? orf_valorfrete { get; set; }
        public decimal? orf_percdesconto { get; set; }
        public string orf_observacoes { get; set; }
        public int orf_numeroparcelas { get; set; }
    }
}
