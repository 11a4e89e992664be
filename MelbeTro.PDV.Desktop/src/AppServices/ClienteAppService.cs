/*
 * Serves customer lookups and registration for the point of sale, returning most results as JSON
 * strings for the caller to parse. Local queries go either through the repository fields shared by
 * the partial class or through a repository built per call over a fresh BancoDados. The online
 * paths call the remote API only when Internet.Conectado() and Program.connectionApi are both
 * true, and return null when offline or when the status is not OK. BuscaCliente falls back to
 * PesquisaClienteNEW when the local search finds nothing, and both Incluir overloads hand off to
 * IncluirCliente.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using MelbeTro.Data.Local;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Data.Local.Repositorios;
using MelbeTro.Domain.ValueObjects;
using MelbeTro.Helpers;
using MelbeTro.PDV.Desktop.DTO;
using MelbeTro.PDV.Desktop.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Net;
using System.Web.Script.Serialization;

namespace MelbeTro.PDV.Desktop.AppServices
{
    public partial class ClienteAppService
    {
        /// <summary>
        /// Runs a fixed query with no WHERE clause, so every Cliente row comes back with these
        /// eight columns mapped onto ClientePdvDTO and serialized as one JSON array.
        /// </summary>
        public string ListarClientes(string filtro = null)
        {
            string sql = @"SELECT Cliente.Id, Cliente.pes_nome, Cliente.pes_fisicajuridica, 
                            Cliente.pef_cpf, Cliente.pej_cnpj, Cliente.pej_emailpessoacontato, Cliente.pes_id, Cliente.cli_id 
                        FROM Cliente ";
            var repositorioCliente = new RepositorioBase<ClientePdvDTO>(new BancoDados());
            return JsonConvert.SerializeObject(repositorioCliente.ComandoSql(sql).ToList());
        }

        /// <summary>
        /// Builds the paged query as an inner SELECT that filters, sorts by name and cuts the page.
        /// The statistics query then wraps it. For example, pagina 3 with nroRegistros 10 yields
        /// LIMIT 10 OFFSET ((3 - 1) * 10), which is offset 20, so rows 21 to 30 by name.
        /// </summary>
        public string ConsultarClientes(int pagina = 1, string filtro = null, int nroRegistros = 10)
        {
            string sql = @"SELECT
                                Cliente.Id,
                                Cliente.cli_codigo,
                                Cliente.pes_nome,
                                Cliente.pef_cpf,
                                Cliente.cli_valorlimitecredito,
                                Cliente.pej_cnpj,
                                Cliente.pes_id
                            FROM
                                Cliente";
            // With no filter the WHERE clause is omitted and the page covers all customers. When a
            // filter is given, each added condition is joined with OR, so a row matching any one
            // of them is returned.
            if (!string.IsNullOrEmpty(filtro))
            {
                sql += " WHERE Cliente.pes_nome LIKE '%" + TextoHelper.SafeSqlLiteral(filtro) + "%'";

                // The CNPJ comparison uses the filter reduced by RetornaLetrasNumeros and matches
                // as a prefix, whereas the name matches anywhere in pes_nome.
                string filtroCnpj = TextoHelper.RetornaLetrasNumeros(filtro);
                if (!string.IsNullOrEmpty(filtroCnpj))
                {
                    sql += " OR Cliente.pej_cnpj LIKE '" + filtroCnpj + "%'";
                }

                // A numeric filter adds two conditions: a CPF prefix match and an exact comparison
                // against cli_codigo. The same digits can therefore find a customer by document or
                // by code.
                string filtroCpf = TextoHelper.RetornaNumeros(filtro);
                if (!string.IsNullOrEmpty(filtroCpf))
                {
                    sql += " OR Cliente.pef_cpf LIKE '" + filtroCpf + "%' OR Cliente.cli_codigo = " + filtroCpf;
                }
            }
            // Paging is applied inside the inner query, so the per-customer totals below are
            // computed only for the rows on this page.
            sql += " ORDER BY Cliente.pes_nome ASC LIMIT " + nroRegistros.ToString() + " OFFSET ((" + pagina.ToString() + " - 1) * " + nroRegistros.ToString() + ")";

            // The outer query adds TotalCompras and NumeroCompras from NotaFiscal for each
            // customer on the page. coalesce turns a customer with no invoices into 0 instead of
            // NULL, and the outer ORDER BY restores name order after wrapping.
            sql = @"SELECT
                        c.*,
                        (SELECT coalesce(SUM(NotaFiscal.ntf_valortotal),0) FROM NotaFiscal WHERE NotaFiscal.ClienteId = c.Id) as TotalCompras,
                        (SELECT COUNT(NotaFiscal.Id) FROM NotaFiscal WHERE NotaFiscal.ClienteId = c.Id) as NumeroCompras
                    FROM (" + sql + @") c
                    ORDER BY c.pes_nome ASC";

            var repositorioCliente = new RepositorioBase<ConsultarClientesDTO>(new BancoDados());
            return JsonConvert.SerializeObject(repositorioCliente.ComandoSql(sql).ToList());
        }

        /// <summary>
        /// Filters through a LINQ expression instead of raw SQL. The name-like fields are compared
        /// with the raw filtro, and the document fields with its letters-and-digits form.
        /// </summary>
        public string ListarClientesPaginacao(int pagina, int nroRegistros, string ordem, string filtro = null)
        {
            var _repositorioCliente = new RepositorioBase<Cliente>(new BancoDados());
            IQueryable<Data.Local.Entidades.Cliente> clientes;
            int totalRegistros;
            if (!string.IsNullOrEmpty(filtro))
            {
                string filtroCpfCnpj = TextoHelper.RetornaLetrasNumeros(filtro);
                // Built once and reused below, so the page and the count come from the same
                // condition.
                Expression<Func<Cliente, bool>> condicao = c => c.pes_nome.Contains(filtro)
                  || c.pef_apelido.Contains(filtro)
                  || c.pef_cpf.Contains(filtroCpfCnpj)
                  || c.pej_cnpj.Contains(filtroCpfCnpj)
                  || c.pej_nomefantasia.Contains(filtro)
                  || c.pef_rg.Contains(filtroCpfCnpj)
                  || c.pes_idestrangeiro.Contains(filtro);
                clientes = _repositorioCliente.ConsultarComPaginacao<Cliente>(pagina, nroRegistros, condicao, c => c.pes_nome);
                // The total counts every matching row, not only the page, so the caller can work
                // out how many pages exist.
                totalRegistros = _repositorioCliente.TotalRegistros(condicao);
            }
            else
            {
                // Without a filter the page is taken from all customers, ordered by pes_nome, and
                // the total is the whole table count.
                clientes = _repositorioCliente.ListarTodosComPaginacao(pagina, nroRegistros, c => c.pes_nome);
                totalRegistros = _repositorioCliente.TotalRegistros();
            }
            // The caller receives a RetornoPaginacao with the page in dados and the full match
            // count in total.
            return JsonConvert.SerializeObject(new RetornoPaginacao<Cliente>
            {
                dados = clientes,
                total = totalRegistros
            });
        }
        
        /// <summary>
        /// Works like ListarClientesPaginacao but keeps only rows with pes_fisicajuridica == 1,
        /// both when filtering and when listing. The CNPJ field is not searched here.
        /// </summary>
        public string ListarClientesPessoaFisica(int pagina, int nroRegistros, string ordem, string filtro = null)
        {
            var _repositorioCliente = new RepositorioBase<Cliente>(new BancoDados());
            IQueryable<Data.Local.Entidades.Cliente> clientes;
            int totalRegistros;
            if (!string.IsNullOrEmpty(filtro))
            {
                string filtroCpfRG = TextoHelper.RetornaLetrasNumeros(filtro);
                // The parentheses around the OR chain matter. Because && binds tighter than ||,
                // dropping them would apply the pes_fisicajuridica check to the last alternative
                // only.
                Expression<Func<Cliente, bool>> condicao = c => (c.pes_nome.Contains(filtro)
                  || c.pef_apelido.Contains(filtro)
                  || c.pef_cpf.Contains(filtroCpfRG)
                  || c.pej_nomefantasia.Contains(filtro)
                  || c.pef_rg.Contains(filtroCpfRG)
                  || c.pes_idestrangeiro.Contains(filtro)) && c.pes_fisicajuridica == 1;
                clientes = _repositorioCliente.ConsultarComPaginacao<Cliente>(pagina, nroRegistros, condicao, c => c.pes_nome);
                totalRegistros = _repositorioCliente.TotalRegistros(condicao);
            }
            else
            {
                // The unfiltered branch still passes the type condition to both the page query and
                // the count, so total matches the restricted list.
                clientes = _repositorioCliente.ConsultarComPaginacao<Cliente>(pagina, nroRegistros, c => c.pes_fisicajuridica == 1, c => c.pes_nome);
                totalRegistros = _repositorioCliente.TotalRegistros(c => c.pes_fisicajuridica == 1);
            }
            return JsonConvert.SerializeObject(new RetornoPaginacao<Cliente>
            {
                dados = clientes,
                total = totalRegistros
            });
        }

        /// <summary>
        /// When cli_id is supplied it takes precedence and codigoCliente is ignored. Otherwise the
        /// lookup uses the local primary key.
        /// </summary>
        public string Buscar(int codigoCliente, int? cli_id = null)
        {
            if (cli_id != null)
            {
                return JsonConvert.SerializeObject(_repositorioCliente.Buscar(c => c.cli_id == cli_id));
            }
            else
            {
                return JsonConvert.SerializeObject(_repositorioCliente.BuscarPorId(codigoCliente));
            }
        }

        public string LimiteCreditoDisponivel(long pessoaId)
        {
            var repParametrosEmpresa = new RepositorioBase<ParametrosEmpresa>(new BancoDados());
            // The company parameter row for Program.CodigoEmpresa decides whether credit limits
            // apply at all.
            bool usaLimite = repParametrosEmpresa.Buscar(par => par.emp_id == Program.CodigoEmpresa)
                .par_usalimitecredito;

            // The API is queried only when limits are enabled and the connection checks pass. null
            // therefore covers both "not checked" and "request failed", and the body is otherwise
            // returned unparsed.
            if (usaLimite && Internet.Conectado() && Program.connectionApi)
            {
                Tuple<HttpStatusCode, string> limiteCreditoResult = new Http().Get(Program.ApiMelbeTro + "cliente/LimiteCreditoDisponivel?codigoPessoa=" + pessoaId, true);
                if (limiteCreditoResult.Item1 == HttpStatusCode.OK) return limiteCreditoResult.Item2;
                else return null;
            }
            else
            {
                return null;
            }
        }

        public string VerificarParcelasEmAtraso(long pessoaId)
        {
            var repParametrosEmpresa = new RepositorioBase<ParametrosEmpresa>(new BancoDados());
            var parametrosEmpresa = repParametrosEmpresa.Buscar(par => par.emp_id == Program.CodigoEmpresa);

            // A missing tolerance becomes 0 days. For example, par_diastolparcelavencida = 5 sends
            // nroDiasTolerancia=5 with the person code.
            int diasTolerancia = parametrosEmpresa.par_diastolparcelavencida.HasValue ? parametrosEmpresa.par_diastolparcelavencida.Value : 0;

            // Unlike LimiteCreditoDisponivel, this check does not depend on par_usalimitecredito,
            // only on connectivity.
            if (Internet.Conectado() && Program.connectionApi)
            {
                Tuple<HttpStatusCode, string> limiteCreditoResult = new Http().Get(Program.ApiMelbeTro + "parcela/ListarParcelasPessoaEmAtrazo?codigoPessoa=" + pessoaId + "&nroDiasTolerancia=" + diasTolerancia, true);
                return limiteCreditoResult.Item1 == HttpStatusCode.OK ? limiteCreditoResult.Item2 : null;
            }
            else
            {
                return null;
            }
        }

        public string PesquisaClienteNEW(string cpfCnpj = null, string nome = null)
        {
            // Returns null without any request when both criteria are empty.
            if (!string.IsNullOrEmpty(cpfCnpj) || !string.IsNullOrEmpty(nome))
            {
                if (Internet.Conectado() && Program.connectionApi)
                {
                    // A null argument concatenates as an empty string. For example, cpfCnpj null
                    // and nome "x" produce cpfCnpj=&nome=x.
                    Tuple<HttpStatusCode, string> result = new Http().Get(Program.ApiMelbeTro + "cliente/PesquisaClientePDV?cpfCnpj=" + cpfCnpj + "&nome=" + nome, true);
                    return result.Item1 == HttpStatusCode.OK ? result.Item2 : null;
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Chooses among three queries. Without pessoaId, it matches phones by local ClienteId
        /// only. With pessoaId, phones linked by either ClienteId or pes_id count.
        /// </summary>
        public string BuscaTelefoneCliente(int codigoCliente, int? pessoaId, string numeroTelefone = null)
        {
            if (!pessoaId.HasValue)
            {
                return JsonConvert.SerializeObject(_repositorioClienteTelefone.Consultar<ClienteTelefone>(tel => tel.ClienteId == codigoCliente));
            }
            else if (numeroTelefone == null)
            {
                // Returns all phones of the customer or person as a JSON array.
                return JsonConvert.SerializeObject(_repositorioClienteTelefone.Consultar<ClienteTelefone>(tel => tel.ClienteId == codigoCliente || tel.pes_id == pessoaId));
            }
            else
            {
                // With a number given, it returns the first matching phone as a single JSON
                // object. When none matches the result is the JSON text null.
                return JsonConvert.SerializeObject(_repositorioClienteTelefone
                    .Consultar<ClienteTelefone>(tel => (tel.ClienteId == codigoCliente || tel.pes_id == pessoaId) && tel.psc_numero == numeroTelefone)
                    .DefaultIfEmpty(null)
                    .FirstOrDefault());
            }
        }

        /// <summary>
        /// Searches locally first, returning at most 50 rows, each with one phone and one address.
        /// It queries the API only when nothing is found locally, so local and remote results are
        /// never mixed.
        /// </summary>
        public string BuscaCliente(string cpfCnpj, string nome)
        {
            var repClientePdv = new RepositorioBase<ClientePdvResumidoDTO>(new BancoDados());
            // Each LEFT JOIN uses a correlated subquery to pick a single row per customer. The
            // comparison "= 1" yields 1 or 0, so ordering it descending puts the principal phone
            // or address first, and LIMIT 1 keeps one. LEFT JOIN keeps customers without a phone
            // or address, with those columns null.
            string sql = @"SELECT 
                                c.Id,
                                c.cli_codigo,
                                c.pes_id,
                                c.pes_nome,
                                c.pef_cpf,
                                c.pej_cnpj,
	                            c.pej_inscricaoestadual,
                                c.cli_dataalteracao,
                                c.pes_idestrangeiro,
                                c.cli_id,
                                c.cli_naogerardadosfiscais,
                                ct.psc_numero,
	                            ce.cid_ibge,
                                ce.pee_endereco,
                                ce.pee_numero,
                                ce.pee_bairro,
	                            ce.pee_cep,
                                ce.pee_cidade,
                                ce.pee_uf
                            FROM Cliente c
                            LEFT JOIN ClienteTelefone ct
                                ON ct.Id = (
                                    SELECT Id
                                    FROM ClienteTelefone t
                                    WHERE (t.ClienteId = c.Id OR t.pes_id = c.pes_id)
                                    order by t.psc_principal = 1 desc
                                    LIMIT 1
                                )
                            LEFT JOIN ClienteEndereco ce
                                ON ce.Id = (
                                    SELECT Id
                                    FROM ClienteEndereco e
                                    WHERE (e.ClienteId = c.Id OR e.pes_id = c.pes_id)
                                    order by e.pee_enderecoprincipal = 1 desc
                                    LIMIT 1
                                )";

            if (!string.IsNullOrEmpty(cpfCnpj) || !string.IsNullOrEmpty(nome))
            {
                // WHERE is added only when at least one criterion exists, so an empty search
                // returns the first 50 customers.
                sql += " WHERE";
                if (!string.IsNullOrEmpty(cpfCnpj))
                {
                    string cpfCnpjSeguro = TextoHelper.SafeSqlLiteral(cpfCnpj);
                    // The CPF/CNPJ value matches as a prefix of either document column.
                    sql += " (c.pef_cpf LIKE '" + cpfCnpjSeguro + "%' OR c.pej_cnpj LIKE '" + cpfCnpjSeguro + "%')";
                }
                if (!string.IsNullOrEmpty(nome))
                {
                    // AND, not OR, joins the two criteria, so when both are given a row must match
                    // the document and the name.
                    if (!string.IsNullOrEmpty(cpfCnpj))
                    {
                        sql += " and";
                    }
                    sql += " c.pes_nome like '%" + TextoHelper.SafeSqlLiteral(nome) + "%'";
                }
            }

            sql += " LIMIT 50";

            var clientes = new List<ClientePdvResumidoDTO>();
            clientes = repClientePdv.ComandoSql(sql).ToList();

            if (!clientes.Any())
            {
                // The API response is expected to be a JSON array in the same
                // ClientePdvResumidoDTO shape. A null or empty response leaves the list empty,
                // which serializes as [].
                string resultadoPesquisa = PesquisaClienteNEW(cpfCnpj, nome);
                if (!string.IsNullOrEmpty(resultadoPesquisa))
                {
                    List<ClientePdvResumidoDTO> resultadosIntegracao = JsonConvert.DeserializeObject<List<ClientePdvResumidoDTO>>(resultadoPesquisa);
                    if (resultadosIntegracao != null) clientes.AddRange(resultadosIntegracao);
                }
            }

            return JsonConvert.SerializeObject(clientes);

        }

        /// <summary>
        /// Uses the same single-phone and single-address projection as BuscaCliente, but filters by
        /// exact cli_id. When no row matches, FirstOrDefault yields null, serialized as the JSON
        /// text null.
        /// </summary>
        public string BuscaClienteCliId(int ClienteId)
        {
            var repClientePdv = new RepositorioBase<ClientePdvResumidoDTO>(new BancoDados());
            string sql = @"SELECT 
                                c.Id,
                                c.cli_codigo,
                                c.pes_id,
                                c.pes_nome,
                                c.pef_cpf,
                                c.pej_cnpj,
	                            c.pej_inscricaoestadual,
                                c.cli_dataalteracao,
                                c.pes_idestrangeiro,
                                c.cli_id,
                                c.cli_naogerardadosfiscais,
                                ct.psc_numero,
	                            ce.cid_ibge,
                                ce.pee_endereco,
                                ce.pee_numero,
                                ce.pee_bairro,
	                            ce.pee_cep,
                                ce.pee_cidade,
                                ce.pee_uf
                            FROM Cliente c
                            LEFT JOIN ClienteTelefone ct
                                ON ct.Id = (
                                    SELECT Id
                                    FROM ClienteTelefone t
                                    WHERE (t.ClienteId = c.Id OR t.pes_id = c.pes_id)
                                    order by t.psc_principal = 1 desc
                                    LIMIT 1
                                )
                            LEFT JOIN ClienteEndereco ce
                                ON ce.Id = (
                                    SELECT Id
                                    FROM ClienteEndereco e
                                    WHERE (e.ClienteId = c.Id OR e.pes_id = c.pes_id)
                                    order by e.pee_enderecoprincipal = 1 desc
                                    LIMIT 1
                                )
                    WHERE c.cli_id = " + ClienteId;

            return JsonConvert.SerializeObject(repClientePdv.ComandoSql(sql).ToList().FirstOrDefault());

        }

        public string BuscaClienteId(int codigoCliente)
        {
            // Despite the parameter name, this compares against cli_id, not the local Id.
            // BuscarClientePorId below is the lookup by local Id.
            return JsonConvert.SerializeObject(_repositorioCliente.Buscar(cl => cl.cli_id == codigoCliente));
        }

        public string BuscarClientePorId(long codigoCliente)
        {
            return JsonConvert.SerializeObject(_repositorioCliente.Buscar(cl => cl.Id == codigoCliente));
        }

        /// <summary>
        /// Mirrors BuscaTelefoneCliente without the number filter. With pessoaId, addresses linked
        /// by either ClienteId or pes_id are returned.
        /// </summary>
        public string BuscaEnderecoCliente(int codigoCliente, int? pessoaId)
        {
            if (!pessoaId.HasValue)
            {
                return JsonConvert.SerializeObject(_repositorioClienteEndereco.Consultar<ClienteEndereco>(end => end.ClienteId == codigoCliente));
            }
            else
            {
                return JsonConvert.SerializeObject(_repositorioClienteEndereco.Consultar<ClienteEndereco>(end => end.ClienteId == codigoCliente || end.pes_id == pessoaId));
            }
        }

        public bool ValidarCpfCnpj(string cpfCnpj)
        {
            string cpfCnpjLimpo = TextoHelper.RetornaLetrasNumeros(cpfCnpj);
            // Only an exact length of 11 after cleanup counts as a CPF. Every other length, 14 or
            // not, goes to the CNPJ check, which decides the result.
            if (cpfCnpjLimpo.Length == 11)
            {
                return CPF.ValidarNumero(cpfCnpjLimpo);
            }
            else
            {
                return CNPJ.ValidarNumero(cpfCnpjLimpo);
            }
        }

        public string VerificarCpfExistente(string cpf)
        {
            // Checks the local table first by exact pef_cpf equality and returns the local Cliente
            // when found.
            var cliente = _repositorioCliente.Buscar(r => r.pef_cpf == cpf);
            if (cliente == null)
            {
                // Falls back to the API lookup. An online result is returned only when it carries
                // a pes_id; otherwise the method returns null just as when nothing is found.
                var clienteOnline = BuscarClienteApiSemSalvarNoBancoLocal(cpf);
                if (clienteOnline != null)
                {
                    if (clienteOnline.pes_id != null)
                    {
                        return JsonConvert.SerializeObject(clienteOnline);
                    }
                    else
                    {
                        return null;
                    }
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return JsonConvert.SerializeObject(cliente);
            }
        }

        public string VerificarCnpjExistente(string cnpj)
        {
            // Same flow as VerificarCpfExistente, keyed on exact pej_cnpj equality.
            var cliente = _repositorioCliente.Buscar(r => r.pej_cnpj == cnpj);
            if (cliente == null)
            {
                var clienteOnline = BuscarClienteApiSemSalvarNoBancoLocal(cnpj);
                if (clienteOnline != null)
                {
                    if (clienteOnline.pes_id != null)
                    {
                        return JsonConvert.SerializeObject(clienteOnline);
                    }
                    else
                    {
                        return null;
                    }
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return JsonConvert.SerializeObject(cliente);
            }
        }

        public Cliente Incluir(dynamic dados, bool salvarApenasLocal = false)
        {
            // Because dados is dynamic, the Deserialize<ClientePdvDTO> overload is bound at
            // runtime, so dados must hold a JSON string in the ClientePdvDTO shape.
            ClientePdvDTO cliente = new JavaScriptSerializer().Deserialize<ClientePdvDTO>(dados);
            return IncluirCliente(cliente, salvarApenasLocal);
        }

        /// <summary>
        /// For callers that already hold a ClientePdvDTO, this skips parsing. Both overloads pass
        /// salvarApenasLocal straight through to IncluirCliente.
        /// </summary>
        public Cliente Incluir(ClientePdvDTO dados, bool salvarApenasLocal = false)
        {
            return IncluirCliente(dados, salvarApenasLocal);
        }
    }
}
