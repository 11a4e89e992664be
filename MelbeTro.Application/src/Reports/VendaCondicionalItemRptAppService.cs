/*
 * Builds the rows of a conditional-sale item report for one location. A raw SQL join of items with
 * their sale headers, filtered by location id, runs through a repository. Each result is copied
 * into a report DTO, and the list is returned as a queryable. When nothing matches, a single
 * default DTO is returned instead, so callers never get an empty result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using MelbeTro.Domain.Interfaces.Application.Reports;
using MelbeTro.Data.Repositories;
using MelbeTro.Data.Context;
using MelbeTro.Domain.DTO.Reports;

namespace MelbeTro.Application.Reports
{
    public class VendaCondicionalItemRptAppService : IVendaCondicionalItemRptAppService
    {
        public IQueryable<RetornoVendaCondicionalItemRptDTO> Listar(long codigoLocal)
        {
            // A new context is created on every call, and the repository is typed to
            // VendaCondicionalItemRptDTO, whose fields are read from each result below.
            var repositoryVendaCondicionalItem = new RepositoryBase<VendaCondicionalItemRptDTO>(new MelbeTroContext());

            //cria comando sql
            string strComandoSql = " select * from VendaCondicionalItem inner join VendaCondicional on (VendaCondicionalItem.vnc_id = VendaCondicional.vnc_id) where VendaCondicional.loc_id = " + codigoLocal.ToString() + "";

            //envia sql
            var vendaCondicionalItem = repositoryVendaCondicionalItem.ComandoSql(strComandoSql);

            List<RetornoVendaCondicionalItemRptDTO> listaTemp = new List<RetornoVendaCondicionalItemRptDTO>();

            foreach (var item in vendaCondicionalItem)
            {
                RetornoVendaCondicionalItemRptDTO linhaRelatorio = new RetornoVendaCondicionalItemRptDTO();

                // Each value is copied unchanged; only the field names differ between the two
                // DTOs.
                linhaRelatorio.codigo_Condicional = item.vnc_id;
                linhaRelatorio.codigo_Produto = item.pro_id;
                linhaRelatorio.codigo_Produto_Grade = item.prg_id;
                linhaRelatorio.sequencia_Item = item.vci_sequencia;
                linhaRelatorio.quantidade_Item = item.vci_quantidade;
                linhaRelatorio.valor_Unitario_Item = item.vci_valorun;
                linhaRelatorio.quantidade_Item_Devolvido = item.vci_devolvido;

                listaTemp.Add(linhaRelatorio);
            }
            //verificando Linhas da lista
            int numLinhaArquivo = listaTemp.Count();
            // A location with no items falls back to RetornarSquema, so the caller gets one row of
            // default values rather than zero rows.
            if (numLinhaArquivo == 0)
            {
                return RetornarSquema();
            }
            return listaTemp.AsQueryable();
        }
        /// <summary>
        /// Returns a one-element list holding a default-constructed DTO, with every field at its
        /// default value.
        /// </summary>
        public IQueryable<RetornoVendaCondicionalItemRptDTO> RetornarSquema()
        {
            List<RetornoVendaCondicionalItemRptDTO> listaTemp = new List<RetornoVendaCondicionalItemRptDTO>()
            {
                new RetornoVendaCondicionalItemRptDTO()
            };
            return listaTemp.AsQueryable();
        }
    }
}
