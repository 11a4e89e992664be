/*
 * Builds and runs a report query from a stored report definition. RetornaDadosRelatorio loads the
 * definition, may swap a distribution-centre location for its sibling, and may add extra data
 * sources. It then has MontaSelectFromDinamico build the column list and base entity from each
 * data source's attribute JSON, and MontaJoinDinamico build joins from the relationship JSON. The
 * parameter and filter steps follow, and last each subquery placeholder is filled with the outer
 * query's joins and where clause. The entidadesInstrucaoSQL field links the two ends of this
 * chain: each subquery's placeholder number is its index in that list.
 */
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Script.Serialization;
using System.Dynamic;
using System.Data.SqlClient;
using MelbeTro.Helpers;
using System.Web;
using MelbeTro.Data.Context;

namespace MelbeTro.Application
{
    public partial class RelatorioAppService : IRelatorioAppService
    {
        #region Buscar

        public Relatorio BuscarPorId(Guid idRelatorio)
        {
            return new MongoDbRepository<Relatorio>().RetornarPorId(idRelatorio);
        }

        public List<Dictionary<string, object>> RetornaDadosRelatorio(Guid idRelatorio, int? codigoEmpresa, long? codigoLocal, int? codigoEnumCampoPersonalizado, dynamic filtros, string listaDataSourceAdd = null, string filtrosCampoAdicional = null)
        {

            #region Buscar Local fov

            var relatorio = new MongoDbRepository<Relatorio>().RetornarPorId(idRelatorio);


            // Substitution happens only when the flag is explicitly false; a null or true flag
            // keeps codigoLocal as given.
            if (relatorio.RelatorioCentroDistribuicao != null)
                if (relatorio.RelatorioCentroDistribuicao.Value == false) //Relatorios que nao foram marcados para imprimir o CD
                {
                    var localRepository = new RepositoryBase<Local>(new MelbeTroContext());
                    // Only a location marked as a distribution centre is swapped; any other
                    // location, or no location at all, is left unchanged.
                    if (codigoLocal.HasValue && localRepository.BuscarPorId(codigoLocal.Value).loc_centrodistribuicao == true) //So busca o local caso o local selecionado seja um CD
                    {
                        var CNPJLocal = localRepository.BuscarPorId(codigoLocal.Value).loc_cnpj.Numero;
                        // The replacement is the first location of the same company that shares
                        // the CNPJ number and is not a distribution centre.
                        var local = localRepository.Buscar(c => c.emp_id == codigoEmpresa && c.loc_cnpj.Numero.Equals(CNPJLocal) && c.loc_centrodistribuicao != true);
                        codigoLocal = local.loc_id;
                    }
                }

            #endregion

            if (listaDataSourceAdd != null)
            {
                var mongoDataSourceRel = new MongoDbRepository<DataSourceRelatorios>();
                JavaScriptSerializer serializer = new JavaScriptSerializer();

                // listaDataSourceAdd is JSON text for a list of objects carrying an id string;
                // each id must be valid Guid text or the Guid constructor throws.
                var listaDataSourceAddSeriallizada = serializer.Deserialize<List<DatasourceAdicional>>(listaDataSourceAdd);
                foreach (var item in listaDataSourceAddSeriallizada)
                {
                    var id = new Guid(item.id);
                    var dataSourceAdd = mongoDataSourceRel.RetornarPorId(id);
                    // Ids with no stored data source are skipped silently.
                    if(dataSourceAdd != null)
                    {
                        // Each extra source goes just before the current last one, so the last
                        // source keeps its place: [A, B] plus X gives [A, X, B], then plus Y gives
                        // [A, X, Y, B].
                        relatorio.DataSources.Insert(relatorio.DataSources.Count() - 1, dataSourceAdd);
                    }
                }
            }

            // Reset on every call because MontaSelectFromDinamico appends one entry per subquery
            // attribute and numbers its placeholders from this list's count, so numbering must
            // start at 0.
            entidadesInstrucaoSQL = new List<Dictionary<string, string>>();
            // The result is an ExpandoObject: select holds the columns followed by the from
            // clause, from holds just the base entity name.
            dynamic sqlAntesFiltros = MontaSelectFromDinamico(relatorio);
            string sqlSelect = sqlAntesFiltros.select;
            string sqlFrom = sqlAntesFiltros.from;
            string sqlJoin = string.Empty;


            // "sql" is the select with the joins appended; "join" is the join text alone, which
            // later becomes the body copied into each subquery.
            var sqlMontadoJoin = MontaJoinDinamico(relatorio, sqlSelect, sqlFrom);
            sqlSelect = sqlMontadoJoin["sql"];
            sqlJoin = sqlMontadoJoin["join"];

            // Parameters are applied before filters, and both steps return the whole SQL text; the
            // lines after them need that text to contain "where".
            sqlSelect = MontaParametrosDinamico(relatorio, sqlSelect, codigoEmpresa, codigoLocal);

            sqlSelect = MontaFiltrosDinamico(sqlSelect, filtros, filtrosCampoAdicional, codigoEnumCampoPersonalizado);
            var filtroSql = sqlSelect.Substring(sqlSelect.Length - sqlSelect.IndexOf("where"), sqlSelect.IndexOf("where"));
            // Everything from the first "where" in the assembled SQL to the end is added to the
            // joins, so each subquery placeholder receives the outer query's joins and filters.
            sqlJoin += sqlSelect.Substring(sqlSelect.IndexOf("where"), sqlSelect.Length - sqlSelect.IndexOf("where"));
            for (int i = 0; i < entidadesInstrucaoSQL.Count; i++)
            {
                // A non-empty value means the subquery renamed its entity, so the copied joins and
                // filters must refer to that alias.
                if (!string.IsNullOrEmpty(entidadesInstrucaoSQL[i].Values.First()))
                {
                    var sqlJoinAjustadoAlias = sqlJoin;
                    sqlJoinAjustadoAlias = sqlJoinAjustadoAlias.Replace("from " + entidadesInstrucaoSQL[i].Keys.First(), "from " + entidadesInstrucaoSQL[i].Keys.First() + " as " + entidadesInstrucaoSQL[i].Values.First());
                    sqlJoinAjustadoAlias = sqlJoinAjustadoAlias.Replace("join " + entidadesInstrucaoSQL[i].Keys.First(), "join " + entidadesInstrucaoSQL[i].Keys.First() + " as " + entidadesInstrucaoSQL[i].Values.First());
                    // With key Venda and alias v, "join Venda on (Venda.id = ...)" becomes "join
                    // Venda as v on (v.id = ...)"; the last Replace also rewrites every "Venda."
                    // reference in the where text.
                    sqlJoinAjustadoAlias = sqlJoinAjustadoAlias.Replace(entidadesInstrucaoSQL[i].Keys.First() + ".", entidadesInstrucaoSQL[i].Values.First() + ".");

                    sqlSelect = sqlSelect.Replace("#CompletarJoinWhere_" + i.ToString(), sqlJoinAjustadoAlias);

                }
                else
                {
                    // Without an alias the joins and filters are copied as they are.
                    sqlSelect = sqlSelect.Replace("#CompletarJoinWhere_" + i.ToString(), sqlJoin);
                }
            }

            return new RepositoryBase<dynamic>(new MelbeTroContext()).QueryDinamica(sqlSelect);
        }
        #endregion

        #region PrivateMethods

        // Monta o select basico com os atributos dos DataSources do relatorio
        private dynamic MontaSelectFromDinamico(Relatorio relatorio)
        {
            // The from entity is decided once, on the first data source. If any data source has
            // the relationship text "[]" (no relationships), the first such source's entity is
            // used instead.
            var sqlSelect = "select ";
            var sqlFrom = "";
            foreach (var ds in relatorio.DataSources)
            {
                if (string.IsNullOrEmpty(sqlFrom))
                {
                    sqlFrom = ds.Entidade;

                    DataSourceRelatorios dsFrom = relatorio.DataSources.Find(e => e.Relacionamento == "[]");
                    if (dsFrom != null)
                    {
                        sqlFrom = dsFrom.Entidade;
                    }
                }

                // Atributos holds a bare JSON array, so it is wrapped in an object to match
                // AtributosDataSource.
                var atributos = "{\"atributos\": " + ds.Atributos + "}";
                JavaScriptSerializer serializerAtributos = new JavaScriptSerializer();

                foreach (var atributo in serializerAtributos.Deserialize<AtributosDataSource>(atributos).atributos)
                {
                    // An attribute may name its own entity; otherwise its data source's entity
                    // qualifies the column.
                    var entidade = string.IsNullOrEmpty(atributo.entidadeAtributo) ? ds.Entidade : atributo.entidadeAtributo;

                    // Attributes are deduplicated by display name: if the quoted name is already
                    // in the select, later attributes with that name are dropped, so the first one
                    // wins.
                    if (sqlSelect.IndexOf("\"" + atributo.nomeExibir + "\"") == -1)
                    {
                        if (!string.IsNullOrEmpty(atributo.enumeravel))
                        {
                            #region Atributo enum
                            string sqlEnum;
                            EnumAppService enumAppService = new EnumAppService();
                            // Enumerable attributes become a CASE on the column that maps each
                            // enum key to its text.
                            sqlEnum = "\n case " + entidade + "." + atributo.nome + " \n";
                            if (enumAppService.RetornaTipoEnum(atributo.enumeravel) == "int")
                            {
                                foreach (dynamic item in enumAppService.ListaEnum(atributo.enumeravel))
                                {
                                    // Both branches quote the key, so key 1 with text "Open" adds
                                    // " when '1' then 'Open' ".
                                    sqlEnum += " when '" + item.Key + "' then '" + item.Value + "' \n";
                                }
                            }
                            else
                            {
                                foreach (dynamic item in enumAppService.ListaEnum(atributo.enumeravel))
                                {
                                    sqlEnum += " when '" + item.Key + "' then '" + item.Value + "' \n";
                                }
                            }

                            sqlEnum += " end as \"" + atributo.nomeExibir + "\", ";
                            sqlSelect += sqlEnum;
                            #endregion
                        }
                        else if (!string.IsNullOrEmpty(atributo.comandoSql))
                        {
                            // Type 0 is a correlated subquery over the same base entity; its joins
                            // and filters arrive later through the numbered placeholder.
                            if (atributo.instrucaoSql.Value == 0)
                            {

                                var instrucaoDic = new Dictionary<string, string>();
                                instrucaoDic.Add(atributo.entidadeAtributo, atributo.entidadeRenomeadaAtributo);
                                // The pair is the attribute's entity and its alias;
                                // RetornaDadosRelatorio uses the alias, when one is given, to
                                // rename references in the copied joins.
                                entidadesInstrucaoSQL.Add(instrucaoDic);

                                if (string.IsNullOrEmpty(atributo.whereSql))
                                {
                                    // The placeholder number is the index of the entry just added:
                                    // the first one gives "( select count(*) from
                                    // Venda#CompletarJoinWhere_0 ) as "Total"".
                                    sqlSelect += " ( select " + atributo.comandoSql + " from " + sqlFrom + "#CompletarJoinWhere_" + (entidadesInstrucaoSQL.Count() - 1) + " ) as \"" + atributo.nomeExibir + "\", ";
                                }
                                else
                                {
                                    // Here whereSql comes after the placeholder, so its conditions
                                    // follow the copied outer where clause.
                                    sqlSelect += " ( select " + atributo.comandoSql + " from " + sqlFrom + " #CompletarJoinWhere_" + (entidadesInstrucaoSQL.Count() - 1) + " " + atributo.whereSql + " ) as \"" + atributo.nomeExibir + "\", ";
                                }

                            }
                            else
                            {
                                #region dependencias
                                // Recorded even though this subquery has no placeholder, so it
                                // still takes an index; its replacement in RetornaDadosRelatorio
                                // finds nothing to change.
                                var instrucaoDic = new Dictionary<string, string>();
                                instrucaoDic.Add(atributo.entidadeAtributo, atributo.entidadeRenomeadaAtributo);
                                entidadesInstrucaoSQL.Add(instrucaoDic);

                                if (!string.IsNullOrEmpty(atributo.whereSql))
                                {

                                    // Puts each " and" on its own line; once replaced, the text
                                    // holds "\nand" rather than " and", so the loop ends after one
                                    // pass.
                                    for (; atributo.whereSql.IndexOf(" and") != -1;)
                                    {
                                        atributo.whereSql = atributo.whereSql.Replace(" and", " \nand ");
                                    }

                                    // whereSql is appended directly after "(1=1)", so it is
                                    // expected to start with a connective such as " and".
                                    sqlSelect += " ( " + atributo.comandoSql + " Where (1=1)" + atributo.whereSql + ") as \"" + atributo.nomeExibir + "\", ";
                                }
                                else
                                {
                                    sqlSelect += " ( " + atributo.comandoSql + " ) as \"" + atributo.nomeExibir + "\", ";
                                }
                                #endregion
                            }
                        }
                        else
                        {
                            sqlSelect += entidade + "." + atributo.nome + " as \"" + atributo.nomeExibir + "\", ";
                        }
                    }
                }
            }

            // Removes the ", " that follows the last column.
            sqlSelect = sqlSelect.Substring(0, sqlSelect.Length - 2); // remove a última vírgula
            sqlSelect += "\n from " + sqlFrom;
            dynamic retorno = new ExpandoObject();
            retorno.select = sqlSelect;
            retorno.from = sqlFrom;
            return retorno;
        }

        // Monta a instrução join da consulta
        private Dictionary<string, string> MontaJoinDinamico(Relatorio relatorio, string sql, string sqlFrom)
        {
            // listaJoin holds the join clauses in build order; listaEntidades collects entity
            // names that may later need a placeholder join.
            List<string> listaJoin = new List<string>();
            List<string> listaEntidades = new List<string>();

            foreach (var ds in relatorio.DataSources)
            {
                // Relacionamento is a bare JSON array, wrapped here so it deserializes as
                // RelacionamentosDataSource.
                var relacionamentos = "{\"relacionamentos\": " + ds.Relacionamento + "}";
                JavaScriptSerializer serializer = new JavaScriptSerializer();
                var resulRel = serializer.Deserialize<RelacionamentosDataSource>(relacionamentos);
                // Reset per data source, so the principal-only condition is added to at most one
                // relationship of each source.
                bool registroPrincipal = false;

                foreach (var item in resulRel.relacionamentos)
                {
                    var condicaoRegistroPrincipal = "";
                    var atributosOpcionais = new JavaScriptSerializer().Deserialize<List<AtributoPrincipal>>(ds.AtributoPrincipal);
                    // AtributoPrincipal must hold at least one element; only the first is read,
                    // and it adds " and <attribute> = true " to the first relationship's join.
                    if (atributosOpcionais[0].listarApenasPrincipal && !registroPrincipal)
                    {
                        condicaoRegistroPrincipal = " and " + atributosOpcionais[0].nomeAtributo + " = true ";
                        registroPrincipal = true;
                    }

                    var entidadeExisteJoinJaAdicionado = false;
                    var posicaoEntidadeJoinNoSqlBase = sql.IndexOf("from " + item.entidadeJoin);
                    // The entity's position is looked up only when the join entity is not already
                    // in a from clause; otherwise it is forced to -1.
                    var posicaoEntidadeNoSqlBase = sql.IndexOf("from " + item.entidadeJoin) != -1 ? -1 : sql.IndexOf("from " + item.entidade);
                    var posicaoEntidadeJoinJaAdicionada = 0;
                    var nomeEntidadeExisteNoJoin = string.Empty;

                    if (posicaoEntidadeJoinNoSqlBase < 0)
                    {
                        // The search includes the alias text when one is given, so an entity
                        // joined under another alias does not count as already joined.
                        var entidadeJaAdicionadaJoin = listaJoin.Find(j => j.Contains("join " + (string.IsNullOrEmpty(item.entidadeJoinRenomeada) ? item.entidadeJoin + " " : item.entidadeJoin + " as " + item.entidadeJoinRenomeada)));
                        if (entidadeJaAdicionadaJoin != null)
                        {
                            nomeEntidadeExisteNoJoin = string.IsNullOrEmpty(item.entidadeJoinRenomeada) ? item.entidadeJoin : item.entidadeJoinRenomeada;
                        }
                        // Stays -1 when no join was found; it keeps its initial 0 when the join
                        // entity was found in the base SQL.
                        posicaoEntidadeJoinJaAdicionada = listaJoin.IndexOf(entidadeJaAdicionadaJoin);
                    }

                    var posicaoEntidadeJaAdicionada = 0;
                    if (posicaoEntidadeNoSqlBase < 0)
                    {
                        var entidadeJaAdicionadaJoin = listaJoin.Find(j => j.Contains("join " + (string.IsNullOrEmpty(item.entidadeRenomeada) ? item.entidade + " " : item.entidade + " as " + item.entidadeRenomeada)));
                        // Flags the case where the entity's existing join already mentions the
                        // join entity, meaning this relationship is already covered.
                        if (entidadeJaAdicionadaJoin != null && !string.IsNullOrEmpty(nomeEntidadeExisteNoJoin) && entidadeJaAdicionadaJoin.IndexOf(nomeEntidadeExisteNoJoin) > -1)
                        {
                            entidadeExisteJoinJaAdicionado = true;
                        }

                        posicaoEntidadeJaAdicionada = listaJoin.IndexOf(entidadeJaAdicionadaJoin);
                    }

                    // A entidade de join nao existe no sql base e ainda nao foi adicionada como join
                    if (posicaoEntidadeJoinNoSqlBase < 0 && posicaoEntidadeJoinJaAdicionada < 0)
                    {
                        // Neither in the base SQL nor joined yet: the join entity gets a new join
                        // against the entity.
                        MontaEstruturaNovoJoinDinamico(item, listaJoin, listaEntidades, posicaoEntidadeJoinJaAdicionada, posicaoEntidadeJaAdicionada, condicaoRegistroPrincipal, item.entidadeJoin, item.entidade, false);
                    }
                    else if (posicaoEntidadeNoSqlBase < 0 && posicaoEntidadeJaAdicionada < 0)
                    {
                        // Otherwise, if the entity itself is missing, it gets a new join against
                        // the join entity with the alias roles swapped.
                        MontaEstruturaNovoJoinDinamico(item, listaJoin, listaEntidades, posicaoEntidadeJoinJaAdicionada, posicaoEntidadeJaAdicionada, condicaoRegistroPrincipal, item.entidade, item.entidadeJoin, true);
                    }
                    else if (posicaoEntidadeJoinJaAdicionada > 0 && posicaoEntidadeJaAdicionada == 0)
                    {
                        // Both are present: a condition is added to the join entity's existing
                        // join when it sits after position 0 and the entity's position is 0.
                        MontaEstruturaJoinExistenteDinamico(item, listaJoin, item.entidadeJoin, item.entidade);
                    }
                    else
                    {
                        if (entidadeExisteJoinJaAdicionado == false)
                        {
                            // Otherwise the condition goes onto the entity's existing join, unless
                            // both entities already share one join.
                            MontaEstruturaJoinExistenteDinamico(item, listaJoin, item.entidade, item.entidadeJoin);
                        }
                    }
                }
            }

            foreach (var entidade in listaEntidades)
            {
                // Entities that were recorded but never joined, and are not the from entity, get
                // an "on (1=1)" join at the front so references to them still resolve.
                if (listaJoin.Find(j => j.Contains("join " + entidade + " ")) == null && sqlFrom != entidade)
                {
                    listaJoin.Insert(0, ("\n inner join " + entidade + " on (1=1)"));
                }
            }

            List<string> listaJoinReordenada = new List<string>();
            foreach (var join in listaJoin)
            {
                // Each join is passed in turn; ones already placed by an earlier call are not
                // added twice.
                ReordenaListaJoin(sqlFrom, join, listaJoin, listaJoinReordenada, listaJoinReordenada.Count);
            }

            var sqlJoin = string.Empty;
            foreach (var item in listaJoinReordenada)
            {
                sqlJoin += item;
            }

            sql += sqlJoin;


            var retorno = new Dictionary<string, string>();
            retorno.Add("sql", sql);
            retorno.Add("join", sqlJoin);
            return retorno;
        }

        /// <summary>
        /// Places join in listaJoinReordenada after any join its conditions depend on, and recurses
        /// into those dependencies. Example, from A with [join C on (C.b_id = B.id), join B on
        /// (B.a_id = A.id)]: C is added, its condition points to B, and B is inserted before it,
        /// giving [B, C].
        /// </summary>
        public void ReordenaListaJoin(string sqlFrom, string join, List<string> listaJoin, List<string> listaJoinReordenada, int posicaoAdicionar)
        {
            if (!string.IsNullOrEmpty(join))
            {
                var entidadeJoinValidar = join.Substring(join.IndexOf("join"), join.IndexOf("on (") - join.IndexOf("join")).Replace("join", "");
                // The name used for matching is the alias when the join has " as ", else the
                // entity name.
                var nomeEntidadeJoin = entidadeJoinValidar.IndexOf(" as ") == -1 ? entidadeJoinValidar.Trim() : entidadeJoinValidar.Substring(entidadeJoinValidar.IndexOf(" as ") + 4).Trim();

                // A join whose name already appears in the reordered list is not added again, and
                // posicaoAdicionar keeps the value passed in.
                if (listaJoinReordenada.Find(j => j.Substring(j.IndexOf("join"), j.IndexOf("on (") - j.IndexOf("join")).Contains(nomeEntidadeJoin + " ")) == null)
                {
                    listaJoinReordenada.Add(join);
                    posicaoAdicionar = listaJoinReordenada.Count - 1;
                }
                var condicoesJoin = join.Substring(join.IndexOf('('), join.LastIndexOf(')') - join.IndexOf('(')).Replace("(", "").Replace(")", "");
                for (; condicoesJoin.IndexOf("and") != -1;)
                {
                    // Every "and" is turned into a separator, so the conditions can be split one
                    // by one.
                    condicoesJoin = condicoesJoin.Replace("and", "#");
                }

                var condicoes = condicoesJoin.Split('#');

                foreach (var condicao in condicoes)
                {
                    // A condition with no "=" or no dot throws; the empty catch skips it and moves
                    // on to the next one.
                    try
                    {
                        var condicaoArray = condicao.Split('=');

                        // A side of exactly "1" (from "on (1=1)") yields no entity; other sides
                        // take the text before the first dot.
                        var entidadeCondicao1 = condicaoArray[0] != "1" ? condicaoArray[0].Substring(0, condicaoArray[0].IndexOf('.')).Trim() : null;
                        var entidadeCondicao2 = condicaoArray[1] != "1" ? condicaoArray[1].Substring(0, condicaoArray[1].IndexOf('.')).Trim() : null;

                        // The left entity is taken when the joined name sorts after it, otherwise
                        // the right one; equal names, as in "C.b_id = B.id" inside join C, pick
                        // the right side. String.CompareTo(null) returns 1, so a "1" left side
                        // gives null and the condition is skipped.
                        var nomeEntidade = nomeEntidadeJoin.CompareTo(entidadeCondicao1) == 1 ? entidadeCondicao1 : entidadeCondicao2;

                        if (!string.IsNullOrEmpty(nomeEntidade))
                        {
                            var joinEntidadesJaAdd = listaJoin.Find(j => j.Substring(j.IndexOf("join"), j.IndexOf("on (") - j.IndexOf("join")).Contains(nomeEntidade + " "));
                            if (joinEntidadesJaAdd == null)
                            {
                                if (sqlFrom == nomeEntidade)
                                {
                                    // When the chosen side is the from entity, which has no join,
                                    // the other side is tried instead.
                                    nomeEntidade = nomeEntidadeJoin.CompareTo(entidadeCondicao1) == 1 ? entidadeCondicao2 : entidadeCondicao1;
                                    joinEntidadesJaAdd = listaJoin.Find(j => j.Substring(j.IndexOf("join"), j.IndexOf("on (") - j.IndexOf("join")).Contains(nomeEntidade + " "));
                                }
                            }
                            if (joinEntidadesJaAdd != null && sqlFrom != nomeEntidade && listaJoinReordenada.Find(j => j.Substring(j.IndexOf("join"), j.IndexOf("on (") - j.IndexOf("join")).Contains(nomeEntidade + " ")) == null)
                            {
                                // The dependency goes in at posicaoAdicionar, ahead of the join
                                // that needs it, and its own dependencies are then placed in the
                                // same way.
                                listaJoinReordenada.Insert(posicaoAdicionar, joinEntidadesJaAdd);
                                ReordenaListaJoin(sqlFrom, joinEntidadesJaAdd, listaJoin, listaJoinReordenada, listaJoinReordenada.Count > 2 ? listaJoinReordenada.Count - 2 : listaJoinReordenada.Count - 1);
                            }
                        }
                    }
                    catch
                    {

                    }
                }
            }
        }

        /// <summary>
        /// Builds one join clause from a relationship and places it in listaJoin. When
        /// inverterEntidadeRenomeada is true, the alias roles are swapped because the
        /// relationship's entity, not its join entity, is being joined.
        /// </summary>
        private void MontaEstruturaNovoJoinDinamico(RelacionamentoDataSource item, List<string> listaJoin, List<string> listaEntidades, int sqlPossuiEntidadeJoin, int sqlPossuiEntidade, string condicaoRegistroPrincipal, string nomeEntidadeJoin, string entidadeRenomeada, bool inverterEntidadeRenomeada)
        {
            var join = "";
            var nomeEntidadeFiltro = nomeEntidadeJoin;
            var entidadeRenomeadaJoin = "";
            var entidadeRenomeadaOriginal = entidadeRenomeada;
            if (inverterEntidadeRenomeada == false)
            {
                // nomeEntidadeJoin gains " as alias" for the join text, while
                // entidadeRenomeadaJoin is what qualifies the columns (the alias, or else the
                // name).
                nomeEntidadeJoin = string.IsNullOrEmpty(item.entidadeJoinRenomeada) ? nomeEntidadeJoin : nomeEntidadeJoin + " as " + item.entidadeJoinRenomeada;
                entidadeRenomeadaJoin = string.IsNullOrEmpty(item.entidadeJoinRenomeada) ? nomeEntidadeJoin : item.entidadeJoinRenomeada;
                if (!string.IsNullOrEmpty(item.entidadeRenomeada))
                {
                    entidadeRenomeada = item.entidadeRenomeada;
                }
            }
            else
            {
                nomeEntidadeJoin = string.IsNullOrEmpty(item.entidadeRenomeada) ? nomeEntidadeJoin : nomeEntidadeJoin + " as " + item.entidadeRenomeada;
                entidadeRenomeadaJoin = string.IsNullOrEmpty(item.entidadeRenomeada) ? nomeEntidadeJoin : item.entidadeRenomeada;
                if (!string.IsNullOrEmpty(item.entidadeJoinRenomeada))
                {
                    entidadeRenomeada = item.entidadeJoinRenomeada;
                }
            }

            if (!string.IsNullOrEmpty(item.atributoJoin))
            {
                // Example: tipo "left", joining Cliente to Venda on cli_id with no atributoJoin
                // gives "\n left join Cliente on (Cliente.cli_id = Venda.cli_id )".
                join = "\n " + item.tipo + " join " + nomeEntidadeJoin + " on (" + entidadeRenomeadaJoin + "." + item.atributo + " = " + entidadeRenomeada + "." + item.atributoJoin + " " + condicaoRegistroPrincipal + ")";
            }
            else
            {
                if (!string.IsNullOrEmpty(entidadeRenomeada))
                {
                    join = "\n " + item.tipo + " join " + nomeEntidadeJoin + " on (" + entidadeRenomeadaJoin + "." + item.atributo + " = " + entidadeRenomeada + "." + item.atributo + " " + condicaoRegistroPrincipal + ")";
                }
                else
                {
                    // With no atributoJoin and no other entity name, the join is left empty;
                    // ReordenaListaJoin ignores empty entries.
                    join = "";
                }
            }

            // An existing join that already references this entity's columns must come after it,
            // so the new join is inserted just before that join.
            var entidadeJaAdicionadaJoin = listaJoin.Find(j => j.Contains(nomeEntidadeFiltro + "."));
            if (entidadeJaAdicionadaJoin != null)
            {
                var posicaoAdicionar = listaJoin.IndexOf(entidadeJaAdicionadaJoin);
                listaJoin.Insert(posicaoAdicionar, join);
            }
            else
            {
                listaJoin.Add(join);
                // Only appended joins record their entities; MontaJoinDinamico later gives any of
                // these that stay unjoined an "on (1=1)" join.
                listaEntidades.Add(nomeEntidadeJoin);
                listaEntidades.Add(entidadeRenomeadaOriginal);
            }
        }

        /// <summary>
        /// Extends an existing join with one more condition, keeping its position; if no join for
        /// nomeEntidadeJoin exists, nothing changes.
        /// </summary>
        private void MontaEstruturaJoinExistenteDinamico(RelacionamentoDataSource item, List<string> listaJoin, string nomeEntidadeJoin, string entidadeRenomeada)
        {
            var join = "";
            var entidadeJaAdicionadaJoin = listaJoin.Find(j => j.Contains("join " + nomeEntidadeJoin));
            if (entidadeJaAdicionadaJoin != null)
            {
                var posicaoAdicionar = listaJoin.IndexOf(entidadeJaAdicionadaJoin);
                // The old clause is removed and the rebuilt one is inserted at the same index, so
                // the order built so far is preserved.
                listaJoin.Remove(entidadeJaAdicionadaJoin);
                nomeEntidadeJoin = string.IsNullOrEmpty(item.entidadeJoinRenomeada) ? nomeEntidadeJoin : nomeEntidadeJoin + " as " + item.entidadeJoinRenomeada;
                var entidadeRenomeadaJoin = string.IsNullOrEmpty(item.entidadeJoinRenomeada) ? nomeEntidadeJoin : item.entidadeJoinRenomeada;
                if (!string.IsNullOrEmpty(item.entidadeRenomeada))
                {
                    entidadeRenomeada = item.entidadeRenomeada;
                }

                if (!string.IsNullOrEmpty(item.atributoJoin))
                {
                    // Drops the closing parenthesis and adds the condition: "... on (Cliente.id =
                    // Venda.cli_id )" becomes "... on (Cliente.id = Venda.cli_id  and
                    // Cliente.loc_id = Venda.loc_id )".
                    join = entidadeJaAdicionadaJoin.Substring(0, entidadeJaAdicionadaJoin.Length - 1) + " and " + entidadeRenomeadaJoin + "." + item.atributo + " = " + entidadeRenomeada + "." + item.atributoJoin + " )";
                }
                else
                {
                    join = entidadeJaAdicionadaJoin.Substring(0, entidadeJaAdicionadaJoin.Length - 1) + " and " + entidadeRenomeadaJoin + "." + item.atributo + " = " + entidadeRenomeada + "." + item.atributo + " )";
                }

                listaJoin.Insert(posicaoAdicionar, join);
            }
        }
        #endregion
    }
}
