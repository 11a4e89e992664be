using MelbeTro.Domain.DTO;
using MelbeTro.Domain.Entities;
using System.Linq;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IFornecedorAppService
    {
        /// <summary>
        /// Lista todos os fornecedores conforme parâmetros:
        /// </summary>
        IQueryable<ListaFornecedorDTO> Listar(int codigoEmpresa, string filtro = null, string filtroAdicional = null, string ordem = null, int? pagina = null, int? nroRegistros = null, bool gestorWeb = false, int? fornecedorAtivo = null);

        /// <summary>
        /// Traz as informações de um determinado fornecedor
        /// </summary>
        FornecedorDTO ListaFornecedor(int codigoEmpresa, string cpfCnpj);            

        /// <summary>
        /// Busca um fornecedor conformem código passado
        /// </summary>
        Fornecedor Buscar(long codigoPessoaFornecedor);

        /// <summary>
        /// Inclui um novo fornecedor
        /// </summary>
        Fornecedor Incluir(int codigoEmpresa, MelbeTro.Domain.DTO.API.Fornecedor fornecedor);

        /// <summary>
        /// Edita um fornecedor conforme id passado
        /// </summary>
        Fornecedor Editar(int codigoEmpresa, MelbeTro.Domain.DTO.API.Fornecedor fornecedor);

        /// <summary>
        /// Exclui um fornecedor conforme código passado
        /// </summary>
        void Excluir(long codigoFornecedor);

        /// <summary>
        /// Traz as informações de um determinado fornecedor pelo código
        /// </summary>
        FornecedorDTO ListaFornecedorCodigo(int codigoEmpresa, long codigoFornecedor);
        
        /// <summary>
        /// Verificar se o fornecedor esta cadastrado
        /// </summary>
        Fornecedor consultaFornecedorCadastrado(long codigoEmpresa, string cpfCnpj);

        /// <summary>
        /// Counts with the same filters as Listar so paging totals match.
        /// </summary>
        int TotalRegistros(int codigoEmpresa, string filtro = null, string filtroAdicional = null, bool gestorWeb = false);
    }
}
