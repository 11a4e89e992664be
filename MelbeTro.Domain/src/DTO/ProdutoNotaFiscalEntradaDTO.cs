/*
 * Carries pro_id, an optional prg_id, a description and a grades list; there is no constructor, so
 * grades stays null until assigned.
 */
using System;
using System.Collections.Generic;

namespace MelbeTro.Domain.DTO
{
    public class ProdutoNotaFiscalEntradaDTO
    {
        public Int64 pro_id { get; set; }
        public Int64? prg_id { get; set; }
        public string pro_descricao { get; set; }
        public List<ProdutoGradeDTO> grades { get; set; }                
    }
}
