/*
 * Manages the link between price lists and sellers. It exports the link rows of a company's price
 * lists for synchronization, lists a price list's sellers by name, and adds or removes sellers.
 * Listing runs raw SQL through a RepositoryBase on a new context. Incluir and Excluir load the
 * ListaPreco with its Vendedor collection through repositories on the shared _contexto, change the
 * collection and commit.
 */
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.DTO.PdvSincro;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using System;
using System.Collections.Generic;
using System.Linq;
namespace MelbeTro.Application
{
    public class ListaPrecoVendedorAppService : EntidadeDownloadAppService, IListaPrecoVendedorAppService
    {
        /// <summary>
        /// Shared by the ListaPrecoRepository and VendedorRepository in Incluir and Excluir, so the
        /// Vendedor that is added is tracked by the list's context. It is created here when the
        /// caller passes none.
        /// </summary>
        private MelbeTroContext _contexto;
        #region Construtores
        /// <summary>
        /// Método construtor da camada de aplicação de listapreco_vendedor
        /// </summary>
        public ListaPrecoVendedorAppService(MelbeTroContext contexto = null)
        {
            _contexto = contexto != null ? contexto : new MelbeTroContext();
        }
        #endregion
        #region Métodos Públicos

        #region DownloadDados
        /// <summary>
        /// Método que retorna úm dataset para download de dados
        /// </summary>
        /// <param name="dataSincro">Data da última sincronização.</param>
        /// <param name="pagina">Qual página os registros vão.</param>
        /// <param name="nroRegistros">Número de registros por página.</param>
        public override RetornoSincroDTO DownloadDados(int codigoEmpresa, long codigoLocal, DateTime? dataSincro = default(DateTime?), int pagina = 0, int nroRegistros = 0)
        {
            RepositoryBase<listapreco_vendedorDTO> _listapreco_vendedorRepository = new RepositoryBase<listapreco_vendedorDTO>(new MelbeTroContext());
            List<object> parametros = new List<object>();
            parametros.Add(codigoEmpresa);
            // Only links whose price list has emp_id equal to codigoEmpresa are exported. total is
            // fixed at 1, so all rows go out as one page.
            string query = @"SELECT listapreco_vendedor.* FROM listapreco_vendedor, ListaPreco WHERE ListaPreco.ltp_id = listapreco_vendedor.ltp_id AND ListaPreco.emp_id = {0}";
            RetornoSincroDTO dados = new RetornoSincroDTO();
            dados.dados = _listapreco_vendedorRepository.ComandoSql(query, parametros);
            dados.total = 1;
            return dados;
        }
        #endregion
        public IQueryable<ListaPrecoVendedoresDTO> ListarVendedores(long codigoLista, string filtro = null)
        {
            List<object> parametros = new List<object>();
            parametros.Add(codigoLista);
            // {1} is added as "%" + filtro + "%" even when no filter is used; it enters the query
            // only through the clause appended below.
            parametros.Add("%" + filtro + "%");

            RepositoryBase<ListaPrecoVendedoresDTO> repClientes = new RepositoryBase<ListaPrecoVendedoresDTO>(new MelbeTroContext());
            // Both joins are inner, so a link whose seller or person row is missing is left out of
            // the result. Each row carries the list id, seller id, person id and name.
            string query = @"select listapreco_vendedor.ltp_id,Vendedor.ven_id,Pessoa.pes_id,Pessoa.pes_nome from vendedor
	                            inner join listapreco_vendedor on(listapreco_vendedor.ven_id = vendedor.ven_id)
	                            inner join pessoa on(pessoa.pes_id = vendedor.pes_id)
	                            where listapreco_vendedor.ltp_id = {0}"; 
                                
            if (!String.IsNullOrEmpty(filtro))
            {
                // ilike makes the name match case-insensitive in PostgreSQL, e.g. filtro "sil"
                // becomes "%sil%" and finds "Silva".
                query += " and Pessoa.pes_nome ilike {1}";
            }

            return repClientes.ComandoSql(query, parametros).AsQueryable();
        }
        /// <summary>
        /// Removes any existing link of codigoVendedor to the list, committing each removal. It
        /// then looks the seller up and adds it, so the list ends with a single entry for that
        /// seller. Returns the updated list.
        /// </summary>
        public ListaPreco Incluir(long codigoListaPreco, long codigoVendedor)
        {
            ListaPrecoRepository _listaprecoRepositoty = new ListaPrecoRepository(_contexto);
            ListaPreco lstPreco = _listaprecoRepositoty.BuscarPorId(codigoListaPreco);
            _listaprecoRepositoty.carregarDadosRelacionados(lstPreco, "Vendedor");
            // The loop walks a ToList copy, so removing from lstPreco.Vendedor inside it does not
            // disturb the enumeration.
            if (lstPreco.Vendedor != null)
                foreach (Vendedor v in lstPreco.Vendedor.ToList())
                {
                    if (v.ven_id == codigoVendedor)
                    {
                        lstPreco.Vendedor.Remove(v);
                        _listaprecoRepositoty.Commit();
                    }
                }

            // Built on _contexto like the list repository, so the seller and the list share one
            // context when committed.
            VendedorRepository _vendedorRepository = new VendedorRepository(_contexto);
            Vendedor vendedor = _vendedorRepository.BuscarPorId(codigoVendedor);
            lstPreco.Vendedor.Add(vendedor);
            _listaprecoRepositoty.Editar(lstPreco);
            _listaprecoRepositoty.Commit();
            return lstPreco;
        }

        /// <summary>
        /// Removes seller codigoVendedor from the list, or all sellers when codigoVendedor is null.
        /// Each removal is committed at once, and a final Editar and Commit follow even when
        /// nothing matched.
        /// </summary>
        public ListaPreco Excluir(long codigoListaPreco, long? codigoVendedor = null)
        {
            ListaPrecoRepository _listaprecoRepositoty = new ListaPrecoRepository(_contexto);
            ListaPreco lstPreco = _listaprecoRepositoty.BuscarPorId(codigoListaPreco);
            _listaprecoRepositoty.carregarDadosRelacionados(lstPreco, "Vendedor");
            if (lstPreco.Vendedor != null)
                foreach (Vendedor v in lstPreco.Vendedor.ToList())
                {
                    // With a null codigoVendedor the lifted == is false for every seller, so the
                    // else branch removes each one.
                    if (v.ven_id == codigoVendedor)
                    {
                        lstPreco.Vendedor.Remove(v);
                        _listaprecoRepositoty.Commit();
                    }
                    else if(codigoVendedor == null)
                    {
                        lstPreco.Vendedor.Remove(v);
                        _listaprecoRepositoty.Commit();
                    }

                }
            _listaprecoRepositoty.Editar(lstPreco);
            _listaprecoRepositoty.Commit();
            return lstPreco;
        }
        #endregion
    }
}
