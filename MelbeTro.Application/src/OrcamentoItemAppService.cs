/*
 * Builds the synchronisation payload of quote items for one location, each with its product
 * description and an alphabetically ordered, comma-separated list of its grade modality
 * descriptions. A raw SQL query joins items to their products and quotes and filters by the
 * quote's location. When a last sync date is given, it also keeps only items changed after that
 * date. The rows come back through the repository's ComandoSql as one page with total 1.
 */
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.DTO.PdvSincro;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MelbeTro.Application
{
    public class OrcamentoItemAppService : EntidadeDownloadAppService
    {        
        public override RetornoSincroDTO DownloadDados(int codigoEmpresa, long codigoLocal, DateTime? dataSincro = default(DateTime?), int pagina = 0, int nroRegistros = 0)
        {
            var repo = new RepositoryBase<OrcamentoItemDTO>(new MelbeTroContext());
            var parametros = new List<Object>();
            parametros.Add(codigoLocal);

            // The {0} and {1} placeholders are bound to parametros by position, so the list order
            // must match them.
            var sql = @"select OrcamentoItem.oit_id,OrcamentoItem.orc_id,OrcamentoItem.pro_id,Produto.pro_descricao,OrcamentoItem.oit_qtde,OrcamentoItem.oit_valorunitario,
                                    OrcamentoItem.oit_desconto, OrcamentoItem.oit_observacao, OrcamentoItem.prg_id,
                                    coalesce((select STRING_AGG(ModalidadeGrade.mgp_descricao, ', ' order by ModalidadeGrade.mgp_descricao asc) 
                                    FROM ModalidadeGrade 
                                    WHERE EXISTS (SELECT * FROM produto_modalidadegrade where produto_modalidadegrade.prg_id = OrcamentoItem.prg_id 
                                    and produto_modalidadegrade.mgp_id = ModalidadeGrade.mgp_id)), '') AS mgp_descricao
                                from OrcamentoItem
                                inner join Produto on(OrcamentoItem.pro_id = Produto.pro_id)
                                inner join Orcamento on(Orcamento.orc_id = OrcamentoItem.orc_id)
                                where Orcamento.loc_id ={0}";
         

            // The date filter is appended only when a date exists, so {1} never appears without
            // its second parameter.
            if (dataSincro.HasValue)
            {
                // Only items whose data_sincro is strictly later than the last sync date are kept,
                // so an item stamped at exactly that moment is not sent again.
                parametros.Add(dataSincro);
                sql += " and OrcamentoItem.data_sincro > {1}";
            }

            // An item with no matching grade modality, such as one with a null prg_id, gets an
            // empty mgp_descricao rather than null, because the coalesce replaces STRING_AGG's
            // null result.
            var retornoSincro = new RetornoSincroDTO()
            {
                dados = repo.ComandoSql(sql, parametros),
                total = 1
            };

            return retornoSincro;
        }
    }
}
