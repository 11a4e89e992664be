/*
 * Extends the Produto entity with its ProdutoGradeDTO rows and an untyped ncm value; the
 * constructor starts produtosGrades empty while ncm stays null.
 */
using MelbeTro.Data.Local.Entidades;
using System.Collections.Generic;

namespace MelbeTro.PDV.Desktop.DTO
{
    public class ProdutoDadosDTO : Produto
    {
        public List<ProdutoGradeDTO> produtosGrades { get; set; }
        public object ncm { get; set; }

        public ProdutoDadosDTO()
        {
            produtosGrades = new List<ProdutoGradeDTO>();
        }
    }
}
