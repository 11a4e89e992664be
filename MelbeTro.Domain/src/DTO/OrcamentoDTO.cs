/*
 * Holds one quote with its header, client and seller identity, person document and role flags, and
 * two child lists for items and payment forms. Nearly all header values are nullable, while the
 * person role flags are plain bools that default to false. The constructor creates both child
 * lists empty, so entries can be added right away, though the setters still accept null.
 */
using System;
using System.Collections.Generic;

namespace MelbeTro.Domain.DTO
{
    public class OrcamentoDTO
    {
        public long? orc_id { get; set; }
        public long? loc_id { get; set; }
        public long? cli_id { get; set; }
        public long? ven_id { get; set; }
        public string pes_nomevendedor { get; set; }
        public DateTime? orc_datainclusao { get; set; }
        public DateTime? orc_datavalidade { get; set; }
        public string orc_observacao { get; set; }
        public string orc_numero { get; set; }
        public string orc_responsavelorcamento { get; set; }
        /// <summary>
        /// Held apart from the items; nothing here sums oit_valortotal over OrcamentoItem into it.
        /// </summary>
        public decimal? orc_valortotal { get; set; }
        public long? pes_id { get; set; }
        public string pes_nome { get; set; }
        public string pej_cnpj { get; set; }
        public string pej_inscricaoestadual { get; set; }
        public string pef_cpf { get; set; }
        public int? oit_qtditem { get; set; }
        public string pes_telefone { get; set; }
        public int? pes_fisicajuridica { get; set; }
        public DateTime? pes_datainclusao { get; set; }
        public DateTime? pes_dataalteracao { get; set; }
        public bool pes_ativo { get; set; }
        public bool pes_cliente { get; set; }
        public bool pes_fornecedor { get; set; }
        public bool pes_vendedor { get; set; }
        public bool pes_transportador { get; set; }
        public bool pes_funcionario { get; set; }
        public bool pes_motorista { get; set; }
        public List<OrcamentoItemDTO> OrcamentoItem { get; set; }
        public List<OrcamentoFormaPagamentoDTO> OrcamentoFormaPagamento { get; set; }

        public OrcamentoDTO()
        {
            OrcamentoItem = new List<OrcamentoItemDTO>();
            OrcamentoFormaPagamento = new List<OrcamentoFormaPagamentoDTO>();
        }
    }
}
