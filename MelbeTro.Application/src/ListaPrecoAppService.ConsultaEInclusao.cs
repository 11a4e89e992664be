/*
 * Looks up and creates price lists (ListaPreco). The two listing methods build raw SQL with
 * numbered placeholders {0}, {1}… that index into a parameter list passed to
 * RepositoryBase.ComandoSqlPaginacao, appending joins and filters only when the matching argument
 * is given. ListaPreco(long) maps one entity and its Local into a DTO. Incluir reads fields from a
 * dynamic object, builds the entity and inserts it inside a UnitOfWork, committing on success and
 * rolling back and returning null on any exception. Each method builds its own repository over a
 * new MelbeTroContext.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using MelbeTro.Domain.Interfaces.Repositories;
using MelbeTro.Domain.ValueObjects;
using MelbeTro.Domain.Entities;
using System.Data.SqlTypes;
using MelbeTro.Domain.DTO;
using MelbeTro.Data.Repositories;
using MelbeTro.Data.UoW;
using MelbeTro.Helpers;
using MelbeTro.Data.Context;

namespace MelbeTro.Application
{
    public partial class ListaPrecoAppService : EntidadeDownloadAppService, Domain.Interfaces.Application.IListaPrecoAppService
    {
        public RetornoHttp<ListaPreco> ListarListaPreco(int codigoEmpresa, long? codigoLocal, long? codigoCliente, long? codigoVendedor, DateTime? dataInicial, DateTime? dataFinal, int pagina, int nroRegistros, string ordem, string filtro = null)
        {
            // The position of each value is its placeholder index, {0} to {6}, so all seven are
            // added even when their join or filter is left out.
            List<object> parametros = new List<object>();

            parametros.Add(codigoEmpresa);
            parametros.Add(codigoLocal);
            parametros.Add(codigoCliente);
            parametros.Add(codigoVendedor);
            // Convert.ToDateTime on a null value returns DateTime.MinValue, so a missing start
            // date becomes the minimum date, and a missing end date the maximum one: a missing
            // bound leaves that side of the range open.
            parametros.Add(Convert.ToDateTime(dataInicial));
            parametros.Add(dataFinal ?? DateTime.MaxValue.Date);
            // With a null filtro this yields "%%", but {6} is referenced only when filtro is
            // non-empty.
            parametros.Add('%' + filtro + '%');
            RepositoryBase<ListaPreco> repository = new RepositoryBase<ListaPreco>(new MelbeTroContext());
            string query = " select * from ListaPreco";

            // The inner join keeps only lists linked to the given client; with no client there is
            // no join and {2} is unused.
            if (codigoCliente != null)
            {
                query += " inner join listapreco_cliente on(ListaPreco.ltp_id =listapreco_cliente.ltp_id and listapreco_cliente.cli_id = {2} ) ";
            }

            if (codigoVendedor != null)
            {
                query += " inner join listapreco_vendedor on (ListaPreco.ltp_id = listapreco_vendedor.ltp_id and listapreco_vendedor.ven_id = {3} ) ";
            }
            // Lists with a null loc_id match any local of the company. The date block keeps a list
            // whose period overlaps the searched range: either list bound inside the range, a null
            // bound, or either range bound inside the list period.
            query += @" where ListaPreco.emp_id = {0} and (ListaPreco.loc_id = {1} or ListaPreco.loc_id is null) 
                     and((cast(ListaPreco.ltp_datainicial as date) between {4} and {5} or ListaPreco.ltp_datainicial is null)
                        or (cast(ListaPreco.ltp_datafinal as date) between {4} and {5} or ListaPreco.ltp_datafinal is null)
                        or ({4} between (cast(ListaPreco.ltp_datainicial as date)) and (cast(ListaPreco.ltp_datafinal as date)))
                        or ({5} between (cast(ListaPreco.ltp_datainicial as date)) and (cast(ListaPreco.ltp_datafinal as date))))";
            if (!string.IsNullOrEmpty(filtro))
            {
                int codigoFiltro;
                // Besides the name match, if TextoHelper.RetornaNumeros(filtro) parses as an int
                // the list id is also compared with that number, which is concatenated into the
                // SQL rather than passed as a parameter.
                query += " and (ListaPreco.ltp_nome ilike {6}" + (int.TryParse(TextoHelper.RetornaNumeros(filtro), out codigoFiltro) ? " or ListaPreco.ltp_id = " + codigoFiltro.ToString() : "") + ")";
            }
            return repository.ComandoSqlPaginacao(query, parametros, pagina, nroRegistros, ordem);
        }

        public RetornoHttp<ListaPreco> RetornaListaPrecoEmpresa(int codigoEmpresa, string filtro, long? ocultarListaId = null)
        {
            RepositoryBase<ListaPreco> repository = new RepositoryBase<ListaPreco>(new MelbeTroContext());
            List<object> parametros = new List<object>();
            parametros.Add(codigoEmpresa);
            // Keeps only active lists that belong to the company directly or to one of its locals.
            string query = "select * from ListaPreco where (emp_id = {0} OR EXISTS (select local.loc_id from local where emp_id = {0} and local.loc_id = ListaPreco.loc_id)) and ListaPreco.ltp_ativa = true";

            if (ocultarListaId != null)
            {
                // Leaves one list out of the result when ocultarListaId is given.
                query += " AND ListaPreco.ltp_id <> " + ocultarListaId.Value.ToString();
            }
            if (!string.IsNullOrEmpty(filtro))
            {
                // Index 1 exists only when this filter is present, matching the {1} placeholder
                // added below.
                parametros.Add('%' + filtro + '%');
                query += " AND ListaPreco.ltp_nome ilike {1}";
            }

            return repository.ComandoSqlPaginacao(query, parametros, 0, 0, null);
        }

        public ListaPrecoDTO ListaPreco(long codigoLista)
        {
            RepositoryBase<ListaPreco> repository = new RepositoryBase<ListaPreco>(new MelbeTroContext());
            ListaPreco lista = repository.BuscarPorId(codigoLista);
            // Loads the Local navigation so its description can be read below.
            repository.carregarEntidadeRelacionada(lista, "Local");
            ListaPrecoDTO listaDTO = new ListaPrecoDTO();
            listaDTO.ltp_id = lista.ltp_id;
            listaDTO.emp_id = lista.emp_id;
            listaDTO.loc_id = lista.loc_id;
            listaDTO.ltp_nome = lista.ltp_nome;
            listaDTO.ltp_principal = lista.ltp_principal;
            listaDTO.ltp_ativa = lista.ltp_ativa;
            listaDTO.ltp_consideradescontopgto = lista.ltp_consideradescontopgto;
            listaDTO.ltp_datainicial = lista.ltp_datainicial;
            listaDTO.ltp_datafinal = lista.ltp_datafinal;
            // A company-wide list has no local, so loc_descricao stays unset.
            if (lista.loc_id != null)
            {
                listaDTO.loc_descricao = lista.Local.loc_descricao;
            }
            return listaDTO;
        }

        public ListaPreco Incluir(int codigoEmpresa, long codigoLocal, dynamic listaPreco)
        {
            using (UnitOfWork unityOfWork = new UnitOfWork())
            {
                try
                {


                    ListaPrecoRepository listaPrecoRepository = new ListaPrecoRepository(unityOfWork.contexto);
                    long? codLocal = null;

                    // When listaEmpresa is true, codLocal stays null and the list is company-wide.
                    // Otherwise it is tied to codigoLocal.
                    if (!(bool)listaPreco.listaEmpresa)
                    {
                        codLocal = codigoLocal;
                    }

                    int codEmpresa = codigoEmpresa;
                    long? codigoLoc = codLocal;
                    string nome = (string)listaPreco.ltp_nome;
                    // These dynamic casts throw if a member is missing or has the wrong type. The
                    // catch below then turns that into a rollback and a null result.
                    DateTime? dataInicial = (DateTime?)listaPreco.ltp_datainicial;
                    DateTime? dataFinal = (DateTime?)listaPreco.ltp_datafinal;
                    bool principal = (bool)listaPreco.ltp_principal;
                    bool considerardesconto = (bool)listaPreco.ltp_consideradescontopgto;
                    bool ativa = (bool)listaPreco.ltp_ativa;

                    ListaPreco lista = new ListaPreco(codEmpresa, codigoLoc, nome ,dataInicial, dataFinal, principal, considerardesconto, ativa);

                    listaPrecoRepository.Inserir(lista);
                    // Salvar writes the insert through the unit of work's context before Commit
                    // finalizes it.
                    listaPrecoRepository.Salvar();

                    unityOfWork.Commit();
                    return lista;
                }
                catch (Exception)
                {
                    // Any failure, including a failed cast above, is rolled back, and the caller
                    // receives null instead of an exception.
                    unityOfWork.Rollback();

                    return null;
                }
            }
        }
    }
}
