/*
 * Links suppliers to products, storing the supplier's own product code and description with an
 * optional grade.
 */
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.Entities;
using System.Collections.Generic;


namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IFornecedorProdutoAppService
    {
        void Incluir(long fornecedorId, long produtoId, string codigoProdutoFornecedor, string descricaoProduto, long? produtoGradeId);

        /// <summary>
        /// Removal is keyed by for_id, pro_id and prg_id and reports success as a bool.
        /// </summary>
        bool Excluir(long for_id, long pro_id, long? prg_id);

        System.Collections.Generic.List<FornecedorProduto> Listar(long codigoEmpresa, long? fornecedorId, long? produtoId, string codigoProdutoFornecedor);

        /// <summary>
        /// Takes the same filters as Listar but returns FornecedorProdutoDTO rows instead of
        /// entities. fornecedorId and produtoId are nullable.
        /// </summary>
        System.Collections.Generic.List<FornecedorProdutoDTO> ListarManutencao (long codigoEmpresa, long? fornecedorId, long? produtoId, string codigoProdutoFornecedor);

        bool Editar(FornecedorProdutoDTO fornProd);

    }
    

}
