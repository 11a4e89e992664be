/*
 * Creates, edits, deletes and lists debit/credit operations for a company, reading input from a
 * dynamic object whose member names follow the database columns. Each method builds its own
 * repository over a new MelbeTroContext, so calls share no state. Each write method calls Commit
 * right after its Inserir, Editar or Deletar call. Listing runs a raw SQL join with CFOP and the
 * adjustment table and adds a text filter only when one is given.
 */
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Domain.ValueObjects;
using System.Collections.Generic;
using System.Linq;

namespace MelbeTro.Application
{
    public class OperacaoDebitoCreditoAppService : IOperacaoDebitoCreditoAppService
    {
        public OperacaoDebitoCredito Incluir(int codigoEmpresa, dynamic operacao)
        {
            var repositorio = new OperacaoDebitoCreditoRepository(new MelbeTroContext());
            // The input must carry nested cfop, odc_tipoImposto and ajuste members. The adjustment
            // id is cast to int?, so a null taj_id gives an operation with no adjustment.
            var cfop = new CFOP((string)operacao.cfop.cfo_cfop);            
            var incluirOperacao = new OperacaoDebitoCredito(codigoEmpresa,
                                                             (string)operacao.odc_descricao,
                                                             (int)operacao.odc_tipoImposto.key,
                                                             cfop,
                                                             (int?)operacao.ajuste.taj_id);

            repositorio.Inserir(incluirOperacao);
            repositorio.Commit();

            return incluirOperacao;
        }

        public OperacaoDebitoCredito Editar(int codigoEmpresa, dynamic operacao)
        {
            var repositorio = new OperacaoDebitoCreditoRepository(new MelbeTroContext());
            // The record is loaded by odc_id, and only description, tax type, CFOP and adjustment
            // are overwritten. Its other fields keep their stored values.
            OperacaoDebitoCredito operacaoEditar = repositorio.BuscarPorId((int)operacao.odc_id);
            CFOP cfop = new CFOP((string)operacao.cfop.cfo_cfop);

            operacaoEditar.SetOdc_Descricao((string)operacao.odc_descricao);
            operacaoEditar.SetOdc_TipoImposto((int)operacao.odc_tipoImposto.key);
            operacaoEditar.SetOdc_Cfop(cfop);
            operacaoEditar.SetOdc_CodigoAjuste((int?)operacao.ajuste.taj_id);

            repositorio.Editar(operacaoEditar);
            repositorio.Commit();

            return operacaoEditar;
        }

        public void Excluir(int codigoOperacao)
        {
            var repositorio = new OperacaoDebitoCreditoRepository(new MelbeTroContext());
            var operacao = repositorio.BuscarPorId(codigoOperacao);

            repositorio.Deletar(operacao);
            repositorio.Commit();
        }

        public IQueryable<OperacaoDebitoCreditoDTO> Listar(int codigoEmpresa, string filtro = null)
        {
            var context = new MelbeTroContext();
            var repositoryBase = new OperacaoDebitoCreditoRepository(context);
            var repositorio = new RepositoryBase<OperacaoDebitoCreditoDTO>(context);

            // The parameters are positional: {0} is the company id and {1} is the filter wrapped
            // for substring matching. For example, "venda" becomes "%venda%".
            List<object> parametros = new List<object>();
            parametros.Add(codigoEmpresa);
            parametros.Add("%" + filtro + "%");

            string query = @"SELECT operacaodebitocredito.odc_id, operacaodebitocredito.odc_descricao, operacaodebitocredito.odc_tipoImposto, 
                        operacaodebitocredito.odc_cfop, cfop.cfo_id, cfop.cfo_cfop, cfop.cfo_descricao, operacaodebitocredito.taj_id,
                        tabelaajuste53.taj_descricao, tabelaajuste53.taj_codigoajuste
                        FROM operacaodebitocredito
                        INNER join CFOP on(operacaodebitocredito.odc_cfop = cfo_cfop)
                        left join tabelaajuste53 ON(operacaodebitocredito.taj_id = tabelaajuste53.taj_id) 
                        WHERE operacaodebitocredito.emp_id = {0}";

            // With no filter, {1} never appears in the query, so the "%%" value is ignored.
            // Because of the left join, a null taj_descricao does not block a match on
            // odc_descricao.
            if (!string.IsNullOrEmpty(filtro))
            {
                query += " AND (operacaodebitocredito.odc_descricao ilike {1} OR tabelaajuste53.taj_descricao ilike {1})";
            }

            return repositorio.ComandoSql(query, parametros);
        }
    }
}
