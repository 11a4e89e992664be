using MelbeTro.Domain.DTO;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IIcmsUfProdutoAppService
    {
        /// <summary>
        /// Inclui uma nova tabela icms UF Produto
        /// </summary>
        IcmsUfProduto Incluir(long pro_id, MelbeTro.Domain.DTO.API.IcmsUfProduto icmsUfProdutoObject);

        /// <summary>
        /// Inserts or updates the link between a product, a local state and an ICMS record.
        /// </summary>
        void IncluirAlterar(long IdProduto, string UfLocal, long IdIcms);

        /// <summary>
        /// Exclui uma tabela ICMS UF Produto conforme id passado
        /// </summary>
        void Excluir(long iup_id);
    }
}
