/*
 * Groups a list of FluxoCaixaItensDTO under one nullable CodigoCategoria. The constructor starts
 * the list empty so items can be added straight away.
 */
using System;
using System.Collections.Generic;

namespace MelbeTro.Domain.DTO
{
    public class FluxoCaixaCategoriaDTO
    {
        public Int64? CodigoCategoria { get; set; }
        public String DescricaoCategoria { get; set; }
        public int ReceitaDespesaCategoria { get; set; }
        public List<FluxoCaixaItensDTO> listaFluxoItens { get; set; }

        public FluxoCaixaCategoriaDTO()
        {
            listaFluxoItens = new List<FluxoCaixaItensDTO>();
        }
    }
}
