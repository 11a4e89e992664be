/*
 * Serves conditional-sale items for sync download and deletes the items of one sale. DownloadDados
 * builds raw SQL filtered by location and by sales launched in the last 365 days, optionally
 * narrowed by sync date. It hands the SQL and its positional parameters to the repository's paging
 * method with the "+VCI_ID" key, then copies the page data and total into a RetornoSincroDTO.
 * Excluir loads a sale's items and deletes them one by one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.ValueObjects;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Data.Repositories;
using System.Linq.Expressions;
using MelbeTro.Data.Context;
using System.Xml.Serialization;
using MelbeTro.Domain.DTO.PdvSincro;

namespace MelbeTro.Application
{
    public class VendaCondicionalItemAppService : EntidadeDownloadAppService, IVendaCondicionalItemAppService
    {
        public override RetornoSincroDTO DownloadDados(int codigoEmpresa, long codigoLocal, DateTime? dataSincro = null, int pagina = 0, int nroRegistros = 0)
        {
            var repositorioVendaCondicionalItem = new VendaCondicionalItemRepository(new MelbeTroContext());

            List<object> parametro = new List<object>();
            // codigoLocal fills placeholder {0}, and dataSincro, when given, fills {1}, so the
            // order of the Add calls must match the placeholders.
            parametro.Add(codigoLocal);

            string comando = "select vendacondicionalitem.*"
                            + " from vendacondicionalitem"
                            + " inner join vendacondicional on(vendacondicional.vnc_id = vendacondicionalitem.vnc_id)"
                            + "where vendacondicional.loc_id = {0} and vendacondicional.vnc_datalancamento > (current_date - 365) ";
            // With no dataSincro, every item of the location's sales from the last 365 days is
            // returned.
            if (dataSincro.HasValue)
            {
                parametro.Add(dataSincro);
                comando += " AND vendacondicionalitem.data_sincro > {1}";
            }

            var retorno = repositorioVendaCondicionalItem.ComandoSqlPaginacao(comando, parametro, pagina, nroRegistros, "+VCI_ID");
            return new RetornoSincroDTO
            {
                dados = retorno.dados,
                total = retorno.total
            };
        }

        public bool Excluir(long codigoVenda)
        {
            var repositorioVendaCondicionalItem = new VendaCondicionalItemRepository(new Data.Context.MelbeTroContext());
            
            List<VendaCondicionalItem> listaItens = new List<VendaCondicionalItem>();

            listaItens = repositorioVendaCondicionalItem.Consultar(item => item.vnc_id == codigoVenda).ToList();

            if (listaItens.Count > 0)
            {
                foreach (VendaCondicionalItem item in listaItens)
                {
                    repositorioVendaCondicionalItem.Deletar(item);
                    // Commit runs after each Deletar, so each deletion is saved on its own.
                    repositorioVendaCondicionalItem.Commit();
                }
            }

            // Returns true even when the sale has no items.
            return true;
        }
    }

}
