/*
 * Serves product batch balances for one local, both as the payload of a sync download and as a
 * filterable query for direct callers. DownloadDados passes the company and local to
 * ConsultarSaldoLotes. ConsultarSaldoLotes builds one raw SQL string that totals every batch's
 * movements per movement location, derives the balance, keeps the requested local's rows and can
 * narrow further by product and by the sign of the balance. Values go into a positional list whose
 * order must match the numbered placeholders in the SQL.
 */
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.DTO.PdvSincro;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Domain.ValueObjects;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MelbeTro.Application
{
    public class ProdutoLoteAppService : EntidadeDownloadAppService, IProdutoLoteAppService
    {
        /// <summary>
        /// Overrides the base download hook. The sync payload is the same query a direct caller
        /// gets when no product or balance filter is given.
        /// </summary>
        public override RetornoSincroDTO DownloadDados(int codigoEmpresa, long codigoLocal, DateTime? dataSincro = null, int pagina = 0, int nroRegistros = 0)
        {
            // The sync download returns every batch balance of the local, ignoring the sync date
            // and paging, and reports total as 1.
            return new RetornoSincroDTO
            {
                dados = ConsultarSaldoLotes(codigoEmpresa, codigoLocal),
                total = 1
            };
        }

        /// <summary>
        /// Rows are grouped by batch and movement location, so a batch moved in two locals gives
        /// two rows, and only the row for CodigoLocal survives. A batch with no movements gets a
        /// null location from the left join and is dropped by the location filter. A null IdProduto
        /// or comSaldo adds no condition.
        /// </summary>
        public IQueryable<ProdutoLoteDTO> ConsultarSaldoLotes(int codigoEmpresa, long CodigoLocal, long? IdProduto = null, bool? comSaldo = null)
        {
           

            // Each call creates its own context, and nothing here disposes it, so it is still
            // available when the returned query is enumerated later.
            var repo = new RepositoryBase<ProdutoLoteDTO>(new MelbeTroContext());
            // Placeholders are resolved by list position: index 0 is the company, index 1 the
            // local used by {1}, and index 2 the optional product used by {2}.
            var parametros = new List<Object>();
            parametros.Add(codigoEmpresa);
            parametros.Add(CodigoLocal);
            // Sale and purchase movements (types 1 and 0) count only when linked to a note whose
            // status is 0 or 1; adjustments (types 2 and 3) always count. Balance = (entries +
            // adjustment in) - (exits + adjustment out), e.g. (10 + 2) - (5 + 1) = 6.
            string sql = ("WITH CalculatedLotes AS (" +
                            @"SELECT     
                                pl.prl_id,
                                pl.prl_datafabricacao,
                                pl.prl_datavencimento,
                                pl.prl_numerolote,
                                pl.prl_infoadicional,
                                pl.pro_id,                                            
                                nfil.loc_id AS loc_movimento,
                                SUM(
                                    CASE 
                                        WHEN nfil.plm_tipomovimento = 1 
                                         AND n.ntf_id IS NOT NULL 
                                         AND n.ntf_status IN (0,1)
                                        THEN nfil.plm_qtde ELSE 0 
                                    END
                                ) AS qtdeSaidas,
                                SUM(
                                    CASE 
                                        WHEN nfil.plm_tipomovimento = 0 
                                         AND n.ntf_id IS NOT NULL 
                                         AND n.ntf_status IN (0,1) 
                                        THEN nfil.plm_qtde ELSE 0 
                                    END
                                ) AS qtdeEntradas,
                                SUM(
                                    CASE 
                                        WHEN nfil.plm_tipomovimento = 2 
                                        THEN nfil.plm_qtde ELSE 0 
                                    END
                                ) AS qtdeAjusteEntrada,
                                SUM(
                                    CASE 
                                        WHEN nfil.plm_tipomovimento = 3 
                                        THEN nfil.plm_qtde ELSE 0 
                                    END
                                ) AS qtdeAjusteSaida
                            FROM produtolote pl
                            INNER join produto p on p.pro_id = pl.pro_id 
                            LEFT JOIN produtolotemovimento nfil 
                                   ON nfil.prl_id = pl.prl_id
                            LEFT JOIN notafiscalitem ni 
                                   ON ni.nfi_id = nfil.nfi_id
                            LEFT JOIN notafiscal n 
                                   ON n.ntf_id = ni.ntf_id  
                            GROUP BY 
                                pl.prl_id,
                                pl.pro_id, 
                                p.pro_descricao,
                                nfil.loc_id
                        )
                        SELECT
                            c.*,
                            (COALESCE(c.qtdeEntradas,0) + COALESCE(c.qtdeAjusteEntrada,0)) 
                          - (COALESCE(c.qtdeSaidas,0)   + COALESCE(c.qtdeAjusteSaida,0)) AS prl_saldo
                        FROM CalculatedLotes c                                         
                            where c.loc_movimento = {1}");

            
            // The product id must be the third parameter to match {2}.
            if (IdProduto != null)
            {
                parametros.Add(IdProduto);
                // pro_id is unqualified, but the outer query reads only from the CTE, so it
                // resolves to the batch's product column there.
                sql += " AND pro_id = {2}";

            }
            if (comSaldo != null)
            {
                // The balance condition uses no placeholder, so the value added here only keeps
                // the list length in step with what the SQL expects.
                parametros.Add(IdProduto);
                // The balance expression repeats the one in the select, since the alias prl_saldo
                // cannot be used in the WHERE clause. With comSaldo false, a batch with 3 entries
                // and 3 exits has a balance of 0 and is kept because 0 <= 0, while with comSaldo
                // true it is dropped.
                sql += " AND (COALESCE(c.qtdeEntradas,0) + COALESCE(c.qtdeAjusteEntrada,0)) - (COALESCE(c.qtdeSaidas,0)   + COALESCE(c.qtdeAjusteSaida,0)) " + (comSaldo.Value ? "> 0" : "<= 0");
            }

            // The result is a query built from raw SQL; it runs when enumerated, not here.

            return repo.ComandoSql(sql, parametros);
        }

    }
}
