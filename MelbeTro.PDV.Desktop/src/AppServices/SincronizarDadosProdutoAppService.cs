/*
 * Fetches one product's price lists from the remote API and mirrors them into the local database,
 * list by list and then item by item. The HTTP response body is deserialized into ListaPrecoDTO
 * objects. Each list, and then each item nested under it, is looked up locally by its server id.
 * An existing row has selected fields overwritten and saved with Editar; a missing one is built
 * from the DTO and saved with IncluirOuEditar. A list is always written before its own items.
 */
using Newtonsoft.Json;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Data.Local.Repositorios;
using MelbeTro.PDV.Desktop.DTO;
using MelbeTro.PDV.Desktop.Util;
using System;
using System.Collections.Generic;
using System.Net;

namespace MelbeTro.PDV.Desktop.AppServices
{
    public class SincronizarDadosProdutoAppService
    {
        public void AtualizarDados(long codigoProduto)
        {
        }

        private void AtualizarListaPrecoProduto(long codigoProduto)
        {
            Http http = new Http();

            string url = Program.ApiMelbeTro + "listapreco/ListasPrecoProduto?codigoProduto=" + codigoProduto;

            // Item1 of the returned tuple is the HTTP status and Item2 the response body.
            var resultado = http.Get(url, true);

            try
            {
                // Only a 200 response is processed; any other status leaves the local tables
                // untouched.
                if (resultado.Item1 == HttpStatusCode.OK)
                {
                    List<ListaPrecoDTO> listasPrecoRetorno = JsonConvert.DeserializeObject<List<ListaPrecoDTO>>(resultado.Item2);

                    // The list and item repositories each get their own BancoDados instance.
                    RepositorioBase<ListaPreco> repositorioListaPreco = new RepositorioBase<ListaPreco>(new Data.Local.BancoDados());
                    RepositorioBase<ListaPrecoItem> repositorioListaPrecoItem = new RepositorioBase<ListaPrecoItem>(new Data.Local.BancoDados());

                    foreach (var itemListaPreco in listasPrecoRetorno)
                    {
                        // Local rows are keyed by the server's ltp_id, so the same id identifies a
                        // list on both sides.
                        ListaPreco listaPreco = repositorioListaPreco.BuscarPorId(itemListaPreco.ltp_id);


                        if (listaPreco != null)
                        {
                            // Only the dates, name and principal flag are refreshed on an existing
                            // list; loc_id keeps its local value.
                            listaPreco.ltp_datafinal = itemListaPreco.ltp_datafinal;
                            listaPreco.ltp_datainicial = itemListaPreco.ltp_datainicial;
                            listaPreco.ltp_nome = itemListaPreco.ltp_nome;
                            listaPreco.ltp_principal = itemListaPreco.ltp_principal;

                            repositorioListaPreco.Editar(listaPreco);
                        }
                        else
                        {
                            // New rows keep the server id rather than receiving a local one.
                            listaPreco = new ListaPreco(itemListaPreco.ltp_id, itemListaPreco.loc_id, itemListaPreco.ltp_nome, itemListaPreco.ltp_datainicial, itemListaPreco.ltp_datafinal, itemListaPreco.ltp_principal);

                            repositorioListaPreco.IncluirOuEditar(listaPreco);
                        }

                        // Items are handled after their parent list has been saved in this same
                        // iteration.
                        foreach (var item in itemListaPreco.listaPrecoItem)
                        {
                            ListaPrecoItem listaPrecoItem = repositorioListaPrecoItem.BuscarPorId(item.lpi_id);


                            if (listaPrecoItem != null)
                            {
                                listaPrecoItem.lpi_naocalculacomissao = item.lpi_naocalculacomissao;
                                listaPrecoItem.lpi_perccomissao = item.lpi_perccomissao;
                                listaPrecoItem.lpi_valorvenda = item.lpi_valorvenda;
                                // ltp_id is also copied from the server, so an existing item can
                                // be moved to a different list.
                                listaPrecoItem.ltp_id = item.ltp_id;
                                listaPrecoItem.prg_id = item.prg_id;
                                listaPrecoItem.pro_id = item.pro_id;

                                repositorioListaPrecoItem.Editar(listaPrecoItem);
                            }
                            else
                            {
                                listaPrecoItem = new ListaPrecoItem(item.lpi_id, item.ltp_id, item.pro_id, item.prg_id, item.lpi_valorvenda, item.lpi_perccomissao, item.lpi_naocalculacomissao);

                                repositorioListaPrecoItem.IncluirOuEditar(listaPrecoItem);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

        }
    }
}
