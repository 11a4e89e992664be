/*
 * Extends RetornoCustosProdutoDTO with sale fields for one product grade, and adds its own
 * atributos list, which stays null until something assigns it.
 */
using System;
using System.Collections.Generic;

namespace MelbeTro.Domain.DTO
{
    public class GradeProdutoVendasDTO : RetornoCustosProdutoDTO
    {
        public string ean { get; set; }
        public string qtdEstoque { get; set; } //Para mostrar o estoque somente se for serviço
        public Decimal? pre_qtde { get; set; }
        public Decimal? valorVenda { get; set; }
        public string prg_codigoetiqueta { get; set; }
        public List<AtributosGradeProdutoDTO> atributos { get; set; }
    }
}
