/*
 * Manages the link between price lists and clients. It exports every link row of a company's price
 * lists for synchronization, and it lists the clients of one price list with their main contact
 * and address data. It also adds clients to a list or removes them. Reads run raw SQL through a
 * RepositoryBase over a new context. Incluir and Excluir instead load the ListaPreco with its
 * Cliente collection through repositories built on the shared _contexto, change that collection
 * and commit.
 */
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.DTO.PdvSincro;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
namespace MelbeTro.Application
{
    public class ListaPrecoClienteAppService : EntidadeDownloadAppService, IListaPrecoClienteAppService
    {
        /// <summary>
        /// Context shared by the ListaPrecoRepository and ClienteRepository created in Incluir, so
        /// the Cliente found there is tracked by the same context as the list it is added to. A new
        /// context is created when the caller passes none.
        /// </summary>
        private MelbeTroContext _contexto;
        #region Construtores
        /// <summary>
        /// Método construtor da camada de aplicação de listapreco_cliente
        /// </summary>
        public ListaPrecoClienteAppService(MelbeTroContext contexto = null)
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
            RepositoryBase<listapreco_clienteDTO> _listapreco_clienteRepository = new RepositoryBase<listapreco_clienteDTO>(new MelbeTroContext());
            List<object> parametros = new List<object>();
            parametros.Add(codigoEmpresa);
            // The join through ListaPreco filters by company: only links whose price list has
            // emp_id equal to codigoEmpresa, placeholder {0}, are returned.
            string query = @"SELECT listapreco_cliente.* from listapreco_cliente, ListaPreco WHERE ListaPreco.ltp_id = listapreco_cliente.ltp_id AND ListaPreco.emp_id = {0}";
            RetornoSincroDTO dados = new RetornoSincroDTO();
            dados.dados = _listapreco_clienteRepository.ComandoSql(query, parametros);
            // total is fixed at 1, so the whole result set is delivered as a single page.
            dados.total = 1;
            return dados;
        }
        #endregion
        /// <summary>
        /// Returns the clients linked to price list codigoLista with name, CPF or CNPJ, foreign id,
        /// main phone, main e-mail and main active address. A non-empty filtro narrows the result
        /// by name, code or documents.
        /// </summary>
        public IQueryable<ListaPrecoClienteDTO> ListarClientes(long codigoLista, string filtro = null)
        {
            List<object> parametros = new List<object>();
            parametros.Add(codigoLista);
            // Parameter {1} is always added as a LIKE pattern, e.g. filtro "ana" becomes "%ana%".
            // It only takes part in the query when the filter clause below is appended, and with a
            // null filtro it is "%%".
            parametros.Add("%" + filtro + "%");

            RepositoryBase<ListaPrecoClienteDTO> repClientes = new RepositoryBase<ListaPrecoClienteDTO>(new MelbeTroContext());
            // Only cliente, listapreco_cliente and pessoa are inner joins, so a client still
            // appears without a physical or legal person record, main phone, main e-mail or active
            // main address; those columns are then null. The address chain runs from
            // PessoaEndereco to logradourocidade and from there to bairro, cep and logradouro,
            // with cidade reached through cep and estado through cidade.
            string query = @"select Cliente.cli_id,listapreco_cliente.ltp_id, Cliente.pes_id,Cliente.cli_codigo, Pessoa.pes_nome,Pessoa.pes_fisicajuridica,PessoaFisica.pef_cpf,
                           PessoaJuridica.pej_cnpj, Pessoa.pes_idestrangeiro,PessoaEmail.pem_email,Logradouro.log_logradouro,Bairro.bai_nome, Cep.cep_cep,Cidade.cid_descricao,
                           Estado.est_sigla,PessoaTelefone.psc_numero from cliente 
                                inner join listapreco_cliente on(listapreco_cliente.cli_id = cliente.cli_id)
                                inner join pessoa on(pessoa.pes_id = cliente.pes_id)
                                left join pessoafisica on(pessoafisica.pes_id = cliente.pes_id)
                                left join pessoajuridica on(pessoajuridica.pes_id = cliente.pes_id)
                                left join PessoaTelefone on(PessoaTelefone.pes_id = cliente.pes_id and PessoaTelefone.psc_principal = true)
                                left join PessoaEmail on(PessoaEmail.pes_id = cliente.pes_id and PessoaEmail.pem_emailprincipal = true)
                                left join PessoaEndereco on(PessoaEndereco.pes_id = cliente.pes_id and PessoaEndereco.pee_enderecoprincipal = true and PessoaEndereco.pee_ativo = true)
                                left join logradourocidade on(logradourocidade.lcd_id = PessoaEndereco.lcd_id)
                                left join bairro on(bairro.bai_id = logradourocidade.bai_id)
                                left join cep on(cep.cep_id = logradourocidade.cep_id)
                                left join cidade on(cidade.cid_id = cep.cid_id)
                                left join logradouro on(logradouro.log_id = logradourocidade.log_id)
                                left join estado on(estado.est_id = cidade.est_id)
                                where listapreco_cliente.ltp_id = {0}";

            if (!String.IsNullOrEmpty(filtro))
            {
                // The filter text is matched with ilike, which is case-insensitive in PostgreSQL,
                // against name, CNPJ, foreign id and CPF. Separately, the value
                // TextoHelper.RetornaNumeros returns for it is converted with Convert.ToInt64 and
                // compared for equality with cli_codigo.
                query += @" and (Pessoa.pes_nome ilike {1} or cliente.cli_codigo = " + Convert.ToInt64(TextoHelper.RetornaNumeros(filtro)).ToString() + " or PessoaJuridica.pej_cnpj ilike {1} or Pessoa.pes_idestrangeiro ilike {1} or PessoaFisica.pef_cpf ilike {1})";
            }

            return repClientes.ComandoSql(query, parametros).AsQueryable();
        }
        /// <summary>
        /// Links client codigoCliente to price list codigoListaPreco and returns the updated list.
        /// Any link already present for that client is removed and committed first. The client is
        /// then looked up and added again, so the list ends with exactly one entry for it.
        /// </summary>
        public ListaPreco Incluir(long codigoListaPreco, long codigoCliente)
        {
            ListaPrecoRepository _listaprecoRepositoty = new ListaPrecoRepository(_contexto);
            ListaPreco lstPreco = _listaprecoRepositoty.BuscarPorId(codigoListaPreco);
                // Loads the Cliente collection so the loop below sees the current links before
                // anything changes.
                _listaprecoRepositoty.carregarDadosRelacionados(lstPreco, "Cliente");
            // ToList takes a copy, so removing from lstPreco.Cliente inside the loop does not
            // alter the sequence being enumerated.
            if (lstPreco.Cliente != null)
            foreach (Cliente c in lstPreco.Cliente.ToList())
            {
                if (c.cli_id == codigoCliente)
                {
                    lstPreco.Cliente.Remove(c);
                    _listaprecoRepositoty.Commit();
                }
            }
            
            // Built on the same _contexto as the list repository, so the client and the list
            // belong to one context when the link is committed.
            ClienteRepository _clienteRepository = new ClienteRepository(_contexto);
            Cliente cliente = _clienteRepository.BuscarPorId(codigoCliente);
            lstPreco.Cliente.Add(cliente);
            _listaprecoRepositoty.Editar(lstPreco);
            _listaprecoRepositoty.Commit();
            return lstPreco;
        }
        /// <summary>
        /// Removes client codigoCliente from price list codigoListaPreco, or every client of the
        /// list when codigoCliente is null, and returns the updated list. Each removal is committed
        /// at once and a final commit follows. An id that is not linked to the list leaves it
        /// unchanged.
        /// </summary>
        public ListaPreco Excluir(long codigoListaPreco, long? codigoCliente = null)
        {
            ListaPrecoRepository _listaprecoRepositoty = new ListaPrecoRepository(_contexto);
            ListaPreco lstPreco = _listaprecoRepositoty.BuscarPorId(codigoListaPreco);
                _listaprecoRepositoty.carregarDadosRelacionados(lstPreco, "Cliente");
            if (lstPreco.Cliente != null)
            foreach (Cliente c in lstPreco.Cliente.ToList())
            {
                // With a null codigoCliente the lifted comparison with c.cli_id is false, so the
                // else branch runs for every client and empties the collection.
                if (c.cli_id == codigoCliente)
                {
                    lstPreco.Cliente.Remove(c);
                    _listaprecoRepositoty.Commit();
                }else if(codigoCliente == null)
                {
                    lstPreco.Cliente.Remove(c);
                    _listaprecoRepositoty.Commit();
                }
            }

            // Marks the list as edited and commits again; when no client matched, this is the only
            // write.
            _listaprecoRepositoty.Editar(lstPreco);
            _listaprecoRepositoty.Commit();
            return lstPreco;
        }
        #endregion
    }
}
