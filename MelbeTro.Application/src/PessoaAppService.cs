/*
 * Reads and maintains Pessoa records and builds summaries of them for a single company. The
 * create, edit and delete methods use the entity repositories and commit right away. The listing,
 * detail, address and financial methods run raw SQL through RepositoryBase.ComandoSql. In that
 * SQL, each {n} placeholder takes the element at index n of the parameters list, so values must be
 * added in the same order as their placeholders. Every method opens its own MelbeTroContext, so
 * separate calls never share a unit of work.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.DTO.ClienteCRM;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Enuns;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Helpers;

namespace MelbeTro.Application
{
    public class PessoaAppService : IPessoaAppService
    {
        /// <summary>
        /// Always restricted to codigoEmpresa. When a filter is given, a person matches if the
        /// lower-cased name contains the lower-cased filter. It also matches when the pes_id equals
        /// the number parsed from the filter.
        /// </summary>
        public IQueryable<Pessoa> ListarTodos(int codigoEmpresa, string filtro = null)
        {
            var PessoaRepository = new PessoaRepository(new MelbeTroContext());
            if (!string.IsNullOrEmpty(filtro))
            {
                long codigoFiltro;
                // temCodigo is false when the text returned by RetornaNumeros does not parse as a
                // long. In that case the pes_id alternative drops out and only the name match is
                // applied.
                bool temCodigo = long.TryParse(TextoHelper.RetornaNumeros(filtro), out codigoFiltro);
                return PessoaRepository.Consultar(p => p.emp_id == codigoEmpresa && (p.pes_nome.ToLower().Contains(filtro.ToLower()) || (temCodigo && p.pes_id == codigoFiltro)));
            }
            else
                return PessoaRepository.Consultar(p => p.emp_id == codigoEmpresa);
        }

        /// <summary>
        /// Returns whatever BuscarPorId yields for the key.
        /// </summary>
        public Pessoa Buscar(long codigoPessoa)
        {
            var pessoaRepositpry = new PessoaRepository(new MelbeTroContext());
            return pessoaRepositpry.BuscarPorId(codigoPessoa);
        }

        /// <summary>
        /// Builds the entity with the constructor, inserts it and commits before returning it. The
        /// caller therefore receives an instance that has already been saved.
        /// </summary>
        public Pessoa Incluir(int codigoEmpresa, string nomePessoa, FisicaJuridica pessoafisicaJuridica,
            DateTime dataInclusao, bool pessoaAtiva, DateTime? dataAlteracao, bool pessoaCliente, bool pessoaFornecedor, bool pessoaVendedor,
            bool pessoaTransportador, bool pessoaFuncionario, bool pessoaMotorista, string idEstrangeiro, bool pessaoOrgaoPublico = false)
        {
            var pessoaRepositpry = new PessoaRepository(new MelbeTroContext());
            var pessoa = new Pessoa(codigoEmpresa, nomePessoa, pessoafisicaJuridica,
                                dataInclusao, null, pessoaAtiva, pessoaCliente, pessoaFornecedor, pessoaVendedor,
                                pessoaTransportador, pessoaFuncionario, pessoaMotorista, idEstrangeiro, pessaoOrgaoPublico, false, false);
            pessoaRepositpry.Inserir(pessoa);
            pessoaRepositpry.Commit();
            return pessoa;
        }

        /// <summary>
        /// Loads the existing entity and overwrites its name, type, flags, change date and foreign
        /// id through the setters. It then marks the entity edited and commits in the same context,
        /// so the changes are saved as one commit.
        /// </summary>
        public Pessoa Editar(long codigoPessoa, int codigoEmpresa,
            string nomePessoa, FisicaJuridica pessoafisicaJuridica,
            bool pessoaAtiva, DateTime? dataAlteracao, bool pessoaCliente, bool pessoaFornecedor,
            bool pessoaVendedor, bool pessoaTransportador, bool pessoaFuncionario, bool pessoaMotorista, string idEstrangeiro, bool pessoaOrgaoPublico)
        {
            var pessoaRepositpry = new PessoaRepository(new MelbeTroContext());
            var pessoa = pessoaRepositpry.BuscarPorId(codigoPessoa);
            pessoa.SetPes_Nome(nomePessoa);
            pessoa.SetPes_FisicaJuridica((int)pessoafisicaJuridica);
            pessoa.SetPes_Ativo(pessoaAtiva);
            pessoa.SetPes_DataAlteracao(dataAlteracao);
            pessoa.SetPes_Cliente(pessoaCliente);
            pessoa.SetPes_Fornecedor(pessoaFornecedor);
            pessoa.SetPes_Vendedor(pessoaVendedor);
            pessoa.SetPes_Transportador(pessoaTransportador);
            pessoa.SetPes_Funcionario(pessoaFuncionario);
            pessoa.SetPes_Motorista(pessoaMotorista);
            pessoa.SetPes_IdEstrangeiro(idEstrangeiro);
            pessoa.SetPes_OrgaoPublico(pessoaOrgaoPublico);

            pessoaRepositpry.Editar(pessoa);
            pessoaRepositpry.Commit();

            return pessoa;
        }

        /// <summary>
        /// Loads by id and deletes in the same context, then commits.
        /// </summary>
        public void Excluir(long codigoPessoa)
        {
            var pessoaRepositpry = new PessoaRepository(new MelbeTroContext());
            var pessoa = pessoaRepositpry.BuscarPorId(codigoPessoa);
            pessoaRepositpry.Deletar(pessoa);
            pessoaRepositpry.Commit();
        }

        /// <summary>
        /// Returns only active persons of the company, projected straight into PessoaDTO by the
        /// SQL. The projection takes CPF from PessoaFisica and CNPJ and state registration from
        /// PessoaJuridica.
        /// </summary>
        public IQueryable<PessoaDTO> ListarPessoasAtivas(int codigoEmpresa, string filtro = null)
        {
            var queryablepessoa = new RepositoryBase<PessoaDTO>(new MelbeTroContext());
            var parameters = new List<object>();

            parameters.Add(codigoEmpresa);

            // The PessoaJuridica join only picks up rows with pej_baixadoreceita = false. For any
            // other row, the CNPJ and inscrição columns come back null while the person still
            // appears.
            string sql = @"select Pessoa.pes_id, Pessoa.pes_nome, Pessoa.pes_fisicajuridica, Pessoa.pes_dataalteracao,
                        PessoaFisica.pef_cpf, PessoaJuridica.pej_cnpj, PessoaJuridica.pej_inscricaoestadual, Pessoa.pes_idestrangeiro 
                        from Pessoa 
                        left join PessoaFisica on (Pessoa.pes_id = PessoaFisica.pes_id)
                        left join PessoaJuridica on (Pessoa.pes_id = PessoaJuridica.pes_id and PessoaJuridica.pej_baixadoreceita = false)
                        where Pessoa.pes_ativo = true and Pessoa.emp_id = {0}";


            if (!string.IsNullOrEmpty(filtro))
            {
                // The filter is wrapped in % so ilike performs a case-insensitive substring match.
                // For example, "123" becomes "%123%" and matches any name, CPF or CNPJ containing
                // 123. It is passed as parameter {1} rather than joined into the SQL text.
                parameters.Add($"%{filtro}%");
                sql += @" and (Pessoa.pes_nome ilike {1} or PessoaFisica.pef_cpf ilike {1} or PessoaJuridica.pej_cnpj ilike {1}) ";
            }

            return queryablepessoa.ComandoSql(sql, parameters);
        }

        /// <summary>
        /// Uses the same projection as ListarPessoasAtivas, but selects by pes_id with no active or
        /// company condition.
        /// </summary>
        public PessoaDTO RetornaDadosPessoa(long pessoaId)
        {
            var queryablePessoa = new RepositoryBase<PessoaDTO>(new MelbeTroContext());
            var parameters = new List<object>();

            parameters.Add(pessoaId);

            string sql = @"select Pessoa.pes_id, Pessoa.pes_nome, Pessoa.pes_fisicajuridica, Pessoa.pes_dataalteracao,
                        PessoaFisica.pef_cpf, PessoaJuridica.pej_cnpj, PessoaJuridica.pej_inscricaoestadual, Pessoa.pes_idestrangeiro 
                        from Pessoa 
                        left join PessoaFisica on (Pessoa.pes_id = PessoaFisica.pes_id)
                        left join PessoaJuridica on (Pessoa.pes_id = PessoaJuridica.pes_id and PessoaJuridica.pej_baixadoreceita = false)
                        where Pessoa.pes_id = {0}";

            // DefaultIfEmpty(null) followed by FirstOrDefault yields null when no row matches.
            return queryablePessoa.ComandoSql(sql, parameters).DefaultIfEmpty(null).FirstOrDefault();
        }

        /// <summary>
        /// Builds the street, number, neighbourhood, postcode, city and state for the address
        /// flagged pee_enderecoprincipal.
        /// </summary>
        public EnderecoPrincipalPessoaDTO RetornaEnderecoPrincipal(long pessoaId)
        {
            var queryableEnderecoPrincipal = new RepositoryBase<EnderecoPrincipalPessoaDTO>(new MelbeTroContext());
            var parameters = new List<object>();

            parameters.Add(pessoaId);

            // All joins are left joins, so a missing logradourocidade, cep or cidade link leaves
            // the dependent columns null instead of dropping the address row.
            string sql = @"SELECT PessoaEndereco.pee_numero, logradouro.log_logradouro, bairro.bai_nome, cep.cep_cep, cidade.cid_descricao, estado.est_sigla FROM PessoaEndereco
                           left join logradourocidade on(logradourocidade.lcd_id = PessoaEndereco.lcd_id)
                           left join bairro on(bairro.bai_id = logradourocidade.bai_id)
                           left join cep on(cep.cep_id = logradourocidade.cep_id)
                           left join cidade on(cidade.cid_id = cep.cid_id)
                           left join logradouro on(logradouro.log_id = logradourocidade.log_id)
                           left join estado on(estado.est_id = cidade.est_id) 
                           WHERE PessoaEndereco.pes_id = {0} AND PessoaEndereco.pee_enderecoprincipal = true";

            // Returns null when the person has no principal address. If several are flagged, the
            // first row returned by the query is used.
            return queryableEnderecoPrincipal.ComandoSql(sql, parameters).DefaultIfEmpty(null).FirstOrDefault();
        }

        /// <summary>
        /// A person can be both a supplier and a customer, so both records are checked and each one
        /// found gets the new regime. The two updates use separate contexts and separate commits,
        /// so the first can be saved even if the second fails. The result is true whether or not
        /// either record was found.
        /// </summary>
        public bool EditarRegimeTributario(long codigoPessoa, int codigoRegimeTributario)
        {
            var fornecedorRepository = new FornecedorRepository(new MelbeTroContext());
            var fornecedor = fornecedorRepository.Buscar(f => f.pes_id == codigoPessoa);
            if (fornecedor != null)
            {
                fornecedor.SetFor_RegimeTributarioFiscal(codigoRegimeTributario);
                fornecedorRepository.Editar(fornecedor);
                fornecedorRepository.Commit();
            }

            var clienteRepository = new ClienteRepository(new MelbeTroContext());
            var cliente = clienteRepository.Buscar(c => c.pes_id == codigoPessoa);

            if (cliente != null)
            {
                cliente.SetCli_RegimeTributarioFiscal(codigoRegimeTributario);
                clienteRepository.Editar(cliente);
                clienteRepository.Commit();
            }
                        
           return true;
        }

        /// <summary>
        /// Applies the same active, company and ilike filter as ListarPessoasAtivas, but selects
        /// only pes_id.
        /// </summary>
        public int TotalRegistrosPessoas(int codigoEmpresa, string filtro = null)
        {
            var queryablepessoa = new RepositoryBase<object>(new MelbeTroContext());
            var parameters = new List<object>();

            parameters.Add(codigoEmpresa);

            string sql = @"select Pessoa.pes_id
                        from Pessoa
                        left join PessoaFisica on (Pessoa.pes_id = PessoaFisica.pes_id)
                        left join PessoaJuridica on (Pessoa.pes_id = PessoaJuridica.pes_id)
                        where Pessoa.pes_ativo = true and Pessoa.emp_id = {0} ";

            if (!string.IsNullOrEmpty(filtro))
            {
                parameters.Add($"%{filtro}%");
                sql += @" and (Pessoa.pes_nome ilike {1} or PessoaFisica.pef_cpf ilike {1} or PessoaJuridica.pej_cnpj ilike {1}) ";
            }

            // The rows are loaded into memory and then counted.
            return queryablepessoa.ComandoSql(sql, parameters).ToList().Count();
            }

        /// <summary>
        /// Runs four separate single-row queries that share one parameter list: {0} company, {1}
        /// local, {2} person, {3} start date, {4} end date. Each result fills one field of the
        /// summary. Dates are compared after casting to date, and between includes both ends. As a
        /// result, an end date of 31 still counts notes issued at any time on the 31st.
        /// </summary>
        public ResumoFinanceiroDTO ResumoFinanceiroCRM(int codigoEmpresa, long codigoLocal, long codigoPessoa, DateTime? dataInicial = null, DateTime? dataFinal = null)
        {
            var queryableResumoFinanceiro = new RepositoryBase<ResumoFinanceiroDTO>(new MelbeTroContext());
            ResumoFinanceiroDTO dados = new ResumoFinanceiroDTO();

            var parameters = new List<object>();
            parameters.Add(codigoEmpresa);
            parameters.Add(codigoLocal);
            parameters.Add(codigoPessoa);
            // A missing start date becomes new DateTime(), the minimum date, shifted by ToLocalTime.
            // A missing end date becomes DateTime.MaxValue, so an omitted bound leaves that side
            // of the range open.
            parameters.Add(dataInicial == null ? new DateTime().ToLocalTime() : dataInicial);
            parameters.Add(dataFinal == null ? DateTime.MaxValue : dataFinal);
            // Each total starts at 0 and stays 0 if its query returns no row.
            decimal? vendasTotais = 0;
            decimal? vendasVista = 0;
            decimal? vendasPrazo = 0;
            decimal? parcelasReceber = 0;

            // Adds F_ValorTotalNota over the matching notes of this person. coalesce turns the sum
            // into 0 when no note matches.
            string sqlTotalVendas = @" select 
                                            coalesce(sum(F_ValorTotalNota(Notafiscal.ntf_id)),0) as Vlr_TotalVendas
                                         from NotaFiscal
                                         inner join Local on (NotaFiscal.loc_id = Local.loc_id)
                                         inner join Pessoa on (NotaFiscal.pes_id = Pessoa.pes_id)
                                         inner join Cliente on (Pessoa.pes_id = Cliente.pes_id)
                                         inner join OperacaoFiscal on (NotaFiscal.ope_id = OperacaoFiscal.ope_id)
                                         inner JOIN TipoOperacao on (OperacaoFiscal.tip_id = TipoOperacao.tip_id)
                                         where Local.emp_id = {0} and NotaFiscal.loc_id = {1} and ntf_status = 1 and notaFiscal.ntf_tipooperacao = 1 
                                         and TipoOperacao.tip_id = 1 and Pessoa.pes_id = {2} and cast(NotaFiscal.ntf_dataemissao as date) between {3} and {4}";

            // The same DTO type is reused to read each query's single column, so only the field
            // named by that query's alias is read after each call.
            dados = queryableResumoFinanceiro.ComandoSql(sqlTotalVendas, parameters).FirstOrDefault();

            if (dados != null)
            {
                vendasTotais = Convert.ToDecimal(dados.Vlr_TotalVendas);
            }

            // This query and the next one sum the payment-method values of the notes. They differ
            // only in FormaPagamento.fpg_tipoavistaaprazo, which is 0 here and 1 below. A note
            // paid partly by each kind therefore adds to both totals.
            string sqlVendasVista = @" select coalesce(sum(NotaFiscalFormaPgto.nfp_valor),0) as Vlr_TotalVendasAVista 
                                             from NotaFiscalFormaPgto
                                             inner join NotaFiscal on (NotaFiscalFormaPgto.ntf_id = NotaFiscal.ntf_id)
                                             inner join Local on (NotaFiscal.loc_id = Local.loc_id)
                                             inner join Pessoa on (NotaFiscal.pes_id = Pessoa.pes_id)
                                             inner join OperacaoFiscal on (NotaFiscal.ope_id = OperacaoFiscal.ope_id)
                                             inner JOIN TipoOperacao on (OperacaoFiscal.tip_id = TipoOperacao.tip_id)
                                             INNER JOIN FormaPagamento on (NotaFiscalFormaPgto.fpg_id = FormaPagamento.fpg_id)
                                             where Pessoa.emp_id = {0} and NotaFiscal.loc_id = {1} and ntf_status = 1 and notaFiscal.ntf_tipooperacao = 1
                                             and TipoOperacao.tip_id = 1 and FormaPagamento.fpg_tipoavistaaprazo = 0  
                                             and NotaFiscal.pes_id = {2} and cast(NotaFiscal.ntf_dataemissao as date) between {3} and {4}";

            dados = queryableResumoFinanceiro.ComandoSql(sqlVendasVista, parameters).FirstOrDefault();

            if (dados != null)
            {
                vendasVista = Convert.ToDecimal(dados.Vlr_TotalVendasAVista);
            }


            string sqlVendasPrazo = @" select coalesce(sum(NotaFiscalFormaPgto.nfp_valor),0) as Vlr_TotalVendasAPrazo 
                                             from NotaFiscalFormaPgto
                                             inner join NotaFiscal on (NotaFiscalFormaPgto.ntf_id = NotaFiscal.ntf_id)
                                             inner join Local on (NotaFiscal.loc_id = Local.loc_id)
                                             inner join Pessoa on (NotaFiscal.pes_id = Pessoa.pes_id)
                                             inner join OperacaoFiscal on (NotaFiscal.ope_id = OperacaoFiscal.ope_id)
                                             inner JOIN TipoOperacao on (OperacaoFiscal.tip_id = TipoOperacao.tip_id)
                                             INNER JOIN FormaPagamento on (NotaFiscalFormaPgto.fpg_id = FormaPagamento.fpg_id)
                                             where Pessoa.emp_id = {0} and NotaFiscal.loc_id = {1} and ntf_status = 1 and notaFiscal.ntf_tipooperacao = 1
                                             and TipoOperacao.tip_id = 1 and FormaPagamento.fpg_tipoavistaaprazo = 1 
                                             and NotaFiscal.pes_id = {2} and cast(NotaFiscal.ntf_dataemissao as date) between {3} and {4}";

            dados = queryableResumoFinanceiro.ComandoSql(sqlVendasPrazo, parameters).FirstOrDefault();

            if (dados != null)
            {
                vendasPrazo = Convert.ToDecimal(dados.Vlr_TotalVendasAPrazo);
            }

            // The receivable is total parcel value minus the total paid according to
            // F_ValorPagoParcela. Reversed accounts and parcels are left out, and the period is
            // taken from the due date. For example, parcels of 100 and 50 with 30 paid give 120.
            string sqlParcelasReceber = @" select 
                                            	coalesce(sum(Parcela.prc_valor) - sum(F_ValorPagoParcela(Parcela.prc_id)),0) as Vlr_ParcelasAReceber
                                            from Parcela
                                            inner join ContaPagarReceber on (Parcela.cpr_id = ContaPagarReceber.cpr_id)
                                            inner join Local on (ContaPagarReceber.loc_id = Local.loc_id)
                                            inner join Pessoa on (ContaPagarReceber.pes_id = Pessoa.pes_id) 
                                            inner join Cliente on (Pessoa.pes_id = Cliente.pes_id)
                                            where Pessoa.emp_id = {0} and ContaPagarReceber.loc_id = {1} and ContaPagarReceber.cpr_estornado = false and Parcela.prc_estornado = false
                                            and ContaPagarReceber.pes_id = {2} and cast(Parcela.prc_datavencimento as date) between {3} and {4}";

            dados = queryableResumoFinanceiro.ComandoSql(sqlParcelasReceber, parameters).FirstOrDefault();

            if (dados != null)
            {
                parcelasReceber = Convert.ToDecimal(dados.Vlr_ParcelasAReceber);
            }

            // A fresh DTO is returned that carries only the four computed totals, so nothing read
            // from the last query leaks into the result.
            dados = new ResumoFinanceiroDTO();
            dados.Vlr_TotalVendas = vendasTotais;
            dados.Vlr_TotalVendasAVista = vendasVista;
            dados.Vlr_TotalVendasAPrazo = vendasPrazo;
            dados.Vlr_ParcelasAReceber = parcelasReceber;

            return dados;
        }
    }
}
