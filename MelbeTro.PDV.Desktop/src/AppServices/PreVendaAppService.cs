/*
 * Builds SQL text for pre-sale (PreVenda) queries, runs it through RepositorioBase and returns the
 * rows serialized as JSON strings. ListarTodos and Buscar start from a base SELECT and append one
 * condition per supplied filter. UltimaPalavraSqlWhere decides whether an " and " joiner is needed
 * between conditions. ListarItens loads a pre-sale's items and then makes one extra query per
 * gridded item to gather its modality descriptions. EditarStatus and CancelarPrevenda load a
 * PreVenda by id, overwrite pre_status and save it.
 */
using MelbeTro.Data.Local;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Data.Local.Repositorios;
using MelbeTro.PDV.Desktop.DTO;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Script.Serialization;

namespace MelbeTro.PDV.Desktop.AppServices
{
    public class PreVendaAppService
    {
        /// <summary>
        /// Created once per service instance and shared by ListarTodos and Buscar; the other
        /// methods build their own repository and BancoDados on each call.
        /// </summary>
        private RepositorioBase<ListaPreVendaDTO> _repositorio = new RepositorioBase<ListaPreVendaDTO>(new BancoDados());
      
        public string ListarTodos(string filtro, DateTime? dataInicial, bool apenasPendente = false)
        {
            string sql = @"SELECT pv.*, ven.ven_id, ven.ven_nome,
                           (SELECT COUNT(pvi.pro_id) from PreVendaItem pvi WHERE pv.Id == pvi.IdPreVenda) as quantidadeItens, pv.pre_valor 
                           FROM PreVenda pv 
                           LEFT JOIN Vendedor ven on (pv.usu_id == ven.usu_id)";

            // WHERE is appended only when at least one condition will follow, so an unfiltered
            // call yields a plain SELECT with ORDER BY.
            if (!string.IsNullOrEmpty(filtro) || dataInicial.HasValue || apenasPendente)
            {
                sql += " WHERE";
            }
            if (!string.IsNullOrEmpty(filtro))
            {
                // Single quotes are removed so the text stays inside the quoted literals below;
                // "D'Avila" is matched as "DAvila".
                filtro = filtro.Replace("'", "");
                sql += string.Format(@" (pv.numeroPreVenda = '{0}' or pv.cli_nome like '%{0}%' or ven.ven_nome like '%{0}%') ", filtro, filtro, filtro);
            }
            if (dataInicial.HasValue)
            {
                var dataInico = dataInicial.Value;
                // The range always ends at 23:59:59 of the current day, so rows from dataInicial
                // at midnight through today are returned.
                var dataFinal = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 23,59,59);
                var dataInicioConvert = dataInicial.HasValue ? Convert.ToDateTime(dataInico.Date).ToString("yyyy-MM-dd HH:mm:ss") : "";
                var dataFinalConvert = dataInicial.HasValue ? Convert.ToDateTime(dataFinal).ToString("yyyy-MM-dd HH:mm:ss") : "";
                

                if (!string.IsNullOrEmpty(filtro))
                {
                    // The joiner here checks only filtro, because the text filter is the only
                    // condition that can come before the date range.
                    sql += "and ";
                }
                sql += string.Format(" pv.pre_datahora BETWEEN '{0}' and '{1}' ", dataInicioConvert, dataFinalConvert);
            }

            if (apenasPendente)
            {
                // After " WHERE" the last space-separated token is "WHERE", so no joiner is added.
                // The earlier clauses end with a space, so their last token is "" and " and " is
                // added.
                if (!UltimaPalavraSqlWhere(sql))
                {
                    sql += " and ";
                }
                sql += " pv.pre_status = 0 ";
            }

            sql += " ORDER by pv.numeroPreVenda desc";

            var listaPrevenda = new List<ListaPreVendaDTO>();

            listaPrevenda = _repositorio.ComandoSql(sql).ToList();

            return JsonConvert.SerializeObject(listaPrevenda);
        }

        private bool UltimaPalavraSqlWhere(string sql)
        {
            // Splitting on single spaces means trailing text such as "WHERE" counts only when
            // nothing, not even a space, follows it.
            var sqlSplt = sql.Split(' ');
            var ultimaPalavra = sqlSplt[sqlSplt.Length - 1].ToUpper();

            if (ultimaPalavra == "WHERE")
            {
                return true;
            }

            return false;
        }

        public string Buscar(object filtros)
        {
            string sql = @"SELECT pv.*, ven.ven_id, ven.ven_nome,
                           (SELECT COUNT(pvi.pro_id) from PreVendaItem pvi WHERE pv.Id == pvi.IdPreVenda) as quantidadeItens
                           FROM PreVenda pv 
                           JOIN Vendedor ven on (pv.usu_id == ven.usu_id)";

            // The indexers below throw KeyNotFoundException unless all five keys are present,
            // although their values may be null. Deserialize takes a string, so filtros must hold
            // JSON text at run time.
            Dictionary<string, string> f = (new JavaScriptSerializer()).Deserialize<Dictionary<string, string>>((dynamic)filtros);
            if (f["dataInicial"] != null || f["dataFinal"] != null || f["cli_id"] != null || f["ven_id"] != null || f["statusPreVenda"] != null)
            {
                sql += " WHERE";
            }
            if (f["dataInicial"] != null)
            {
                string dataInicial = Convert.ToDateTime(f["dataInicial"]).ToString("yyyy-MM-dd");

                if (!UltimaPalavraSqlWhere(sql))
                {
                    sql += "and ";
                }
                // Comparing the 'yyyy-MM-dd' form of pre_datahora makes both date bounds inclusive
                // of whole days.
                sql += string.Format(" strftime('%Y-%m-%d',pv.pre_datahora) >= '{0}'", dataInicial);
            }
            if (f["dataFinal"] != null)
            {
                string dataFinal = Convert.ToDateTime(f["dataFinal"]).ToString("yyyy-MM-dd");

                if (!UltimaPalavraSqlWhere(sql))
                {
                    sql += "and ";
                }
                sql += string.Format(" strftime('%Y-%m-%d',pv.pre_datahora) <= '{0}'", dataFinal);
            }
            if (f["cli_id"] != null)
            {
                if (!UltimaPalavraSqlWhere(sql))
                {
                    sql += "and ";
                }
                // Convert.ToInt64 forces the id to a number; non-numeric text throws
                // FormatException before any query runs.
                sql += string.Format(" pv.ClienteId = {0}", Convert.ToInt64(f["cli_id"]));
            }
            if (f["ven_id"] != null)
            {
                if (!UltimaPalavraSqlWhere(sql))
                {
                    sql += " and ";
                }
                sql += string.Format(" ven.ven_id = {0}", Convert.ToInt64(f["ven_id"]));
            }
            if (f["statusPreVenda"] != null)
            {
                if (!UltimaPalavraSqlWhere(sql))
                {
                    sql += " and ";
                }
                // The comma list is split, emptied entries dropped and each entry parsed as a
                // number. For example, "0, 2," becomes "0,2" and produces pre_status in (0,2).
                var status = string.Join(",", f["statusPreVenda"].Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(s => Convert.ToInt64(s.Trim())));
                sql += string.Format(" pv.pre_status in ({0})", status);
            }

            sql += " ORDER by pv.numeroPreVenda desc";

            var listaPrevenda = new List<ListaPreVendaDTO>();

            listaPrevenda = _repositorio.ComandoSql(sql).ToList();
            
            return JsonConvert.SerializeObject(listaPrevenda);
        }

        public string ListarItens(int idPreVenda)
        {
            string sql = @" SELECT pvi.*, pro.pro_ean, prg.prg_ean 
                            FROM PreVendaItem pvi
                            LEFT JOIN Produto pro ON (pvi.pro_id = pro.pro_id)
                            LEFT JOIN ProdutoGrade prg ON (pvi.prg_id = prg.prg_id)
                            WHERE pvi.IdPreVenda = " + idPreVenda.ToString();

            var repositorioPreVendaItem = new RepositorioBase<ListaPreVendaItemDTO>(new BancoDados());
            var listaItensPrevenda = new List<ListaPreVendaItemDTO>();

            listaItensPrevenda = repositorioPreVendaItem.ComandoSql(sql).ToList();
            var repositorioModalidadeGrade = new RepositorioBase<ModalidadeGrade>(new BancoDados());

            // Only items with a prg_id get a modality lookup; the rest keep whatever modalidade
            // the item query filled in.
            foreach (var item in listaItensPrevenda)
            {
                if(item.prg_id != null)
                {
                    string sqlModalidade = @"SELECT ModalidadeGrade.mgp_descricao
                                             FROM ModalidadeGrade
                                             LEFT JOIN ProdutoModalidadeGrade ON (ModalidadeGrade.mgp_id = ProdutoModalidadeGrade.mgp_id)
                                             WHERE ProdutoModalidadeGrade.prg_id = " + item.prg_id.ToString();

                    var listaModalidade = repositorioModalidadeGrade.ComandoSql(sqlModalidade).ToList();
                    foreach(var modalidade in listaModalidade)
                    {
                        // Descriptions are joined in query order with " | ". For example, rows "P"
                        // then "Azul" give "P | Azul".
                        if (string.IsNullOrEmpty(item.modalidade))
                        {
                            item.modalidade = modalidade.mgp_descricao;
                        }
                        else
                        {
                            item.modalidade += " | " + modalidade.mgp_descricao;
                        }
                    }

                }
            }            

            return JsonConvert.SerializeObject(listaItensPrevenda);
        }

        /// <summary>
        /// Sets pre_status to 1 and records notaFiscalId, which may be null. An id with no matching
        /// record is silently ignored.
        /// </summary>
        public void EditarStatus(long idPreVenda, int? notaFiscalId)
        {
            var repositorioPreVenda = new RepositorioBase<PreVenda>(new BancoDados());
            var preVenda = repositorioPreVenda.BuscarPorId(idPreVenda);

            if(preVenda != null)
            {
                preVenda.pre_status = 1;
                preVenda.notaFiscalId = notaFiscalId;
                repositorioPreVenda.Editar(preVenda);
            }
           
        }

        /// <summary>
        /// Sets pre_status to 2. ListarTodos treats 0 as the pending status. The method returns
        /// true whenever Editar returns without throwing.
        /// </summary>
        public bool CancelarPrevenda(long idPrevenda)
        {
            var repositorioPrevenda = new RepositorioBase<PreVenda>(new BancoDados());
            var prevenda = repositorioPrevenda.BuscarPorId(idPrevenda);
            prevenda.pre_status = 2;
            repositorioPrevenda.Editar(prevenda);
            return true;
        } 
    }
}
