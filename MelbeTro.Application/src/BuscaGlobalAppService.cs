/*
 * Runs one free-text search across people, products, fiscal notes, orders, quotes, conditional
 * sales, payable and receivable instalments, and ICMS and PIS/COFINS tax rules, and returns all
 * the hits in one dynamic object. Buscar first finds the state abbreviation of the given
 * location's address, then calls ten private query methods one after another and stores each list
 * under its own property. Each query method builds a PostgreSQL statement that matches the search
 * text with ilike, fills a list of positional values, and runs it through
 * RepositoryBase.ComandoSql on a context it creates itself. In most of them a digits-only copy of
 * the search also turns on exact matches against codes and document numbers, but only when the
 * search has no letters. The class keeps no state between calls.
 */
using Microsoft.CSharp.RuntimeBinder;
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.DTO.BuscaGlobal;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Helpers;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Threading.Tasks;

namespace MelbeTro.Application
{
    /// <summary>
    /// Has no fields, so nothing carries over from one Buscar call to the next; every repository
    /// and MelbeTroContext is created inside the method that uses it.
    /// </summary>
    public class BuscaGlobalAppService : IBuscaGlobalAppService
    {
        /// <summary>
        /// codigoEmpresa limits the people, product and tax-rule searches, and codigoLocal limits
        /// the location-bound documents and instalments. codigoLocal also locates the address whose
        /// state abbreviation filters products and ICMS rules. rotaPesquisa is copied into the
        /// result unchanged. The returned object carries rota plus ten list properties, named
        /// exactly as assigned below, and callers read them dynamically.
        /// </summary>
        public dynamic Buscar(int codigoEmpresa, long codigoLocal, string rotaPesquisa, string pesquisa)
        {
            // The location is loaded only for its lcd_id, which leads to the address record. The
            // est_sigla of that address is the only value taken from it, and it is passed on to
            // the product and ICMS searches.
            var localRepository = new LocalRepository(new MelbeTroContext());
            var local = localRepository.BuscarPorId(codigoLocal);
            var logradouroCidade = new LogradouroCidadeAppService(null);
            var logradouroCidadeDto = logradouroCidade.BuscarLogradouroCidade(local.lcd_id, 0);

            // An ExpandoObject gains a property on each assignment, so the property names written
            // below are the keys callers see; renaming one changes the shape of the result.
            dynamic busca = new ExpandoObject();
            busca.rota = rotaPesquisa;

            // Each call blocks on .Result before the next call is made, so the ten queries run one
            // after another, not in parallel. Each query opens its own MelbeTroContext inside its
            // task, so no context is shared between them.
            busca.pessoas = BuscarPorPessoa(codigoEmpresa, pesquisa).Result;
            // est_sigla becomes ufLocal in the product search, where it is wrapped in % signs and
            // used as {2}; the ICMS search below receives the same value without wildcards.
            busca.produtos = BuscarPorProduto(codigoEmpresa, pesquisa, logradouroCidadeDto.est_sigla).Result;
            busca.notafiscal = BuscarPorNotaFiscal(codigoLocal, pesquisa).Result;
            busca.pedidos = BuscarPorPedido(codigoLocal, pesquisa).Result;
            busca.orcamentos = BuscarPorOrcamento(codigoLocal, pesquisa).Result;
            busca.vendacondicional = BuscarPorVendaCondicional(codigoLocal, pesquisa).Result;
            busca.contasapagar = BuscarPorContasAPagar(codigoLocal, pesquisa).Result;
            busca.contasareceber = BuscarPorContasAReceber(codigoLocal, pesquisa).Result;
            // The ICMS search gets the same state abbreviation as the product search, and there a
            // null abbreviation is replaced by an empty string.
            busca.tributacaoicms = BuscarPorTributacaoICMS(codigoEmpresa, pesquisa, logradouroCidadeDto.est_sigla).Result;
            busca.tributacaopiscofins = BuscarPorTributacaoPISCOFINS(codigoEmpresa, pesquisa).Result;

            // This line is reached only when all ten queries finish. If one throws, .Result
            // rethrows it wrapped in an AggregateException, the queries after it never start, and
            // no partial object is returned.
            return busca;
        }

        /// <summary>
        /// Task.Run runs the blocking query on a thread-pool thread, and awaiting it returns the
        /// list. Only people whose Pessoa.emp_id equals codigoEmpresa can match.
        /// </summary>
        private async Task<List<PessoaDTO>> BuscarPorPessoa(int codigoEmpresa, string pesquisa)
        {
            return await Task.Run(() =>
            {
                var repository = new RepositoryBase<PessoaDTO>(new MelbeTroContext());
                // Position {0} is the company and {1} is the search text between % signs, so every
                // ilike below matches it as a case-insensitive substring anywhere in the column. A
                // % or _ typed in the search acts as a wildcard there too.
                var campos = new List<object>() { codigoEmpresa , "%" + pesquisa + "%"};
                // Position {2} is filled here. If TextoHelper.RetornaLetras finds anything in the
                // search, {2} is an empty string. Otherwise it is the RetornaNumeros result, or an
                // empty string when that is empty too. {2} is therefore non-empty only for a
                // search without letters that yields digits, which is exactly when the numeric
                // conditions further down are appended.
                if (!string.IsNullOrEmpty(TextoHelper.RetornaLetras(pesquisa))) campos.Add("");
                else campos.Add(!string.IsNullOrEmpty(TextoHelper.RetornaNumeros(pesquisa)) ? TextoHelper.RetornaNumeros(pesquisa) : "");
                // The WHERE clause opens a parenthesis and leaves it open so the numeric
                // conditions can be ORed into the same group; the closing parenthesis is appended
                // last. The address, phone and e-mail joins keep only rows flagged as principal.
                // Because all joins are LEFT, a person without an address, phone or role still
                // matches on its own name. DISTINCT drops the identical rows that the role joins
                // can repeat. The postal-code test against {2} is always present, comparing with
                // an empty string when the search has letters.
                var sql = @" SELECT distinct Cliente.cli_codigo, Fornecedor.for_codigo, Pessoa.pes_id, Pessoa.pes_nome, Pessoa.pes_fisicajuridica, Pessoa.pes_idestrangeiro,
                                             PessoaFisica.pef_id, PessoaFisica.pef_cpf, PessoaFisica.pef_datanascimento, PessoaFisica.pef_rg,
                                             PessoaJuridica.pej_id, PessoaJuridica.pej_cnpj, PessoaJuridica.pej_datafundacao, PessoaJuridica.pej_nomefantasia, PessoaJuridica.pej_inscricaoestadual,
                                             PessoaTelefone.psc_numero,
                                             PessoaEmail.pem_email, Pais.pse_codigobacen,
                                             PessoaEndereco.pee_numero, Logradouro.log_logradouro, Bairro.bai_nome, Cep.cep_cep, Cidade.cid_descricao, Estado.est_sigla,
                                             Cliente.cli_id, Fornecedor.for_id, Vendedor.ven_id, Transportador.trn_id, Funcionario.fun_id, Motorista.mot_id,
                                             Cliente.cli_ativo, Fornecedor.for_ativo, Vendedor.ven_ativo, Transportador.trn_ativo, Funcionario.fun_ativo, Motorista.mot_ativo
                                         FROM Pessoa  
                                         LEFT JOIN PessoaFisica on (PessoaFisica.pes_id = Pessoa.pes_id)
                                         LEFT JOIN PessoaJuridica on (PessoaJuridica.pes_id = Pessoa.pes_id)
                                         LEFT JOIN Pessoaorgaopublico on(PessoaJuridica.pej_id = Pessoaorgaopublico.pej_id)
                                         LEFT JOIN PessoaEndereco on (PessoaEndereco.pes_id = Pessoa.pes_id AND PessoaEndereco.pee_enderecoprincipal = true)
                                         LEFT JOIN LogradouroCidade on (LogradouroCidade.lcd_id = PessoaEndereco.lcd_id)
                                         LEFT JOIN Cep on (Cep.cep_id = LogradouroCidade.cep_id)
                                         LEFT JOIN Cidade on (Cidade.cid_id = LogradouroCidade.cid_id)
                                         LEFT JOIN Estado on (Estado.est_id = Cidade.est_id)
                                         LEFT JOIN Pais on (Pais.pse_id = Estado.pse_id)
                                         LEFT JOIN Logradouro on (Logradouro.log_id = LogradouroCidade.log_id)
                                         LEFT JOIN Bairro on (Bairro.bai_id = LogradouroCidade.bai_id)
										 LEFT JOIN PessoaTelefone on (PessoaTelefone.pes_id = Pessoa.pes_id AND PessoaTelefone.psc_principal = true)
                                         LEFT JOIN PessoaEmail on (PessoaEmail.pes_id = Pessoa.pes_id AND PessoaEmail.pem_emailprincipal = true)
                                         LEFT JOIN Cliente on (Cliente.pes_id = Pessoa.pes_id)
                                         LEFT JOIN Fornecedor on (Fornecedor.pes_id = Pessoa.pes_id)
                                         LEFT JOIN Vendedor on (Vendedor.pes_id = Pessoa.pes_id)
                                         LEFT JOIN Transportador on (Transportador.pes_id = Pessoa.pes_id)
                                         LEFT JOIN Funcionario on (Funcionario.pes_id = Pessoa.pes_id)
                                         LEFT JOIN Motorista on (Motorista.pes_id = Pessoa.pes_id)
                                         WHERE Pessoa.emp_id = {0}
                                         and ( Pessoa.pes_nome ilike {1} 
										 or Pessoa.pes_idestrangeiro = {1}
										 or PessoaFisica.pef_apelido ilike {1} 
										 or PessoaFisica.pef_nomepai ilike {1}  or PessoaFisica.pef_nomemae ilike {1} 										 
										 or PessoaJuridica.pej_nomefantasia ilike {1}  
										 or PessoaJuridica.pej_pessoacontato ilike {1} 
                                    	 or Logradouro.log_logradouro ilike {1} 
										 or Bairro.bai_nome ilike {1} 
										 or Cep.cep_cep = {2}
										 or Cidade.cid_descricao ilike {1} 
										 or Estado.est_sigla = {1} or Estado.est_descricao ilike {1} 
                                    	 or PessoaEmail.pem_email ilike {1}   
                                    	 or Transportador.trn_contato ilike {1}  
										 or Cliente.cli_observacao ilike {1}  
										 or Fornecedor.for_observacao ilike {1}  or Fornecedor.for_numerocontacorrente ilike {1}   
                                    	 or Pessoaorgaopublico.pop_nome ilike {1}  ";

                // The numeric branch runs only when the search has no letters and RetornaNumeros
                // yields at least one digit, so {2} here always holds that digit string. Every
                // cast({2} as bigint) needs the string to fit in a PostgreSQL bigint.
                if (string.IsNullOrEmpty(TextoHelper.RetornaLetras(pesquisa)) && !string.IsNullOrEmpty(TextoHelper.RetornaNumeros(pesquisa)) && TextoHelper.RetornaNumeros(pesquisa).Length > 0)
                {
                    // Client and supplier codes compare with the full number, but the payroll code
                    // and IBGE city code use only the first nine digits. For example, a digit
                    // string 12345678901 is compared as 12345678901 with cli_codigo and
                    // for_codigo, and as 123456789 with fun_codigonafolha and cid_ibge.
                    sql += " or Cliente.cli_codigo = cast({2} as bigint) or Fornecedor.for_codigo = cast({2} as bigint) or Funcionario.fun_codigonafolha = cast(substring({2},1,9) as bigint) or Cidade.cid_ibge = cast(substring({2},1,9) as bigint)";
                    // CNPJ, state and municipal registrations, CPF, RG and the principal phone are
                    // tried only for more than six digits, and each must equal the digit string
                    // exactly. A value of 123456 checks only the codes above; 1234567 checks these
                    // columns as well.
                    if (!string.IsNullOrEmpty(TextoHelper.RetornaNumeros(pesquisa)) && TextoHelper.RetornaNumeros(pesquisa).Length > 6)
                    {

                        sql += @" or PessoaJuridica.pej_cnpj = {2} or pessoajuridica.pej_inscricaoestadual = {2} or PessoaJuridica.pej_inscricaomunicipal = {2} 
                                      or PessoaFisica.pef_cpf = {2} or PessoaFisica.pef_rg = {2} or PessoaTelefone.psc_numero = {2}";
                    }
                }
                // Closes the OR group opened in the base query, so the numeric alternatives stay
                // inside the company filter rather than bypassing it.
                sql += ") order by Pessoa.pes_nome asc";

                // ComandoSql receives the text and campos, and each {n} refers to the nth entry of
                // campos. ToList materializes the rows inside the task, so the query has finished
                // when the task completes.
                return repository.ComandoSql(sql, campos).ToList();
            });

        }

        /// <summary>
        /// Searches products of the company. ufLocal is the location's state abbreviation chosen in
        /// Buscar.
        /// </summary>
        private async Task<List<ProdutoDTO>> BuscarPorProduto(int codigoEmpresa, string pesquisa, string ufLocal)
        {
            return await Task.Run(() =>
            {
                var repository = new RepositoryBase<ProdutoDTO>(new MelbeTroContext());
                // This method needs four positions: {0} company, {1} search pattern, {2} the state
                // abbreviation wrapped in % signs, and {3} the digit value added just below.
                // Because {2} is taken by the state, every numeric condition in this method uses
                // {3}.
                var campos = new List<object>() { codigoEmpresa, "%" + pesquisa + "%", "%" + ufLocal + "%" };
                // {3} follows the same rule as in the person search. It is an empty string if the
                // search contains letters, otherwise the RetornaNumeros result or an empty string.
                if (!string.IsNullOrEmpty(TextoHelper.RetornaLetras(pesquisa))) campos.Add("");
                else campos.Add(!string.IsNullOrEmpty(TextoHelper.RetornaNumeros(pesquisa)) ? TextoHelper.RetornaNumeros(pesquisa) : "");
                // The text search looks at description, FCI, label code, reference, model, unit
                // description, subgroup, group and brand names. All lookups are LEFT joins, so a
                // product missing a subgroup, brand or unit still matches on its own columns. The
                // parenthesis after AND is closed at the end of the method.
                var sql = @" SELECT distinct Produto.pro_id, Produto.pro_codigo, Produto.pro_ean, Produto.pro_descricao, Produto.pro_observacao, Produto.pro_fci, Produto.pro_ativo,
                                        	Produto.sgp_id, Subgrupo.sgp_nome, Subgrupo.gru_id, Grupo.gru_nome, 
                                        	Produto.orm_id, Cstorigemmercadoria.orm_descricao, 
                                        	Produto.ump_id, Unidademedida.ump_descricao, Unidademedida.ump_casasdecimais, 
                                        	Produto.tpi_id, Tipoprodutosped.tpi_descricao, 
                                        	Produto.pis_id, Tributacaopiscofins.pis_descricao, 
                                        	Naturezareceitaefd.nat_id, Naturezareceitaefd.nat_descricao, 
                                        	Produto.csv_id, Servicolc116.csv_descricao, 
                                        	Produto.mar_id, Marca.mar_nome,
                                            Ncm.ncm_id, Ncm.ncm_descricao, Ncm.ncm_codigo
                                            FROM Produto
                                        	LEFT JOIN Subgrupo ON(Produto.sgp_id = Subgrupo.sgp_id)
                                        	LEFT JOIN Grupo ON(Produto.gru_id = Grupo.gru_id)
                                            LEFT JOIN Marca ON (Produto.mar_id = Marca.mar_id)
                                            LEFT JOIN Tributacaopiscofins ON(Produto.pis_id = Tributacaopiscofins.pis_id) 
                                            LEFT JOIN Tipoprodutosped ON(Produto.tpi_id = Tipoprodutosped.tpi_id)
                                            LEFT JOIN Unidademedida ON(Produto.ump_id = Unidademedida.ump_id)
                                            LEFT JOIN Servicolc116 ON(Produto.csv_id = Servicolc116.csv_id)
                                            LEFT JOIN Cstorigemmercadoria ON(Produto.orm_id = Cstorigemmercadoria.orm_id)
                                            LEFT JOIN Naturezareceitaefd ON(Tributacaopiscofins.nat_id = Naturezareceitaefd.nat_id)
                                            LEFT JOIN Ncm ON(Produto.ncm_id = Ncm.ncm_id)
											LEFT JOIN IcmsUfProduto ON(Produto.pro_id = IcmsUfProduto.pro_id and IcmsUfProduto.iup_uf = {2}) 
                                            LEFT JOIN TributacaoIcms ON(IcmsUfProduto.icm_id = TributacaoIcms.icm_id)
											WHERE Produto.emp_id = {0}
											and ( Produto.pro_descricao ilike {1}  
											or Produto.pro_fci ilike {1} 
											or Produto.pro_codigoetiqueta ilike {1} 
											or Produto.pro_referencia ilike {1} 
											or Produto.pro_modelo ilike {1}  
											or Unidademedida.ump_descricao ilike {1}  
											or Subgrupo.sgp_nome ilike {1}  
											or Grupo.gru_nome ilike {1}  
											or Marca.mar_nome ilike {1}  ";

                // Runs only for a search without letters that yields digits. The product code is
                // compared as a bigint and the NCM code as text, so the NCM must equal the digit
                // string exactly.
                if (string.IsNullOrEmpty(TextoHelper.RetornaLetras(pesquisa)) && !string.IsNullOrEmpty(TextoHelper.RetornaNumeros(pesquisa)) && TextoHelper.RetornaNumeros(pesquisa).Length > 0)
                {
                    sql += " or Produto.pro_codigo = cast({3} as bigint) or ncm.ncm_codigo = {3}";
                    // The EAN is tried only from eight digits on, and this method has no separate
                    // tier for document numbers. 1234567 checks code and NCM; 12345678 also checks
                    // pro_ean.
                    if (!string.IsNullOrEmpty(TextoHelper.RetornaNumeros(pesquisa)) && TextoHelper.RetornaNumeros(pesquisa).Length >= 8)
                    {
                        sql += " or Produto.pro_ean = {3} ";
                    }
                }

                // Closes the OR group and sorts by description, so the numeric alternatives remain
                // bound to Produto.emp_id.
                sql += ")  order by Produto.pro_descricao asc";

                return repository.ComandoSql(sql, campos).ToList();
            });
        }

        /// <summary>
        /// Searches fiscal notes of one location (NotaFiscal.loc_id), not of the whole company.
        /// </summary>
        private async Task<List<NotaFiscalDTO>> BuscarPorNotaFiscal(long codigoLocal, string pesquisa)
        {
            return await Task.Run(() =>
            {
                var repository = new RepositoryBase<NotaFiscalDTO>(new MelbeTroContext());
                // Same three positions as the person search: {0} location, {1} search pattern, {2}
                // digits or empty string under the letters rule.
                var campos = new List<object>() { codigoLocal, "%" + pesquisa + "%" };
                if (!string.IsNullOrEmpty(TextoHelper.RetornaLetras(pesquisa))) campos.Add("");
                else campos.Add(!string.IsNullOrEmpty(TextoHelper.RetornaNumeros(pesquisa)) ? TextoHelper.RetornaNumeros(pesquisa) : "");
                // valor_total sums, over the note's items flagged nfi_compoevalornota, the unit
                // value times quantity plus freight, insurance, other costs and ICMS ST, minus the
                // discount, with each null treated as 0. An item of 10 × 3 with freight 2 and
                // discount 1 adds 31. The item, product and person joins repeat note rows, and
                // DISTINCT collapses them because no item or product column is selected.
                // SerieFiscal is an INNER join, so a note without a series never appears.
                var sql = @" SELECT distinct NotaFiscal.ntf_id, NotaFiscal.ntf_status, NotaFiscal.ntf_numero, NotaFiscal.ntf_nomedest, SerieFiscal.ser_serie, NotaFiscal.ntf_dataemissao, 
                                           NotaFiscal.ntf_tipooperacao,
                                           NotaFiscal.ntf_chavenfe, NotaFiscal.ntf_finalidade, NotaFiscal.ope_id, TipoOperacao.tip_descricao,  NotaFiscalTransferencia.nft_entrada, 
                                           (select sum (((coalesce(NotaFiscalItem.nfi_valorunitario,0) * coalesce(NotaFiscalItem.nfi_qtde,0)) + coalesce(NotaFiscalItem.nfi_valorfrete,0) + coalesce(NotaFiscalItem.nfi_valorseguro,0) +
                                           coalesce(NotaFiscalItem.nfi_valoroutros,0) + coalesce(NfItemIcms.nig_valoricmsst,0)) - coalesce(NotaFiscalItem.nfi_valordesconto,0)) 
                                           from NotaFiscalItem 
                                           left join NfItemIcms on(NotaFiscalItem.nfi_id = NfItemIcms.nfi_id)
                                           where NotaFiscalItem.ntf_id = NotaFiscal.ntf_id and 
                                           NotaFiscalItem.nfi_compoevalornota = true) as valor_total
                                        FROM NotaFiscal
                                            INNER JOIN SerieFiscal on (SerieFiscal.ser_id = NotaFiscal.ser_id)
											LEFT JOIN OperacaoFiscal on(OperacaoFiscal.ope_id = NotaFiscal.ope_id)
											LEFT JOIN TipoOperacao on (TipoOperacao.tip_id = OperacaoFiscal.tip_id)
											LEFT JOIN NotaFiscalTransferencia on (NotaFiscalTransferencia.ntf_id = NotaFiscal.ntf_id)
											LEFT JOIN NotaFiscalItem on (NotaFiscal.ntf_id = NotaFiscalItem.ntf_id)
											left JOIN Produto on (NotaFiscalItem.pro_id = Produto.pro_id)
											LEFT JOIN Subgrupo ON(Produto.sgp_id = Subgrupo.sgp_id)
											LEFT JOIN Grupo ON(Produto.gru_id = Grupo.gru_id)
                                            LEFT JOIN Marca ON (Produto.mar_id = Marca.mar_id)
	                                		LEFT JOIN Pessoa on (NotaFiscal.pes_id = Pessoa.pes_id)
											LEFT JOIN PessoaFisica on (PessoaFisica.pes_id = Pessoa.pes_id)
											LEFT JOIN PessoaJuridica on (PessoaJuridica.pes_id = Pessoa.pes_id)
											LEFT JOIN Pessoaorgaopublico on (NotaFiscal.pop_id = Pessoaorgaopublico.pop_id)
											LEFT JOIN Cliente on (Cliente.pes_id = Pessoa.pes_id)
											LEFT JOIN Fornecedor on (Fornecedor.pes_id = Pessoa.pes_id)
                                        WHERE NotaFiscal.loc_id = {0}
										and ( NotaFiscal.ntf_nomedest ilike {1} 
											or Produto.pro_descricao ilike {1}  
											or Produto.pro_codigoetiqueta ilike {1} 
											or Produto.pro_referencia ilike {1} 
											or Produto.pro_modelo ilike {1}  
                                     		or Subgrupo.sgp_nome ilike {1}  
											or Grupo.gru_nome ilike {1}  
											or Marca.mar_nome ilike {1}  
											or Pessoa.pes_nome ilike {1}  
											or PessoaFisica.pef_apelido ilike {1} 
											or PessoaFisica.pef_nomepai ilike {1}  or PessoaFisica.pef_nomemae ilike {1} 
											or PessoaJuridica.pej_nomefantasia ilike {1}  
											or Pessoaorgaopublico.pop_nome ilike {1}  ";
                // Numeric branch: product, client and supplier codes, each cast to bigint. A note
                // matches when any of its items or its person meets a condition.
                if (string.IsNullOrEmpty(TextoHelper.RetornaLetras(pesquisa)) && !string.IsNullOrEmpty(TextoHelper.RetornaNumeros(pesquisa)) && TextoHelper.RetornaNumeros(pesquisa).Length > 0)
                {
                    sql += " or Produto.pro_codigo = cast({2} as bigint) or Cliente.cli_codigo = cast({2} as bigint) or Fornecedor.for_codigo = cast({2} as bigint)";
                    // CNPJ, registrations, CPF and RG of the note's person are tried only for more
                    // than six digits, and each needs an exact match.
                    if (!string.IsNullOrEmpty(TextoHelper.RetornaNumeros(pesquisa)) && TextoHelper.RetornaNumeros(pesquisa).Length > 6)
                    {
                        sql += @" or PessoaJuridica.pej_cnpj = {2} or pessoajuridica.pej_inscricaoestadual = {2} or PessoaJuridica.pej_inscricaomunicipal = {2}
                        or PessoaFisica.pef_cpf = {2} or PessoaFisica.pef_rg = {2} ";
                    }
                    // This tier is independent of the one above. With eight or more digits both
                    // are appended, so 12345678 checks codes, person documents and EAN together.
                    if (!string.IsNullOrEmpty(TextoHelper.RetornaNumeros(pesquisa)) && TextoHelper.RetornaNumeros(pesquisa).Length >= 8)
                    {
                        sql += " or Produto.pro_ean = {2} ";
                    }
                }
                // Only closes the OR group; without an ORDER BY the database decides the row
                // order.
                sql += ")";

                return repository.ComandoSql(sql, campos).ToList();
            });

        }

        /// <summary>
        /// Searches orders of one location, matching on the person responsible for the order, the
        /// status, the products of its items and the client.
        /// </summary>
        private async Task<List<PedidoDTO>> BuscarPorPedido(long codigoLocal, string pesquisa)
        {
            return await Task.Run(() =>
            {
                var repository = new RepositoryBase<PedidoDTO>(new MelbeTroContext());
                // {0} location, {1} search pattern, {2} digits or empty string, following the same
                // letters rule as the other searches.
                var campos = new List<object>() { codigoLocal, "%" + pesquisa + "%" };
                if (!string.IsNullOrEmpty(TextoHelper.RetornaLetras(pesquisa))) campos.Add("");
                else campos.Add(!string.IsNullOrEmpty(TextoHelper.RetornaNumeros(pesquisa)) ? TextoHelper.RetornaNumeros(pesquisa) : "");
                // ped_valortotal adds, per item, the total plus freight, other expenses,
                // insurance, ICMS ST and IPI. An item of 100 with freight 10, ICMS ST 5, IPI 3 and
                // zeros elsewhere adds 118. pdi_qtditem counts the items. Status, client and
                // person are INNER joins, so an order missing any of them is excluded. DISTINCT
                // removes the repeats caused by the item and product joins.
                var sql = @"SELECT distinct Pedido.ped_id, Pedido.ped_numero, Pedido.cli_id, Pessoa.pes_id, Pessoa.pes_nome, PessoaFisica.pef_cpf, PessoaJuridica.pej_cnpj,
                                        Pedido.stp_id, StatusPedido.stp_descricao, StatusPedido.stp_corstatus, 
                                        Pedido.pes_endereco, Pedido.pes_nroestabelecimento, Pedido.pes_bairro, Pedido.pes_cep, Pedido.pes_cidade, Pedido.pes_uf,
                                        Pedido.ped_ativo, Pedido.ped_datainclusao, Pedido.ped_dataprevisaoentrega, Pedido.ped_datavalidade, Pedido.pes_telefone, 
                                        (select sum (PedidoItem.pdi_valortotal + PedidoItem.pdi_valorfrete + PedidoItem.pdi_valoroutrasdespesas + PedidoItem.pdi_valorseguro + PedidoItem.pdi_valoricmsst + PedidoItem.pdi_valoripi) from PedidoItem where Pedido.ped_id = PedidoItem.ped_id) as ped_valortotal,
                                        (select count (PedidoItem.pdi_id) from PedidoItem where Pedido.ped_id = PedidoItem.ped_id) as pdi_qtditem
                                     FROM Pedido
                                        INNER JOIN StatusPedido on (Pedido.stp_id = StatusPedido.stp_id)
                                        INNER JOIN Cliente on (Pedido.cli_id = Cliente.cli_id)
                                        INNER JOIN Pessoa on (Cliente.pes_id = Pessoa.pes_id)
                                        LEFT JOIN PessoaFisica on (Pessoa.pes_id = PessoaFisica.pes_id)
                                        LEFT JOIN PessoaJuridica on (Pessoa.pes_id = PessoaJuridica.pes_id)
										LEFT JOIN PedidoItem on (Pedido.ped_id = PedidoItem.ped_id)
										LEFT JOIN Produto on (PedidoItem.pro_id = Produto.pro_id)
										LEFT JOIN Subgrupo ON(Produto.sgp_id = Subgrupo.sgp_id)
										LEFT JOIN Grupo ON(Produto.gru_id = Grupo.gru_id)
                                        LEFT JOIN Marca ON (Produto.mar_id = Marca.mar_id)
                                     WHERE Pedido.loc_id = {0}
										and ( Pedido.ped_responsavelpedido ilike {1}  
			                            or StatusPedido.stp_descricao ilike {1} 
										or Produto.pro_descricao ilike {1}  
										or Produto.pro_codigoetiqueta ilike {1} 
										or Produto.pro_referencia ilike {1} 
										or Produto.pro_modelo ilike {1}  
                                     	or Subgrupo.sgp_nome ilike {1}  
										or Grupo.gru_nome ilike {1}  
										or Marca.mar_nome ilike {1}  
										or Pessoa.pes_nome ilike {1}  
										or PessoaFisica.pef_apelido ilike {1} 
                                        or PessoaJuridica.pej_nomefantasia ilike {1} 
                                        or PessoaFisica.pef_nomepai ilike {1}  or PessoaFisica.pef_nomemae ilike {1}  ";
                if (string.IsNullOrEmpty(TextoHelper.RetornaLetras(pesquisa)) && !string.IsNullOrEmpty(TextoHelper.RetornaNumeros(pesquisa)) && TextoHelper.RetornaNumeros(pesquisa).Length > 0)
                {
                    // Tries the order number, product code and client code as bigints when the
                    // search is digits only.
                    sql += " or Pedido.ped_numero = cast({2} as bigint) or Produto.pro_codigo = cast({2} as bigint) or Cliente.cli_codigo = cast({2} as bigint) ";
                    // Client documents are tried only from seven digits on, with exact equality.
                    if (!string.IsNullOrEmpty(TextoHelper.RetornaNumeros(pesquisa)) && TextoHelper.RetornaNumeros(pesquisa).Length > 6)
                    {
                        sql += @" or PessoaJuridica.pej_cnpj = {2} or pessoajuridica.pej_inscricaoestadual = {2} or PessoaJuridica.pej_inscricaomunicipal = {2} 
                                         or PessoaFisica.pef_cpf = {2} or PessoaFisica.pef_rg = {2} ";
                    }
                    // The EAN of any item is tried from eight digits on, in addition to the tiers
                    // above.
                    if (!string.IsNullOrEmpty(TextoHelper.RetornaNumeros(pesquisa)) && TextoHelper.RetornaNumeros(pesquisa).Length >= 8)
                    {
                        sql += " or Produto.pro_ean = {2} ";
                    }
                }
                // Closes the OR group and sorts orders by client name.
                sql += ") order by Pessoa.pes_nome asc";

                return repository.ComandoSql(sql, campos).ToList();
            });

        }

        /// <summary>
        /// Searches quotes of one location, matching on product fields of their items and on the
        /// client's names.
        /// </summary>
        private async Task<List<OrcamentoDTO>> BuscarPorOrcamento(long codigoLocal, string pesquisa)
        {
            return await Task.Run(() =>
            {
                var repository = new RepositoryBase<OrcamentoDTO>(new MelbeTroContext());
                // {0} location, {1} search pattern, {2} digits or empty string, following the
                // letters rule.
                var campos = new List<object>() { codigoLocal, "%" + pesquisa + "%" };
                if (!string.IsNullOrEmpty(TextoHelper.RetornaLetras(pesquisa))) campos.Add("");
                else campos.Add(!string.IsNullOrEmpty(TextoHelper.RetornaNumeros(pesquisa)) ? TextoHelper.RetornaNumeros(pesquisa) : "");
                // orc_valortotal sums unit value times quantity over the quote's items, for
                // example 5 × 2 plus 3 × 1 gives 13, and oit_qtditem counts them. The phone shown
                // is the client's principal phone. Client and person are INNER joins, so a quote
                // needs both to appear.
                var sql = @"SELECT Orcamento.orc_id, Orcamento.orc_datainclusao, Orcamento.orc_datavalidade, Orcamento.cli_id,
                                                   pessoa.pes_id, pessoa.pes_nome, pessoa.pes_fisicajuridica, pessoafisica.pef_cpf, pessoajuridica.pej_cnpj, PessoaTelefone.psc_numero as pes_telefone,
                                                   (select sum((OrcamentoItem.oit_valorunitario * OrcamentoItem.oit_qtde)) from OrcamentoItem where Orcamento.orc_id = OrcamentoItem.orc_id ) as orc_valortotal, 
                                                   (select count(OrcamentoItem.oit_id) from OrcamentoItem where Orcamento.orc_id = OrcamentoItem.orc_id) as oit_qtditem
                                            FROM Orcamento
                                            INNER JOIN Cliente on(Cliente.cli_id = Orcamento.cli_id)
                                            INNER JOIN Pessoa on(Pessoa.pes_id = Cliente.pes_id)
                                            LEFT JOIN PessoaTelefone on(PessoaTelefone.pes_id = cliente.pes_id and PessoaTelefone.psc_principal = true)
                                            LEFT JOIN Pessoafisica on(Pessoafisica.pes_id = Pessoa.pes_id)
                                            LEFT JOIN Pessoajuridica on(Pessoajuridica.pes_id = Pessoa.pes_id)
                                            LEFT JOIN OrcamentoItem on (Orcamento.orc_id = OrcamentoItem.orc_id)				
											LEFT JOIN Produto on (OrcamentoItem.pro_id = Produto.pro_id)
											LEFT JOIN Subgrupo ON(Produto.sgp_id = Subgrupo.sgp_id)
											LEFT JOIN Grupo ON(Produto.gru_id = Grupo.gru_id)
											LEFT JOIN Marca ON (Produto.mar_id = Marca.mar_id)
											WHERE Orcamento.loc_id = {0}
											and ( Produto.pro_descricao ilike {1}  
											or Produto.pro_codigoetiqueta ilike {1} 
											or Produto.pro_referencia ilike {1} 
											or Produto.pro_modelo ilike {1}  
                                     		or Subgrupo.sgp_nome ilike {1}  
											or Grupo.gru_nome ilike {1}  
											or Marca.mar_nome ilike {1}  
											or Pessoa.pes_nome ilike {1}  
											or PessoaFisica.pef_apelido ilike {1} 
											or PessoaFisica.pef_nomepai ilike {1}  or PessoaFisica.pef_nomemae ilike {1} 
											or PessoaJuridica.pej_nomefantasia ilike {1}  ";
                if (string.IsNullOrEmpty(TextoHelper.RetornaLetras(pesquisa)) && !string.IsNullOrEmpty(TextoHelper.RetornaNumeros(pesquisa)) && TextoHelper.RetornaNumeros(pesquisa).Length > 0)
                {
                    // Numeric branch: compares the quote id itself with the number, along with
                    // product and client codes.
                    sql += " or Orcamento.orc_id = cast({2} as bigint) or Produto.pro_codigo = cast({2} as bigint) or Cliente.cli_codigo = cast({2} as bigint)";
                    // Client documents need more than six digits, and the match must be exact.
                    if (!string.IsNullOrEmpty(TextoHelper.RetornaNumeros(pesquisa)) && TextoHelper.RetornaNumeros(pesquisa).Length > 6)
                    {
                        sql += @" or PessoaJuridica.pej_cnpj = {2} or pessoajuridica.pej_inscricaoestadual = {2} or PessoaJuridica.pej_inscricaomunicipal = {2} 
                                         or PessoaFisica.pef_cpf = {2} or PessoaFisica.pef_rg = {2} ";
                    }
                    // The item EAN is tried from eight digits on.
                    if (!string.IsNullOrEmpty(TextoHelper.RetornaNumeros(pesquisa)) && TextoHelper.RetornaNumeros(pesquisa).Length >= 8)
                    {
                        sql += " or Produto.pro_ean = {2} ";
                    }
                }
                // Closes the OR group; there is no ORDER BY here.
                sql += ")";

                return repository.ComandoSql(sql, campos).ToList();
            });

        }

        /// <summary>
        /// Searches conditional sales of one location, matching on the products of their items and
        /// on the client's names.
        /// </summary>
        private async Task<List<VendaCondicionalDTO>> BuscarPorVendaCondicional(long codigoLocal, string pesquisa)
        {
            return await Task.Run(() =>
            {
                var repository = new RepositoryBase<VendaCondicionalDTO>(new MelbeTroContext());
                // {0} location, {1} search pattern, {2} digits or empty string, following the
                // letters rule.
                var campos = new List<object>() { codigoLocal, "%" + pesquisa + "%" };
                if (!string.IsNullOrEmpty(TextoHelper.RetornaLetras(pesquisa))) campos.Add("");
                else campos.Add(!string.IsNullOrEmpty(TextoHelper.RetornaNumeros(pesquisa)) ? TextoHelper.RetornaNumeros(pesquisa) : "");
                // Both subqueries count only what has not been returned. vnc_totalitens counts
                // items whose returned amount is below their quantity. vnc_valortotal sums unit
                // value times the quantity not returned, with 0 when nothing remains. An item of 5
                // at 10 with 2 returned adds 30; an item fully returned adds nothing to either.
                // The seller's name comes from a second, aliased join to Pessoa, and is null when
                // there is no seller.
                var sql = @"SELECT distinct VendaCondicional.vnc_id, VendaCondicional.cli_id, Pessoa.pes_nome as cli_nome, VendaCondicional.ven_id, pessoaVendedor.pes_nome as ven_nome,
                                                        VendaCondicional.vnc_numero, VendaCondicional.vnc_datalancamento, VendaCondicional.vnc_prazoretorno, VendaCondicional.vnc_levarparacliente, VendaCondicional.vnc_entregaagendada,
                                                        VendaCondicional.vnc_enderecoentrega, VendaCondicional.vnc_telefonecliente, VendaCondicional.vnc_situacao,
                                                        (select count(VendaCondicionalItem.vci_id) from VendaCondicionalItem where VendaCondicionalItem.vnc_id = VendaCondicional.vnc_id and VendaCondicionalItem.vci_devolvido < VendaCondicionalItem.vci_quantidade) as vnc_totalitens,
                                                        (select coalesce(sum((VendaCondicionalItem.vci_valorun * (VendaCondicionalItem.vci_quantidade - VendaCondicionalItem.vci_devolvido))),0) from VendaCondicionalItem where VendaCondicionalItem.vnc_id = VendaCondicional.vnc_id) as vnc_valortotal 
                                                    FROM VendaCondicional
                                                    INNER JOIN Cliente on (VendaCondicional.cli_id = Cliente.cli_id)
                                                    INNER JOIN Pessoa on (Cliente.pes_id = Pessoa.pes_id)
 		                                            LEFT JOIN PessoaTelefone on(PessoaTelefone.pes_id = cliente.pes_id and PessoaTelefone.psc_principal = true)
													LEFT JOIN Pessoafisica on(Pessoafisica.pes_id = Pessoa.pes_id)
				                                    LEFT JOIN Pessoajuridica on(Pessoajuridica.pes_id = Pessoa.pes_id)
													LEFT JOIN Vendedor on (VendaCondicional.ven_id = Vendedor.ven_id)
                                                    LEFT JOIN Pessoa as pessoaVendedor on (Vendedor.pes_id = pessoaVendedor.pes_id)
													LEFT JOIN VendaCondicionalItem on (VendaCondicional.vnc_id = VendaCondicionalItem.vnc_id)
													LEFT JOIN Produto on (VendaCondicionalItem.pro_id = Produto.pro_id)
													LEFT JOIN Subgrupo ON(Produto.sgp_id = Subgrupo.sgp_id)
													LEFT JOIN Grupo ON(Produto.gru_id = Grupo.gru_id)
													LEFT JOIN Marca ON (Produto.mar_id = Marca.mar_id)
													WHERE VendaCondicional.loc_id = {0}
													and ( Produto.pro_descricao ilike {1}  
													or Produto.pro_codigoetiqueta ilike {1} 
													or Produto.pro_referencia ilike {1} 
													or Produto.pro_modelo ilike {1}  
                                     				or Subgrupo.sgp_nome ilike {1}  
													or Grupo.gru_nome ilike {1}  
													or Marca.mar_nome ilike {1}  
													or Pessoa.pes_nome ilike {1}  
													or PessoaFisica.pef_apelido ilike {1} 
													or PessoaFisica.pef_nomepai ilike {1}  or PessoaFisica.pef_nomemae ilike {1} 
													or PessoaJuridica.pej_nomefantasia ilike {1}  ";
                if (string.IsNullOrEmpty(TextoHelper.RetornaLetras(pesquisa)) && !string.IsNullOrEmpty(TextoHelper.RetornaNumeros(pesquisa)) && TextoHelper.RetornaNumeros(pesquisa).Length > 0)
                {
                    // Beside the id, product and client codes, the stored client phone is compared
                    // with ilike against {2}. No % signs are added there, so the whole phone must
                    // equal the digit string, ignoring case.
                    sql += @" or VendaCondicional.vnc_id = cast({2} as bigint) or Produto.pro_codigo = cast({2} as bigint) or Cliente.cli_codigo = cast({2} as bigint) 
                        or VendaCondicional.vnc_telefonecliente ilike {2}";
                    // Client documents are tried only for more than six digits.
                    if (!string.IsNullOrEmpty(TextoHelper.RetornaNumeros(pesquisa)) && TextoHelper.RetornaNumeros(pesquisa).Length > 6)
                    {
                        sql += @" or PessoaJuridica.pej_cnpj = {2} or pessoajuridica.pej_inscricaoestadual = {2} or PessoaJuridica.pej_inscricaomunicipal = {2} 
                                                   or PessoaFisica.pef_cpf = {2} or PessoaFisica.pef_rg = {2} ";
                    }
                    // The item EAN is tried from eight digits on.
                    if (!string.IsNullOrEmpty(TextoHelper.RetornaNumeros(pesquisa)) && TextoHelper.RetornaNumeros(pesquisa).Length >= 8)
                    {
                        sql += " or Produto.pro_ean = {2} ";
                    }
                }
                // Closes the OR group and sorts by client name.
                sql += ") order by Pessoa.pes_nome asc";

                return repository.ComandoSql(sql, campos).ToList();
            });

        }

        /// <summary>
        /// Lists payable instalments (cpr_pagarreceber = 0) of one location whose person's names or
        /// contact match. Reversed instalments and reversed accounts are filtered out in WHERE.
        /// Reversed movements are excluded in the join condition, so they never count as paid.
        /// </summary>
        private async Task<List<ParcelaDTO>> BuscarPorContasAPagar(long codigoLocal, string pesquisa)
        {
            return await Task.Run(() =>
            {
                var repository = new RepositoryBase<ParcelaDTO>(new MelbeTroContext());
                // {0} location, {1} search pattern, {2} digits or empty string, following the
                // letters rule.
                var campos = new List<object>() { codigoLocal, "%" + pesquisa + "%" };
                if (!string.IsNullOrEmpty(TextoHelper.RetornaLetras(pesquisa))) campos.Add("");
                else campos.Add(!string.IsNullOrEmpty(TextoHelper.RetornaNumeros(pesquisa)) ? TextoHelper.RetornaNumeros(pesquisa) : "");
                // Valor_Quitado is the instalment's paid total. The inner sum adds movements per
                // group and the window sum adds those per instalment. An instalment of 100 with
                // movements of 30 and 50 gives 80 paid and a Saldo of 20 on both of its rows. With
                // no movement the sum is null and coalesce makes it 0, so Saldo equals prc_valor.
                // The CASE checks a zero Saldo first, so a fully paid overdue instalment reads
                // Quitada. Year-first text dates compare in calendar order against the database's
                // now().
                var sql = @"select distinct parcela.prc_id, ContaGerencial.ctg_id, ContaGerencial.ctg_descricao,ContaGerencial.ctg_descricaoResumida,ccp.ctc_id,
                                                    ccp.ctc_descricao,  Pessoa.pes_id, Pessoa.pes_nome, Parcela.prc_numeroparcela,
                                                	Parcela.prc_valor, coalesce(sum(sum(MovimentoContaCorrente.mcc_valor)) over (partition by parcela.prc_id),0) as Valor_Quitado, 
                                                	(Parcela.prc_valor-coalesce(sum(sum(MovimentoContaCorrente.mcc_valor)) over (partition by parcela.prc_id),0)) as Saldo,
                                                	Parcela.prc_dataprevisao, Parcela.prc_datavencimento, ContaPagarReceber.cpr_numerodocumento, ContaPagarReceber.cpr_numeroparcelas, ContaPagarReceber.cpr_pagarreceber,
                                                	bpar.ban_logo as ban_logo_parcela, bmov.ban_logo as ban_logo_pagamento, MovimentoContaCorrente.mcc_id, MovimentoContaCorrente.mcc_datahora, Parcela.prc_status,
                                                	CASE WHEN ((Parcela.prc_valor-coalesce(sum(sum(MovimentoContaCorrente.mcc_valor)) over (partition by parcela.prc_id),0)) = 0) THEN 'Quitada' 
		                                                WHEN (to_char(Parcela.prc_datavencimento, 'YYYY/MM/DD') < to_char(now(), 'YYYY/MM/DD')) THEN 'Atrasada'
		                                                WHEN (to_char(Parcela.prc_datavencimento, 'YYYY/MM/DD') > to_char(now(), 'YYYY/MM/DD')) THEN 'A Pagar'
		                                                WHEN (to_char(Parcela.prc_datavencimento, 'DD/MM/YYYY') = to_char(now(), 'DD/MM/YYYY')) THEN 'Pagar Hoje'
                                                	END as statusConta
                                                from Parcela
                                                	INNER JOIN ContaPagarReceber on(Parcela.cpr_id = ContaPagarReceber.cpr_id)
                                                	INNER JOIN Pessoa on(Pessoa.pes_id = ContaPagarReceber.pes_id)
                                                    LEFT JOIN Cliente on (ContaPagarReceber.pes_id = Cliente.pes_id)
                                                    LEFT JOIN Fornecedor on (ContaPagarReceber.pes_id = Fornecedor.pes_id)
                                                	LEFT JOIN PessoaFisica on (Pessoa.pes_id = PessoaFisica.pes_id)
                                                	LEFT JOIN PessoaJuridica on (Pessoa.pes_id = PessoaJuridica.pes_id)
                                                	INNER JOIN ContaGerencial on(ContaGerencial.ctg_id = ContaPagarReceber.ctg_id)
                                                	left join MovimentoContaCorrente on (Parcela.prc_id = MovimentoContaCorrente.prc_id and MovimentoContaCorrente.mcc_estornado = false)
                                                	left join ContaCorrente as ccp on(ccp.ctc_id = ContaPagarReceber.ctc_id)
                                                	left join ContaCorrente as ccm on(ccm.ctc_id = MovimentoContaCorrente.ctc_id)
                                                	left join Banco as bpar on (ccp.ban_id = bpar.ban_id)
                                                	left join Banco as bmov on (ccm.ban_id = bmov.ban_id)
                                                where ContaPagarReceber.cpr_pagarreceber = 0 and ContaPagarReceber.loc_id = {0} and Parcela.prc_estornado = false and ContaPagarReceber.cpr_estornado = false
                                                and ( Pessoa.pes_nome ilike {1}  
											    or PessoaFisica.pef_apelido ilike {1} 
											    or PessoaFisica.pef_nomepai ilike {1}  or PessoaFisica.pef_nomemae ilike {1} 
											    or PessoaJuridica.pej_nomefantasia ilike {1}  
											    or PessoaJuridica.pej_pessoacontato ilike {1}  or PessoaJuridica.pej_emailpessoacontato ilike {1}  ";
                // Numeric branch: the account id, client code and supplier code of the account's
                // person, each cast to bigint. This search has no EAN tier.
                if (string.IsNullOrEmpty(TextoHelper.RetornaLetras(pesquisa)) && !string.IsNullOrEmpty(TextoHelper.RetornaNumeros(pesquisa)) && TextoHelper.RetornaNumeros(pesquisa).Length > 0)
                {
                    sql += " or ContaPagarReceber.cpr_id = cast({2} as bigint) or Cliente.cli_codigo = cast({2} as bigint) or Fornecedor.for_codigo = cast({2} as bigint)";
                    // CNPJ, registrations, CPF and RG are tried only for more than six digits,
                    // with exact equality.
                    if (!string.IsNullOrEmpty(TextoHelper.RetornaNumeros(pesquisa)) && TextoHelper.RetornaNumeros(pesquisa).Length > 6)
                    {
                        sql += @" or PessoaJuridica.pej_cnpj = {2} or pessoajuridica.pej_inscricaoestadual = {2} or PessoaJuridica.pej_inscricaomunicipal = {2} 
                                                  or PessoaFisica.pef_cpf = {2} or PessoaFisica.pef_rg = {2} ";
                    }
                }
                // This closes the OR group and groups for the SUM. Because mcc_id and mcc_datahora
                // are grouping keys, an instalment with several movements comes back as one row
                // per movement. The sums above run over all rows of the instalment, so each row
                // carries what the whole instalment has been paid.
                sql += @") group by parcela.prc_id, ContaGerencial.ctg_id, ContaGerencial.ctg_descricao,ContaGerencial.ctg_descricaoResumida,ccp.ctc_id,
						 ccp.ctc_descricao,  Pessoa.pes_id, Pessoa.pes_nome, Parcela.prc_numeroparcela, Parcela.prc_valor, Parcela.prc_dataprevisao, Parcela.prc_datavencimento,
						 ContaPagarReceber.cpr_numerodocumento, ContaPagarReceber.cpr_numeroparcelas,ContaPagarReceber.cpr_pagarreceber, 
						 bpar.ban_logo,bmov.ban_logo,MovimentoContaCorrente.mcc_id, Parcela.prc_status, MovimentoContaCorrente.mcc_datahora";


                // Each row is mapped to ParcelaDTO; an instalment with several movements yields
                // several DTOs sharing the same prc_id.
                return repository.ComandoSql(sql, campos).ToList();
            });
        }

        /// <summary>
        /// Same query as the payable search, but for receivables (cpr_pagarreceber = 1) and with
        /// receivable status labels. A change to one of these two methods usually belongs in the
        /// other too.
        /// </summary>
        private async Task<List<ParcelaDTO>> BuscarPorContasAReceber(long codigoLocal, string pesquisa)
        {
            return await Task.Run(() =>
            {
                var repository = new RepositoryBase<ParcelaDTO>(new MelbeTroContext());
                // {0} location, {1} search pattern, {2} digits or empty string, following the
                // letters rule.
                var campos = new List<object>() { codigoLocal, "%" + pesquisa + "%" };
                if (!string.IsNullOrEmpty(TextoHelper.RetornaLetras(pesquisa))) campos.Add("");
                else campos.Add(!string.IsNullOrEmpty(TextoHelper.RetornaNumeros(pesquisa)) ? TextoHelper.RetornaNumeros(pesquisa) : "");
                // The status order matches the payable search: a zero Saldo reads Recebido before
                // any date check. A negative Saldo, where more was received than the instalment's
                // value, is not zero and falls through to the date tests, so it is labelled by due
                // date.
                var sql = @"select distinct parcela.prc_id, ContaGerencial.ctg_id, ContaGerencial.ctg_descricao,ContaGerencial.ctg_descricaoResumida,ccp.ctc_id,
                                                    ccp.ctc_descricao,  Pessoa.pes_id, Pessoa.pes_nome, Parcela.prc_numeroparcela,
                                                	Parcela.prc_valor, coalesce(sum(sum(MovimentoContaCorrente.mcc_valor)) over (partition by parcela.prc_id),0) as Valor_Quitado, 
                                                	(Parcela.prc_valor-coalesce(sum(sum(MovimentoContaCorrente.mcc_valor)) over (partition by parcela.prc_id),0)) as Saldo,
                                                	Parcela.prc_dataprevisao, Parcela.prc_datavencimento, ContaPagarReceber.cpr_numerodocumento, ContaPagarReceber.cpr_numeroparcelas, ContaPagarReceber.cpr_pagarreceber,
                                                	bpar.ban_logo as ban_logo_parcela, bmov.ban_logo as ban_logo_pagamento, MovimentoContaCorrente.mcc_id, MovimentoContaCorrente.mcc_datahora, Parcela.prc_status,
                                                	CASE WHEN ((Parcela.prc_valor-coalesce(sum(sum(MovimentoContaCorrente.mcc_valor)) over (partition by parcela.prc_id),0)) = 0) THEN 'Recebido' 
		                                                WHEN (to_char(Parcela.prc_datavencimento, 'YYYY/MM/DD') < to_char(now(), 'YYYY/MM/DD')) THEN 'Atrasado'
		                                                WHEN (to_char(Parcela.prc_datavencimento, 'YYYY/MM/DD') > to_char(now(), 'YYYY/MM/DD')) THEN 'A Receber'
		                                                WHEN (to_char(Parcela.prc_datavencimento, 'DD/MM/YYYY') = to_char(now(), 'DD/MM/YYYY')) THEN 'Receber Hoje'
                                                	END as statusConta
                                                from Parcela
                                                	INNER JOIN ContaPagarReceber on(Parcela.cpr_id = ContaPagarReceber.cpr_id)
                                                	INNER JOIN Pessoa on(Pessoa.pes_id = ContaPagarReceber.pes_id)
                                                    LEFT JOIN Cliente on (ContaPagarReceber.pes_id = Cliente.pes_id)
                                                    LEFT JOIN Fornecedor on (ContaPagarReceber.pes_id = Fornecedor .pes_id)
                                                    LEFT JOIN PessoaFisica on (Pessoa.pes_id = PessoaFisica.pes_id)
                                                	LEFT JOIN PessoaJuridica on (Pessoa.pes_id = PessoaJuridica.pes_id)
                                                	INNER JOIN ContaGerencial on(ContaGerencial.ctg_id = ContaPagarReceber.ctg_id)
                                                	left join MovimentoContaCorrente on (Parcela.prc_id = MovimentoContaCorrente.prc_id and MovimentoContaCorrente.mcc_estornado = false)
                                                	left join ContaCorrente as ccp on(ccp.ctc_id = ContaPagarReceber.ctc_id)
                                                	left join ContaCorrente as ccm on(ccm.ctc_id = MovimentoContaCorrente.ctc_id)
                                                	left join Banco as bpar on (ccp.ban_id = bpar.ban_id)
                                                	left join Banco as bmov on (ccm.ban_id = bmov.ban_id)
                                                where ContaPagarReceber.cpr_pagarreceber = 1 and ContaPagarReceber.loc_id = {0} and Parcela.prc_estornado = false and ContaPagarReceber.cpr_estornado = false
                                                and ( Pessoa.pes_nome ilike {1}  
											    or PessoaFisica.pef_apelido ilike {1} 
											    or PessoaFisica.pef_nomepai ilike {1}  or PessoaFisica.pef_nomemae ilike {1} 
											    or PessoaJuridica.pej_nomefantasia ilike {1}  
											    or PessoaJuridica.pej_pessoacontato ilike {1}  or PessoaJuridica.pej_emailpessoacontato ilike {1}  ";
                // Numeric branch with the same columns as the payable search: account id, client
                // code and supplier code.
                if (string.IsNullOrEmpty(TextoHelper.RetornaLetras(pesquisa)) && !string.IsNullOrEmpty(TextoHelper.RetornaNumeros(pesquisa)) && TextoHelper.RetornaNumeros(pesquisa).Length > 0)
                {
                    sql += " or ContaPagarReceber.cpr_id = cast({2} as bigint) or Cliente.cli_codigo = cast({2} as bigint) or Fornecedor.for_codigo = cast({2} as bigint)";
                    // Person documents are tried only for more than six digits.
                    if (!string.IsNullOrEmpty(TextoHelper.RetornaNumeros(pesquisa)) && TextoHelper.RetornaNumeros(pesquisa).Length > 6)
                    {
                        sql += @" or PessoaJuridica.pej_cnpj = {2} or pessoajuridica.pej_inscricaoestadual = {2} or PessoaJuridica.pej_inscricaomunicipal = {2}
                                                or PessoaFisica.pef_cpf = {2} or PessoaFisica.pef_rg = {2} ";
                    }
                }
                // Closes the OR group with the same grouping as the payable search, so the same
                // one-row-per-movement shape applies.
                sql += @") group by parcela.prc_id, ContaGerencial.ctg_id, ContaGerencial.ctg_descricao,ContaGerencial.ctg_descricaoResumida,ccp.ctc_id,
						 ccp.ctc_descricao,  Pessoa.pes_id, Pessoa.pes_nome, Parcela.prc_numeroparcela, Parcela.prc_valor, Parcela.prc_dataprevisao, Parcela.prc_datavencimento,
						 ContaPagarReceber.cpr_numerodocumento, ContaPagarReceber.cpr_numeroparcelas,ContaPagarReceber.cpr_pagarreceber, 
						 bpar.ban_logo,bmov.ban_logo,MovimentoContaCorrente.mcc_id, Parcela.prc_status, MovimentoContaCorrente.mcc_datahora";

                return repository.ComandoSql(sql, campos).ToList();

            });

        }

        /// <summary>
        /// Searches ICMS rules of the company. ufLocal is used as given, without wildcards.
        /// </summary>
        private async Task<List<TributacaoIcmsDTO>> BuscarPorTributacaoICMS(int codigoEmpresa, string pesquisa, string ufLocal)
        {
            return await Task.Run(() =>
            {
                var repository = new RepositoryBase<TributacaoIcmsDTO>(new MelbeTroContext());
                // The placeholder order differs from the other searches: {1} is the state and {2}
                // is the search pattern. The origin-state test sits in the ON clause of a LEFT
                // join. A rule with no origin row for that state therefore stays in the result and
                // can still match on its own description, while CSOSN and CST descriptions are
                // searched only through origin rows of the local state.
                var sql = @"select icm.icm_id, icm.emp_id, icm.icm_descricao, icm.icm_ativo
                                         FROM TributacaoIcms as icm
                                        LEFT JOIN Icmsorigemdestino ON(icm.icm_id = Icmsorigemdestino.icm_id and Icmsorigemdestino.iod_uforigem = {1})
                                        LEFT JOIN Csosn ON(Icmsorigemdestino.cso_id = Csosn.cso_id)
                                        LEFT JOIN Csticms ON(Icmsorigemdestino.cst_id = Csticms.cst_id)
                                         WHERE icm.emp_id = {0} and (icm.icm_descricao ilike {2}
                                         or Csosn.cso_descricao ilike {2}
                                         or Csosn.cso_descricaocomplementar ilike {2}
                                         or Csticms.cst_descricao ilike {2})";
                // A null state becomes an empty string, so the origin join then finds only rows
                // whose origin state is stored as empty.
                var campos = new List<object>() { codigoEmpresa, ufLocal ?? "", "%" + pesquisa + "%" };

                return repository.ComandoSql(sql, campos).ToList();
            });
        }

        /// <summary>
        /// Searches PIS/COFINS rules of the company. Unlike the other searches, the text is split
        /// into words and every word must be found.
        /// </summary>
        private async Task<List<TributacaoPisCofinsDTO>> BuscarPorTributacaoPISCOFINS(int codigoEmpresa, string pesquisa)
        {
            return await Task.Run(() =>
            {
                var repository = new RepositoryBase<TributacaoPisCofinsDTO>(new MelbeTroContext());
                // The outer query selects each rule with the descriptions of its nature and of
                // each CST reference, taken from six aliased joins to cstpiscofins.
                var sql = @" SELECT pis.pis_id, pis.pis_descricao, naturezareceitaefd.nat_id, naturezareceitaefd.nat_descricao,
                                                            pis.cpc_saidacstpis, saidacstpis.cpc_descricao as cpc_descrsaidacstpis, pis.cpc_saidacstcofins,
                                                            saidacstcofins.cpc_descricao as cpc_descrsaidacstcofins, pis.cpc_entradacstpispf, entradacstpispf.cpc_descricao as cpc_descrentradacstpispf,
                                                            pis.cpc_entradacstpispj, entradacstpispj.cpc_descricao as cpc_descrentradacstpispj, pis.cpc_entradacstcofinspf,
                                                            entradacstcofinspf.cpc_descricao as cpc_descrentradacstcofinspf,cpc_entradacstcofinspj, entradacstcofinspj.cpc_descricao as cpc_descrentradacstcofinspj,
                                                            pis.pis_saidaperccofins, pis.pis_saidapercpis, pis.pis_saidapercredbcpis,
                                                            pis.pis_saidapercredbccofins, pis.pis_entradapercpispf, pis.pis_entradapercredbcpispf,
                                                            pis.pis_entradapercpispj, pis.pis_entradapercredbcpispj, pis.pis_entradaperccofinspf,
                                                            pis.pis_entradapercredbccofinspf, pis.pis_entradaperccofinspj, pis.pis_entradapercredbccofinspj, pis.pis_ativo
                                                        FROM tributacaopiscofins pis
                                                        LEFT JOIN naturezareceitaefd ON (pis.nat_id = naturezareceitaefd.nat_id)
                                                        LEFT JOIN cstpiscofins AS saidacstpis ON(pis.cpc_saidacstpis = saidacstpis.cpc_id)
                                                        LEFT JOIN cstpiscofins AS saidacstcofins ON (pis.cpc_saidacstcofins = saidacstcofins.cpc_id)
                                                        LEFT JOIN cstpiscofins AS entradacstpispf ON(pis.cpc_entradacstpispf = entradacstpispf.cpc_id)
                                                        LEFT JOIN cstpiscofins AS entradacstpispj ON(pis.cpc_entradacstpispj = entradacstpispj.cpc_id)
                                                        LEFT JOIN cstpiscofins AS entradacstcofinspf ON(pis.cpc_entradacstcofinspf = entradacstcofinspf.cpc_id)
                                                        LEFT JOIN cstpiscofins AS entradacstcofinspj ON(pis.cpc_entradacstcofinspj = entradacstcofinspj.cpc_id)
                                                        WHERE pis.emp_id = {0}";
                // string.Format writes the company id straight into the text, so {0} is gone
                // before campos is built. Placeholder numbering for the words can then restart at
                // 0. This works only while the base text holds no other braces.
                sql = string.Format(sql, codigoEmpresa);
                // Holds one pattern per word, and the word at index i is referenced as {i} in the
                // condition built for it.
                var campos = new List<object>();
                // Split needs a non-null pesquisa. A search of "pis 50" gives two words, each
                // adding its own condition. A double space gives an empty word whose pattern "%%"
                // matches any text, so it adds no restriction; an empty search likewise lists
                // every rule of the company.
                foreach (string palavra in pesquisa.Split(' '))
                {
                    // Wraps the word in % signs for a substring match; the pattern's index is
                    // Count - 1, which the placeholder below reuses.
                    campos.Add("%" + palavra + "%");

                    // For each word, a correlated subquery rebuilds the same rule by pis_id and
                    // glues its id and several descriptions into one string with concat, which
                    // skips null values. The conditions are joined by AND, so each word must
                    // appear somewhere in that string, though not necessarily in the same field.
                    // Because nothing separates the pieces, a word can also match across the
                    // border of two of them.
                    sql += @" AND (
                                            ((SELECT concat(tributacaopiscofins.pis_id, tributacaopiscofins.pis_descricao, naturezareceitaefd.nat_descricao,
                                                 saidacstpis.cpc_descricao , 
                                                 entradacstpispf.cpc_descricao ,
                                                 entradacstpispj.cpc_descricao , 
                                                 entradacstcofinspf.cpc_descricao , entradacstcofinspj.cpc_descricao )
                                            FROM tributacaopiscofins 
                                            LEFT JOIN naturezareceitaefd ON (tributacaopiscofins.nat_id = naturezareceitaefd.nat_id)
                                            LEFT JOIN cstpiscofins AS saidacstpis ON(tributacaopiscofins.cpc_saidacstpis = saidacstpis.cpc_id)
                                            LEFT JOIN cstpiscofins AS saidacstcofins ON (tributacaopiscofins.cpc_saidacstcofins = saidacstcofins.cpc_id)
                                            LEFT JOIN cstpiscofins AS entradacstpispf ON(tributacaopiscofins.cpc_entradacstpispf = entradacstpispf.cpc_id)
                                            LEFT JOIN cstpiscofins AS entradacstpispj ON(tributacaopiscofins.cpc_entradacstpispj = entradacstpispj.cpc_id)
                                            LEFT JOIN cstpiscofins AS entradacstcofinspf ON(tributacaopiscofins.cpc_entradacstcofinspf = entradacstcofinspf.cpc_id)
                                            LEFT JOIN cstpiscofins AS entradacstcofinspj ON(tributacaopiscofins.cpc_entradacstcofinspj = entradacstcofinspj.cpc_id)
                                     	    WHERE tributacaopiscofins.pis_id = pis.pis_id
                                            ) ilike {" + (campos.Count - 1).ToString() + "} ) )";
                }

                // Runs the assembled text with the word patterns, and the list is built before the
                // task completes.
                return repository.ComandoSql(sql, campos).ToList();
            });
        }

    }
}
