/*
 * Returns, for a sync download, the produto_modalidadegrade rows of one company. It joins each row
 * through Produtograde to Produto and filters on the company id. The rows come from a raw SQL
 * command run through a generic repository and are wrapped in a RetornoSincroDTO.
 */
using System;
using System.Collections.Generic;
using MelbeTro.Data.Repositories;
using MelbeTro.Data.Context;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Domain.DTO.PdvSincro;
namespace MelbeTro.Application
{
    public class ProdutoModalidadeGradeAppService:EntidadeDownloadAppService, IProdutoModalidadeGradeAppService
    {
        public override RetornoSincroDTO DownloadDados(int codigoEmpresa, long codigoLocal, DateTime? dataSincro = null, int pagina = 0, int nroRegistros = 0)
        {
            var repo = new RepositoryBase<Domain.DTO.produto_modalidadegradeDTO>(new MelbeTroContext());
            List<object> paramSql = new List<object>();
            // The company id is the only list entry and fills the {0} placeholder, so list
            // positions must match the placeholder indexes.
            paramSql.Add(codigoEmpresa);

            string comandSql= @"SELECT produto_modalidadegrade.* 
                                                FROM produto_modalidadegrade, Produtograde, Produto 
                                                WHERE produto_modalidadegrade.prg_id = Produtograde.prg_id and Produtograde.pro_id = Produto.pro_id 
                                                AND Produto.emp_id = {0}";

            return new RetornoSincroDTO
            {
                dados = repo.ComandoSql(comandSql, paramSql),
                total = 1
            };
        }


    }
}
