/*
 * One line of the nested shape: CodigoContaGerencial and CodigoCategoria with their names, date
 * texts, four nullable amounts, and its own list of per-period entries.
 */
using System;
using System.Collections.Generic;

namespace MelbeTro.Domain.DTO
{
    public class FluxoCaixaItensDTO
    {
        public Int64? CodigoLocal { get; set; }
        public Int64? CodigoContaGerencial { get; set; }
        public string DescricaoContaGerencial { get; set; }
        public Int64? CodigoCategoria { get; set; }
        public String DescricaoCategoria { get; set; }
        public int ReceitaDespesaCategoria { get; set; }
        /// <summary>
        /// DataPgtoVencimento, DataInicial and DataFinal are strings, so sorting them compares
        /// text: "10/01" orders before "9/01". DataOrdenar is the only DateTime? here and sorts as
        /// a date.
        /// </summary>
        public string DataPgtoVencimento { get; set; }
        public DateTime? DataOrdenar { get; set; }
        public string DataInicial { get; set; }
        public string DataFinal { get; set; }
        public decimal? Valor_ProvisaoReceber { get; set; }
        public decimal? Valor_ProvisaoPagar { get; set; }
        public decimal? Valor_RealizadoEntrada { get; set; }
        public decimal? Valor_RealizadoSaida { get; set; }

        public List<FluxoCaixaContaGerencialItemMesDTO> listaFluxoContaGerencial { get; set; }

        /// <summary>
        /// The per-period list starts empty, so a fresh item never has it null.
        /// </summary>
        public FluxoCaixaItensDTO()
        {
            listaFluxoContaGerencial = new List<FluxoCaixaContaGerencialItemMesDTO>();
        }
    }
}
