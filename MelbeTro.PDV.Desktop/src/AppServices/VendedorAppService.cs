/*
 * Serves salesperson data to the desktop front end as JSON strings. It offers full and active-only
 * lists, a paged name search, lookups by id or by linked user, and a per-salesperson sales summary
 * over a date range. Entity reads share one repository on the local database. The summary builds
 * raw SQL and reads its rows through a repository typed on VendedorVendasDTO. The logged-in
 * lookups read static login state from Program, so they only give a result once that state is
 * filled.
 */
using Newtonsoft.Json;
using MelbeTro.Data.Local;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Data.Local.Repositorios;
using MelbeTro.Helpers;
using MelbeTro.PDV.Desktop.DTO;
using System;
using System.Linq;

namespace MelbeTro.PDV.Desktop.AppServices
{
    public class VendedorAppService
    {
        /// <summary>
        /// Shared by every method except ListarVendasPorVendedor, which opens its own repository.
        /// </summary>
        private RepositorioBase<Vendedor> _repositorioVendedor = new RepositorioBase<Vendedor>(new Data.Local.BancoDados());

        /// <summary>
        /// Lists every salesperson, active or not, unlike the active-only methods below.
        /// </summary>
        public string BuscaVendedor()
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(_repositorioVendedor.ListarTodos());
        }

        public string ListarVendedoresAtivos()
        {
            var vendedores = _repositorioVendedor.Consultar<Vendedor>(v => v.ven_ativo == true, null);
            return Newtonsoft.Json.JsonConvert.SerializeObject(vendedores);
        }

        /// <summary>
        /// Only active salespeople are paged, and a non-empty filter also keeps only names
        /// containing it. pagina, nroRegistros and a ven_nome selector are handed to
        /// ConsultarComPaginacao.
        /// </summary>
        public string ListarVendedores(int pagina, int nroRegistros, string ordem, string filtro = null)
        {
            IQueryable<Vendedor> vendedores;

            if (!string.IsNullOrEmpty(filtro))
            {
                vendedores =
                _repositorioVendedor.ConsultarComPaginacao<Vendedor>(pagina, nroRegistros, v => v.ven_nome.Contains(filtro) && v.ven_ativo == true, v => v.ven_nome);
            }
            else
            {

                vendedores =
                _repositorioVendedor.ConsultarComPaginacao<Vendedor>(pagina, nroRegistros, v => v.ven_ativo == true, v => v.ven_nome);
            }

            // The total counts the active salespeople matching the same filter as the page.
            var totalVendedoresAtivos = string.IsNullOrEmpty(filtro)
                ? _repositorioVendedor.TotalRegistros(v => v.ven_ativo == true)
                : _repositorioVendedor.TotalRegistros(v => v.ven_nome.Contains(filtro) && v.ven_ativo == true);

            // total counts every match, not just the rows on this page. For example, 45 matches
            // with nroRegistros 10 give at most 10 rows in dados and a total of 45.
            return JsonConvert.SerializeObject(new RetornoPaginacao<Vendedor>
            {
                dados = vendedores,
                total = totalVendedoresAtivos
            });
        }

        public string Buscar(long codigoVendedor)
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(_repositorioVendedor.BuscarPorId(codigoVendedor));
        }

        /// <summary>
        /// When ven_id is given, the search is by ven_id and codigoVendedor is ignored. Otherwise
        /// codigoVendedor is used as the primary key.
        /// </summary>
        public string Buscar(int codigoVendedor, int? ven_id)
        {
            if (ven_id != null)
            {
                return Newtonsoft.Json.JsonConvert.SerializeObject(_repositorioVendedor.Buscar(v => v.ven_id == ven_id));
            }
            else
            {
                return Newtonsoft.Json.JsonConvert.SerializeObject(_repositorioVendedor.BuscarPorId(codigoVendedor));
            }
        }

        public string BuscarPorUsuario(int codigoUsuario)
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(_repositorioVendedor.Buscar(v => v.usu_id == codigoUsuario));
        }

        /// <summary>
        /// Returns an empty string, not serialized JSON, when no salesperson is linked to the
        /// logged-in user. Callers must therefore handle "" separately from a JSON null.
        /// </summary>
        public string RetornaVendedorUsuarioLogado()
        {
            if (Program.VendedorUsuario.HasValue)
            {
                return Buscar((int)Program.VendedorUsuario.Value, null);
            }
            else
            {
                return "";
            }

        }

        /// <summary>
        /// Reads Program.DadosLogin.codigo directly, so login data must be set before this is
        /// called.
        /// </summary>
        public string BuscarVendedorVinculadoAoUsuario()
        {
            return JsonConvert.SerializeObject(_repositorioVendedor.Buscar(v => v.usu_id == Program.DadosLogin.codigo));
        }

        public string ListarVendasPorVendedor(string dataInicial = null, string dataFinal = null, long? idVendedor = null)
        {
            // Missing bounds default to today's date, passed through
            // DataHelpers.RetornaDataInvertida. Both bounds are inclusive and are compared as text
            // with date(ntf_dataemissao), so they must be in the same format that date() yields.
            if (string.IsNullOrEmpty(dataInicial))
                dataInicial = DataHelpers.RetornaDataInvertida(DateTime.Now.ToShortDateString());
            if (string.IsNullOrEmpty(dataFinal))
                dataFinal = DataHelpers.RetornaDataInvertida(DateTime.Now.ToShortDateString());

            // Doubles single quotes so the bound text cannot close the SQL literal it is placed
            // in.
            dataInicial = dataInicial?.Replace("'", "''");
            dataFinal = dataFinal?.Replace("'", "''");

            // Only notes with status 1 or 5 and finalidade 1 or 4 from active salespeople count;
            // notes without a salesperson drop out through the WHERE on ven_ativo. Finalidade 1
            // adds and finalidade 4 subtracts. totalAVista sums payments with fpg_tipoavistaaprazo
            // 0 and tipopagamento 1 or 2, and totalAPrazo sums those with fpg_tipoavistaaprazo 1,
            // both only where fpg_quitacaoantecipacao is 0. ticketMedio divides the net total by
            // the count of finalidade 1 notes; NULLIF yields null rather than dividing by zero.
            // Example: sales of 100 and 50 and a finalidade 4 note of 30 give totalVendas 120,
            // quantidadeVendas 2 and ticketMedio 60.
            var sql = $@"SELECT 
                                VendedorPrincipal.ven_nome,
                                VendedorPrincipal.ven_id,
                                coalesce(sum(
                                    case 
                                        when NotaFiscal.ntf_finalidade = 1 then
                                            (SELECT SUM(coalesce(nfp_valor,0))
                                             FROM NotaFiscalFormaPgto
                                             INNER JOIN FormaPagamento 
                                                    ON FormaPagamento.fpg_id = NotaFiscalFormaPgto.fpg_id
                                             WHERE FormaPagamento.fpg_tipoavistaaprazo = 0
                                               AND (FormaPagamento.fpg_tipopagamento = 1 OR FormaPagamento.fpg_tipopagamento = 2)
                                               AND FormaPagamento.fpg_quitacaoantecipacao = 0
                                               AND NotaFiscal.Id = NotaFiscalFormaPgto.NotaFiscalId)
                                        when NotaFiscal.ntf_finalidade = 4 then
                                            -(SELECT SUM(coalesce(nfp_valor,0))
                                             FROM NotaFiscalFormaPgto
                                             INNER JOIN FormaPagamento 
                                                    ON FormaPagamento.fpg_id = NotaFiscalFormaPgto.fpg_id
                                             WHERE FormaPagamento.fpg_tipoavistaaprazo = 0
                                               AND (FormaPagamento.fpg_tipopagamento = 1 OR FormaPagamento.fpg_tipopagamento = 2)
                                               AND FormaPagamento.fpg_quitacaoantecipacao = 0
                                               AND NotaFiscal.Id = NotaFiscalFormaPgto.NotaFiscalId)
                                    end
                                ),0) AS totalAVista,
                                coalesce(sum(
                                    case 
                                        when NotaFiscal.ntf_finalidade = 1 then
                                            (SELECT SUM(coalesce(nfp_valor,0))
                                             FROM NotaFiscalFormaPgto
                                             INNER JOIN FormaPagamento 
                                                    ON FormaPagamento.fpg_id = NotaFiscalFormaPgto.fpg_id
                                             WHERE FormaPagamento.fpg_tipoavistaaprazo = 1
                                               AND FormaPagamento.fpg_quitacaoantecipacao = 0
                                               AND NotaFiscal.Id = NotaFiscalFormaPgto.NotaFiscalId)

                                        when NotaFiscal.ntf_finalidade = 4 then
                                            -(SELECT SUM(coalesce(nfp_valor,0))
                                             FROM NotaFiscalFormaPgto
                                             INNER JOIN FormaPagamento 
                                                    ON FormaPagamento.fpg_id = NotaFiscalFormaPgto.fpg_id
                                             WHERE FormaPagamento.fpg_tipoavistaaprazo = 1
                                               AND FormaPagamento.fpg_quitacaoantecipacao = 0
                                               AND NotaFiscal.Id = NotaFiscalFormaPgto.NotaFiscalId)
                                    end
                                ),0) AS totalAPrazo,
                                SUM(
                                    case 
                                        when NotaFiscal.ntf_finalidade = 1 then NotaFiscal.NTF_VALORTOTAL
                                        when NotaFiscal.ntf_finalidade = 4 then -NotaFiscal.NTF_VALORTOTAL
                                    end
                                ) AS totalVendas,

                                COUNT(case when NotaFiscal.ntf_finalidade = 1 then NotaFiscal.Id end) AS quantidadeVendas,
                                SUM(
                                    case 
                                        when NotaFiscal.ntf_finalidade = 1 then NotaFiscal.NTF_VALORTOTAL
                                        when NotaFiscal.ntf_finalidade = 4 then -NotaFiscal.NTF_VALORTOTAL
                                    end
                                ) 
                                /
                                NULLIF(COUNT(case when NotaFiscal.ntf_finalidade = 1 then NotaFiscal.Id end),0)
                                AS ticketMedio
                            FROM NotaFiscal
                            LEFT JOIN Vendedor AS VendedorPrincipal 
                                   ON (VendedorPrincipal.ven_id = NotaFiscal.ven_id)
                            WHERE 
                                  VendedorPrincipal.ven_ativo = 1
                              AND NotaFiscal.ntf_status IN (1,5)
                              AND NotaFiscal.ntf_finalidade IN (1,4)
                              and date(NotaFiscal.ntf_dataemissao) >= '{dataInicial}'
                              and date(NotaFiscal.ntf_dataemissao) <= '{dataFinal}'
                          ";

            // Appended after the date conditions and before GROUP BY, so it extends the WHERE
            // clause with AND.
            if (idVendedor != null)
            {
                sql += " AND NotaFiscal.ven_id = " + idVendedor;
            }

            // Yields one row per salesperson. A salesperson with no qualifying notes in the range
            // produces no row at all.
            sql += " GROUP BY VendedorPrincipal.ven_nome, VendedorPrincipal.ven_id;";

            var repositorio = new RepositorioBase<DTO.VendedorVendasDTO>(new BancoDados());
            var dados = repositorio.ComandoSql(sql);

            return JsonConvert.SerializeObject(dados);
        }


    }
}
