/*
 * Contract for a product's grades: add, edit, delete and toggle status, list grades for sales, and
 * check whether a product has an active grade. Writes come in two forms: a typed API DTO that
 * returns a DTO, and a dynamic payload that returns the entity.
 */
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.Entities;
using System.Collections.Generic;
using System.Linq;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IProdutoGradeAppService
    {
        DTO.API.ProdutoGradeDTO Incluir(int codigoEmpresa, long codigoLocal, long codigoProduto, DTO.API.ProdutoGradeDTO grade);

        DTO.API.ProdutoGradeDTO Editar(int codigoEmpresa, long codigoLocal, long codigoProduto, DTO.API.ProdutoGradeDTO grade);

        void Excluir(long codigoGrade);

        void AtivarInativar(long codigoGrade, bool status);

        ProdutoGrade Incluir(int codigoEmpresa, long codigoLocal, long codigoProduto, dynamic grade);

        /// <summary>
        /// Unlike the typed Editar, it receives neither the local nor the product code, only the
        /// company and the dynamic grade.
        /// </summary>
        ProdutoGrade Editar(int codigoEmpresa, dynamic grade);

        List<GradeProdutoVendasDTO> ListarGradesProdutos(int codigoEmpresa, long codigoLocal, long produtoId, long? produtoGradeId, bool apenasAtivas = false, int? tipoCusto = null);

        IQueryable<ProdutoGradeDTO> RetornaGradesProduto(long codigoEmpresa, long produtoId);

        bool VerificarProdutoPossuiGradeAtiva(long produtoId);
    }
}
