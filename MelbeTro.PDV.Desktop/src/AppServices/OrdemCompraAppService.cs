/*
 * Lists purchase orders with their supplier name as a JSON string, filtered by an inclusion-date
 * range and optionally by status codes, supplier and free text. Listar fills missing dates with
 * today and appends each optional clause to one SQL string in a fixed order. The WHERE date clause
 * comes first, so every later filter can start with "and". Newest orders come first, and the query
 * runs through a repository typed on the list DTO.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using MelbeTro.Data.Local;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Data.Local.Repositorios;
using MelbeTro.Helpers;
using MelbeTro.PDV.Desktop.DTO;

namespace MelbeTro.PDV.Desktop.AppServices
{
    public class OrdemCompraAppService
    {
        private RepositorioBase<OrdemCompra> _repositorio = new RepositorioBase<OrdemCompra>(new BancoDados());

        public string Listar(string dataInicial, string dataFinal, string status = null,string fornecedor = null,string filtro = null)
        {
            var codigoLocal = Program.CodigoLocal;

            var repositorio = new RepositorioBase<ListaOrdemCompraDTO>(new BancoDados());
            var listaRetorno = new List<ListaOrdemCompraDTO>();

            if (string.IsNullOrEmpty(dataInicial))
            {
                //assume o dia atual;
                dataInicial = DataHelpers.RetornaDataInvertida(DateTime.Now.ToShortDateString());
            }

            if (string.IsNullOrEmpty(dataFinal))
            {
                //assume o dia atual;
                dataFinal = DataHelpers.RetornaDataInvertida(DateTime.Now.ToShortDateString());
            }

            var sql =   @" SELECT OrdemCompra.orc_id, OrdemCompra.for_id, Fornecedor.pes_nome AS nomeFornecedor,
                                    OrdemCompra.orc_datainclusao, OrdemCompra.orc_prazomaximo, OrdemCompra.orc_observacao,
                                    OrdemCompra.orc_status, OrdemCompra.orc_dataconclusao, OrdemCompra.orc_atendente,
                                    OrdemCompra.orc_nropedido, OrdemCompra.orc_formapagamento, OrdemCompra.orc_valorfrete, OrdemCompra.orc_valordesconto, OrdemCompra.orc_valortotal
                            FROM OrdemCompra 
                            INNER JOIN Fornecedor ON (OrdemCompra.for_id = Fornecedor.for_id)";
            // The range is compared as text against strftime('%Y-%m-%d') output, so both dates
            // must be in that same form to match. BETWEEN includes both ends, so equal dates
            // select one whole day. Doubling apostrophes keeps them inside the SQL literal.
            sql = sql + " Where strftime('%Y-%m-%d',OrdemCompra.orc_datainclusao) between '" + dataInicial.Replace("'", "''") + "' and '" + dataFinal.Replace("'", "''") + "'";
            
            if (!string.IsNullOrEmpty(status))
            {
                string codigosStatus = null;

                // For "1,,3" the pieces are "1", "" and "3"; the empty piece is skipped. Each kept
                // piece goes through TextoHelper.RetornaNumeros and gets a trailing comma, giving
                // "1,3,".
                foreach (var codigo in status.Split(','))
                {
                    if (!string.IsNullOrEmpty(codigo))
                    {
                        codigosStatus = codigosStatus + TextoHelper.RetornaNumeros(codigo) + ",";
                    }
                }

                // Substring drops the final comma, so "1,3," becomes in(1,3).
                sql = sql + " and OrdemCompra.orc_status in(" + codigosStatus.Substring(0, codigosStatus.Length - 1) + ")";
            }

            if (!string.IsNullOrEmpty(fornecedor))
            {
                sql = sql + " and OrdemCompra.for_id = '" + fornecedor.Replace("'", "''") + "'";
            }

            if (!string.IsNullOrEmpty(filtro))
            {
                var filtroTexto = "'" + filtro.Replace("'", "''") + "'";
                sql = sql + " and (OrdemCompra.orc_nropedido like " + filtroTexto + " or OrdemCompra.orc_atendente like " + filtroTexto + " or OrdemCompra.orc_formapagamento like " + filtroTexto;
                sql = sql + " or Fornecedor.pes_nome like  " + filtroTexto + ") ";
            }
            sql = sql + " ORDER BY OrdemCompra.orc_datainclusao DESC ";

            // ToList runs the finished SQL text through the DTO repository before the result is
            // serialized.
            var listaOrdemCompra = repositorio.ComandoSql(sql).ToList();

            return JsonConvert.SerializeObject(listaOrdemCompra);
        }
    }
}
