/*
 * Updates an existing price list from a dynamic payload inside one unit of work. It loads the list
 * by ltp_id, overwrites its scalar fields and saves. It then replaces its items, clients and
 * vendors by deleting all current rows and inserting the ones sent. On success it commits and
 * returns the entity; any exception rolls everything back and yields null.
 */
using System;
using System.Linq;
using MelbeTro.Data.UoW;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Data.Context;

namespace MelbeTro.Application
{
    public partial class ListaPrecoAppService : EntidadeDownloadAppService, IListaPrecoAppService
    {
        public ListaPreco Editar(long codigoLocal, dynamic listaPreco)
        {
            // The item, client and vendor services below are built on this unit of work's context,
            // so their changes share its commit or rollback.
            using (UnitOfWork _unitOfWork = new UnitOfWork())
            {
                try
                {
                    ListaPrecoRepository _listaPrecoRepository = new ListaPrecoRepository(_unitOfWork.contexto);
                    // A missing or non-numeric ltp_id makes the cast throw, which lands in the
                    // catch and returns null.
                    long ltp_id = (long)listaPreco.ltp_id;

                    ListaPreco _listaPreco = _listaPrecoRepository.BuscarPorId(ltp_id);

                    // The location is set only when listaEmpresa is explicitly false; a true or
                    // absent flag clears it, making the list company-wide.
                    if (listaPreco.listaEmpresa != null && !(bool)listaPreco.listaEmpresa)
                    {
                        _listaPreco.SetLoc_id(codigoLocal);
                    }
                    else
                    {
                        _listaPreco.SetLoc_id(null);
                    }
                    _listaPreco.SetLtp_nome((string)listaPreco.ltp_nome);
                    _listaPreco.SetLtp_dataInicial((DateTime?)listaPreco.ltp_datainicial);
                    _listaPreco.SetLtp_dataFinal((DateTime?)listaPreco.ltp_datafinal);
                    _listaPreco.SetLtp_listaPrincipal((bool)listaPreco.ltp_principal);
                    _listaPreco.SetLtp_listaAtiva((bool)listaPreco.ltp_ativa);
                    _listaPreco.SetLtp_consideraDescontoPgto((bool)listaPreco.ltp_consideradescontopgto);

                    _listaPrecoRepository.Editar(_listaPreco);
                    _listaPrecoRepository.Salvar();

                    ListaPrecoItemAppService _listaPrecoItemAppService = new ListaPrecoItemAppService(_unitOfWork.contexto);

                    // Items are loaded explicitly so the existing ones can be removed before the
                    // payload's items are inserted.
                    _listaPrecoRepository.carregarDadosRelacionados(_listaPreco, "ListaPrecoItem");

                    if (_listaPreco.ListaPrecoItem != null)
                    {
                        // ToList iterates a snapshot, so the loop does not rely on the collection
                        // staying unchanged while items are deleted.
                        foreach (ListaPrecoItem _listaPrecoItem in _listaPreco.ListaPrecoItem.ToList())
                        {
                            _listaPrecoItemAppService.Excluir(_listaPreco.ltp_id, _listaPrecoItem.lpi_id);
                        }
                    }

                    _listaPrecoRepository.Editar(_listaPreco);

                    // The payload collections must expose Count; an empty or absent collection
                    // simply leaves the list with no items.
                    if (listaPreco.itens != null && listaPreco.itens.Count > 0)
                    {
                        foreach (var itl in listaPreco.itens)
                        {
                            _listaPrecoItemAppService.Incluir(_listaPreco.ltp_id, (long)itl.pro_id, (long?)itl.prg_id, (decimal)itl.lpi_valorvenda, (decimal?)itl.lpi_perccomissao, (bool)itl.lpi_naocalculacomissao);
                        }
                    }

                    ListaPrecoClienteAppService _listaPrecoClienteAppService = new ListaPrecoClienteAppService(_unitOfWork.contexto);
                    // Clients are replaced wholesale rather than merged, so any client not in the
                    // payload is dropped.
                    _listaPrecoClienteAppService.Excluir(_listaPreco.ltp_id);

                    if (listaPreco.clientes != null && listaPreco.clientes.Count > 0)
                    {
                        foreach (var cliente in listaPreco.clientes)
                        {
                            _listaPrecoClienteAppService.Incluir(_listaPreco.ltp_id, (long)cliente.cli_id);
                        }
                    }

                    ListaPrecoVendedorAppService _listaPrecoVendedorAppService = new ListaPrecoVendedorAppService(_unitOfWork.contexto);
                    // Vendors follow the same delete-then-insert rule as clients.
                    _listaPrecoVendedorAppService.Excluir(_listaPreco.ltp_id);

                    if (listaPreco.vendedores != null && listaPreco.vendedores.Count > 0)
                    {
                        foreach (var vendedor in listaPreco.vendedores)
                        {
                            _listaPrecoVendedorAppService.Incluir(_listaPreco.ltp_id, (long)vendedor.ven_id);
                        }
                    }



                    _unitOfWork.Commit();
                    return _listaPreco;
                }
                catch (Exception ex)
                {
                    // Any failure, including a null lookup result at the first setter, discards
                    // all pending changes; callers see only null, not the exception.
                    _unitOfWork.Rollback();
                    return null;
                }

            }
        }
    }
}
