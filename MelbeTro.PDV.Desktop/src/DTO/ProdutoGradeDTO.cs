/*
 * Extends the ProdutoGrade entity with a ModalidadeGrade list, which the constructor starts empty
 * so callers can add without a null check.
 */
using MelbeTro.Data.Local.Entidades;
using System.Collections.Generic;

namespace MelbeTro.PDV.Desktop.DTO
{
    public class ProdutoGradeDTO : ProdutoGrade
    {
        public List<ModalidadeGrade> modalidadesGrades { get; set; }

        public ProdutoGradeDTO()
        {
            modalidadesGrades = new List<ModalidadeGrade>();
        }
    }
}
