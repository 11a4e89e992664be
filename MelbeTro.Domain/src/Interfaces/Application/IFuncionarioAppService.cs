using MelbeTro.Domain.DTO;
using MelbeTro.Domain.Entities;
using System.Collections.Generic;
using System.Linq;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IFuncionarioAppService
    {
        /// <summary>
        /// Lista todos os funcionarios conforme parâmetros:
        /// </summary>
        IQueryable<FuncionarioDTO> Listar(int codigoEmpresa, string filtro = null, string filtroAdicional = null, string ordem = null, int? pagina = null, int? nroRegistros = null, bool gestorWeb = false, int? funcionarioAtivo = null);

        /// <summary>
        /// Lista um funcionário pelo cpf.
        /// </summary>
        FuncionarioDTO ListarFuncionarioCpf(int codigoEmpresa, string cpf);

        /// <summary>
        /// Lista um funcionário pelo código.
        /// </summary>
        FuncionarioDTO ListarFuncionarioCodigo(int codigoEmpresa, long codigoFuncionario);

        /// <summary>
        /// Lista Supervisores.
        /// </summary>
        List<FuncionarioDTO> buscaSupervisor(int codigoEmpresa);

        /// <summary>
        /// Inclui um novo funcionário
        /// </summary>
        Funcionario Incluir(int codigoEmpresa, MelbeTro.Domain.DTO.API.Funcionario funcionario);

        /// <summary>
        /// Edita um funcionário conforme código passado
        /// </summary>
        Funcionario Editar(int codigoEmpresa, MelbeTro.Domain.DTO.API.Funcionario funcionario);

        /// <summary>
        /// Envia para funcionario o codigo do vendedor
        /// </summary>
        Funcionario Incluir(int codigoEmpresa, long codigoVendedor);

        /// <summary>
        /// Exclui um funcionario conforme código passado
        /// </summary>
        void Excluir(long codigoFuncionario);
        
        /// <summary>
        /// Inativar  um funcionario conforme código passado
        /// </summary>
        void Inativar(long codigoFuncionario);
        
        /// <summary>
        /// Counts with the same filters as Listar so paging totals match.
        /// </summary>
        int TotalRegistros(int codigoEmpresa, string filtro = null, string filtroAdicional = null, bool gestorWeb = false);

    }
}
