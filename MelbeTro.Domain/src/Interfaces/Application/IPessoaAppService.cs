/*
 * Declares person operations: listing, lookup, address and data DTOs, creation and editing from
 * explicit fields, deletion, active listing with a total count, a tax-regime change, and a CRM
 * financial summary.
 */
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.DTO.ClienteCRM;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Enuns;
using System;
using System.Linq;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IPessoaAppService
    {
        IQueryable<Pessoa> ListarTodos(int codigoEmpresa, string filtro = null);
        EnderecoPrincipalPessoaDTO RetornaEnderecoPrincipal(long pessoaId);
        Pessoa Buscar(long codigoPessoa);
        /// <summary>
        /// Incluir takes the inclusion date and an optional alteration date. The cliente,
        /// fornecedor, vendedor, transportador, funcionario and motorista roles are separate
        /// consecutive bools, so a positional call that swaps two of them still compiles.
        /// </summary>
        Pessoa Incluir(int codigoEmpresa, string nomePessoa, FisicaJuridica pessoafisicaJuridica, DateTime dataInclusao,
                        bool pessoaAtiva, DateTime? dataAlteracao, bool pessoaCliente, bool pessoaFornecedor,
                        bool pessoaVendedor, bool pessoaTransportador, bool pessoaFuncionario, bool pessoaMotorista, string idEstrangeiro, bool pessoaOrgaoPublico);
        /// <summary>
        /// Editar repeats Incluir's list without dataInclusao and is led by the person code.
        /// </summary>
        Pessoa Editar(long codigoPessoa, int codigoEmpresa, string nomePessoa, FisicaJuridica pessoafisicaJuridica,
                        bool pessoaAtiva, DateTime? dataAlteracao, bool pessoaCliente, bool pessoaFornecedor,
                        bool pessoaVendedor, bool pessoaTransportador, bool pessoaFuncionario, bool pessoaMotorista, string idEstrangeiro, bool pessoaOrgaoPublico);
        void Excluir(long codigoPessoa);
        IQueryable<PessoaDTO> ListarPessoasAtivas(int codigoEmpresa, string filtro = null);
        PessoaDTO RetornaDadosPessoa(long pessoaId);
        /// <summary>
        /// Takes the same company and filter as ListarPessoasAtivas, so a listing can be paired
        /// with its count.
        /// </summary>
        int TotalRegistrosPessoas(int codigoEmpresa, string filtro = null);
        bool EditarRegimeTributario(long codigoPessoa, int codigoRegimeTributario);

        /// <summary>
        /// dataInicial and dataFinal default to null when the caller omits them.
        /// </summary>
        ResumoFinanceiroDTO ResumoFinanceiroCRM(int codigoEmpresa, long codigoLocal, long codigoPessoa, DateTime? dataInicial = null, DateTime? dataFinal = null);
    }
}
