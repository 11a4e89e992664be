/*
 * Maintains the links between suppliers and products, optionally narrowed to a product grade,
 * holding each supplier's own product code and description. Every method builds its repositories
 * over one MelbeTroContext, taken from the constructor or created there, so changes are tracked in
 * one context for the service's lifetime. Creation and editing both refuse a second link for the
 * same supplier, product and grade, while listing runs raw SQL with optional filters.
 * ListarManutencao also adds the product code, supplier name and code, and the last purchase cost.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Domain.Interfaces.Repositories;
using MelbeTro.Data.Repositories;
using MelbeTro.Data.Context;
using MelbeTro.Domain.Interfaces;
using MelbeTro.Domain.DTO;

namespace MelbeTro.Application
{
    public class FornecedorProdutoAppService : IFornecedorProdutoAppService
    {
        private MelbeTroContext _contexto;

        /// <summary>
        /// Passing a context lets the caller share one unit of work with this service. Otherwise a
        /// new context is created.
        /// </summary>
        public FornecedorProdutoAppService(MelbeTroContext contexto = null)
        {
            _contexto = contexto != null ? contexto : new MelbeTroContext();
        }
        public void Incluir(long fornecedorId, long produtoId, string codigoProdutoFornecedor, string descricaoProduto, long? produtoGradeId)
        {
            try
            {
                var fornecedorProdList = new List<FornecedorProduto>();
                FornecedorProdutoRepository _repository = new FornecedorProdutoRepository(_contexto);
                ProdutoRepository _produtoRepository = new ProdutoRepository(_contexto);
                var prod = _produtoRepository.BuscarPorId(produtoId);
                // A product with a non-empty EAN gets no supplier link, and the method returns
                // without saving.
                if (String.IsNullOrEmpty(prod.pro_ean) == false)
                {
                    return;
                }
                // Without a grade id, any existing link for this supplier and product blocks the
                // insert, whatever grade it has. With a grade id only the same grade counts, so
                // creating twice with the same arguments inserts once.
                if (produtoGradeId == null)
                {
                    fornecedorProdList = _repository.Consultar(p => p.for_id == fornecedorId && p.pro_id == produtoId).ToList();
                }
                else
                {
                    fornecedorProdList = _repository.Consultar(p => p.for_id == fornecedorId && p.pro_id == produtoId && p.prg_id == produtoGradeId).ToList();
                }
                if (fornecedorProdList.Count == 0)
                {
                    FornecedorProduto fornecedorProd = new FornecedorProduto(fornecedorId, produtoId, codigoProdutoFornecedor, descricaoProduto, produtoGradeId);
                    _repository.Inserir(fornecedorProd);
                    _repository.Salvar();
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }
        public bool Excluir(long for_id, long pro_id, long? prg_id)
        {
            try
            {
                FornecedorProdutoRepository _repository = new FornecedorProdutoRepository(_contexto);
                var fornecedorProdList = new List<FornecedorProduto>();

                if (prg_id == null)
                {
                    fornecedorProdList = _repository.Consultar(p => p.for_id == for_id && p.pro_id == pro_id).ToList();
                }
                else
                {
                    fornecedorProdList = _repository.Consultar(p => p.for_id == for_id && p.pro_id == pro_id && p.prg_id == prg_id).ToList();
                }

                // Each row is deleted and saved on its own. A failure part-way leaves the earlier
                // deletions saved, and the method returns false. It also returns true when nothing
                // matched.
                foreach (var fornecedorProd in fornecedorProdList)
                {
                    _repository.Deletar(fornecedorProd);
                    _repository.Salvar();
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        public List<FornecedorProduto> Listar(long codigoEmpresa, long? fornecedorId, long? produtoId, string codigoProdutoFornecedor)
        {
            // All four values are always added, even when null or unused, so each placeholder
            // keeps its fixed index. A filter that is left out just leaves its parameter
            // unreferenced.
            List<object> dbParameters = new List<object>();
            dbParameters.Add(codigoEmpresa);
            dbParameters.Add(fornecedorId);
            dbParameters.Add(produtoId);
            dbParameters.Add(codigoProdutoFornecedor);

            var _repository = new FornecedorProdutoRepository(_contexto);
            // The join on produto.emp_id limits results to the given company's products. where 1=1
            // lets each optional filter be appended starting with "and".
            string sql = @"select fornecedorproduto.* from fornecedorproduto
                           inner join produto on (produto.pro_id = fornecedorproduto.pro_id and produto.emp_id = {0}) where 1=1";
            if(fornecedorId != null)
            {
                sql += " and fornecedorproduto.for_id ={1} ";
            }
            if( produtoId != null)
            {
                sql += " and fornecedorproduto.pro_id ={2} ";
            }
            if (String.IsNullOrEmpty(codigoProdutoFornecedor) == false)
            {
                // In SQL the code is wrapped in % signs, giving a case-insensitive substring match
                // on the supplier's product code.
                sql += " and fornecedorproduto.fpr_codigo ilike ('%' || {3} || '%')";
            }

            return _repository.ComandoSql(sql, dbParameters).ToList();
        }
        public List<FornecedorProdutoDTO> ListarManutencao(long codigoEmpresa, long? fornecedorId, long? produtoId, string codigoProdutoFornecedor)
        {
            var _repository = new RepositoryBase<FornecedorProdutoDTO>(_contexto);

            List<object> dbParameters = new List<object>();
            dbParameters.Add(codigoEmpresa);
            dbParameters.Add(fornecedorId);
            dbParameters.Add(produtoId);
            dbParameters.Add(codigoProdutoFornecedor);

            // ultimocusto is the unit price on the item for this product from the latest-issued
            // invoice whose person is the supplier's person. It is null when there is no such
            // invoice.
            var sql = @"select fornecedorproduto.*,produto.pro_codigo,pessoa.pes_nome,fornecedor.for_codigo, 
                            (select notafiscalitem.nfi_valorunitario
                                from notafiscalitem
                                inner join notafiscal on (notafiscal.ntf_id = notafiscalitem.ntf_id)
                                where notafiscalitem.pro_id = produto.pro_id
	                                and notafiscal.pes_id = fornecedor.pes_id 
                                order by notafiscal.ntf_dataemissao desc limit 1) as ultimocusto
                            from fornecedorproduto
                            inner join produto on (produto.pro_id = fornecedorproduto.pro_id and produto.emp_id = {0})
                            inner join fornecedor on (fornecedor.for_id = fornecedorproduto.for_id)
                            inner join pessoa on (pessoa.pes_id = fornecedor.pes_id)";
            // This query has no WHERE clause, so the optional filters extend the ON condition of
            // the last inner join. For inner joins this removes rows just as a WHERE condition
            // would.
            if (fornecedorId != null)
            {
                sql += " and fornecedorproduto.for_id ={1} ";
            }
            if (produtoId != null)
            {
                sql += " and fornecedorproduto.pro_id ={2} ";
            }
            if (String.IsNullOrEmpty(codigoProdutoFornecedor) == false)
            {
                sql += " and fornecedorproduto.fpr_codigo ilike ('%' || {3} || '%')";
            }

            return _repository.ComandoSql(sql, dbParameters).ToList();
        }
        public bool Editar(FornecedorProdutoDTO fornProd)
        {
            FornecedorProdutoRepository _repository = new FornecedorProdutoRepository(_contexto);
            FornecedorProduto fornecedorProd = _repository.BuscarPorId(fornProd.fpr_id);
            var FPList = new List<FornecedorProduto>();
            // Looks for another link, excluding this one by fpr_id, with the same supplier and
            // product (and grade, when given), using the same duplicate rule as Incluir.
            if(fornProd.prg_id == null)
            {
                FPList =  _repository.Consultar(p => p.fpr_id != fornProd.fpr_id && p.for_id == fornProd.for_id && p.pro_id == fornProd.pro_id).ToList();
            }
            else
            {
                FPList = _repository.Consultar(p => p.fpr_id != fornProd.fpr_id && p.for_id == fornProd.for_id && p.pro_id == fornProd.pro_id && p.prg_id == fornProd.prg_id).ToList();
            }
            if(FPList.Count >0)
            {
                throw new Exception("Produto já cadastrado para este fornecedor!");
            }
            // Only code, description, product and grade are updated. The supplier on the stored
            // row stays as it was, even though the duplicate check used fornProd.for_id.
            fornecedorProd.SetFpr_Codigo(fornProd.fpr_codigo);
            fornecedorProd.SetFpr_Descricao(fornProd.fpr_descricao);
            fornecedorProd.SetPro_Id(fornProd.pro_id);
            fornecedorProd.SetPrg_id(fornProd.prg_id);
            _repository.Editar(fornecedorProd);
            _repository.Salvar();

            return true;
        }
    }
}
