/*
 * Records stock movements for a product at a location as ProdutoEstoque rows, saved through
 * ProdutoEstoqueRepository: entry, exit and inventory records are inserted, and one record or
 * every record after a date can be deleted. Entry and exit first run
 * VerificaRegistroEstoqueInicial on a new service over the same _contexto, then save on that
 * shared context. Exit copies the product's current costs from BuscaCustosProduto instead of
 * taking them from the caller. Single deletion, inventory inserts and the conversion lookup each
 * open a fresh MelbeTroContext, so they commit apart from pending changes on _contexto.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Enuns;
using MelbeTro.Domain.Interfaces.Application;
using System;
using System.Linq;

namespace MelbeTro.Application
{
    public partial class EstoqueAppService : IEstoqueAppService
    {
        public ProdutoEstoque IncluirRegistroEntrada(long codigoLocal, long codigoProduto, decimal quantidadeEntrada, long? codigoArmazem, long? codigoSetor, long numeroNota, string serieNota, decimal? valorCustoUltimaCompra, decimal? custoMedio,
             decimal? custoSemIcms, decimal? custoComIcms, long? produtoGradeId = null, decimal? custoInformado = null, string justificativaRegistro = null, bool validarQtde = true)
        {
            // The initial-record check runs before the quantity guard, so it still happens when
            // the call then returns null.
            new EstoqueAppService(_contexto).VerificaRegistroEstoqueInicial(codigoLocal, codigoProduto, produtoGradeId);

            // With validarQtde false, zero or negative quantities are recorded too.
            if (validarQtde && quantidadeEntrada <= 0)
                return null;

            // Default text comes from the note, e.g. numeroNota 123 and serieNota "1" give
            // "Registro Gerado Automaticamente, Nota Nº: 123,Serie: 1".
            if (string.IsNullOrEmpty(justificativaRegistro))
                justificativaRegistro = "Registro Gerado Automaticamente, Nota Nº: " + numeroNota.ToString() + ",Serie: " + serieNota;

            // The flag is true for any positive note number and false for zero or a negative one.
            bool notaFicticia = numeroNota > 0;
            ProdutoEstoqueRepository produtoEstoqueRepository = new ProdutoEstoqueRepository(_contexto);
            // The record is stamped with the current time, not a caller-given date.
            ProdutoEstoque produtoEstoque = new ProdutoEstoque(codigoLocal, codigoArmazem, codigoProduto, produtoGradeId, codigoSetor, TipoRegistroEstoque.Entrada,
                quantidadeEntrada, custoMedio, valorCustoUltimaCompra, custoComIcms, custoSemIcms, DateTime.Now, justificativaRegistro, custoInformado, notaFicticia);

            produtoEstoqueRepository.Inserir(produtoEstoque);
            produtoEstoqueRepository.Salvar();

            return produtoEstoque;
        }

        public ProdutoEstoque IncluirRegistroSaida(long codigoLocal, long codigoProduto, decimal quantidadeSaida, long? codigoArmazem, long? codigoSetor, long numeroNota, string serieNota, long? produtoGradeId = null)
        {
            new EstoqueAppService(_contexto).VerificaRegistroEstoqueInicial(codigoLocal, codigoProduto, produtoGradeId);

            // Unlike entries, there is no option to skip this guard, so a non-positive exit always
            // returns null after the initial-record check.
            if (quantidadeSaida <= 0)
                return null;

            RetornoCustosProdutoDTO dadosCustosProduto = new RetornoCustosProdutoDTO();
            // Costs are read for this product, location and grade, so an exit is valued at the
            // stored costs at the moment of the call.
            dadosCustosProduto = BuscaCustosProduto(codigoProduto, codigoLocal, produtoGradeId);
            bool notaFicticia = numeroNota > 0;

            ProdutoEstoqueRepository produtoEstoqueRepository = new ProdutoEstoqueRepository(_contexto);
            // The justification here is always the generated note text; callers cannot supply
            // their own.
            ProdutoEstoque produtoEstoque = new ProdutoEstoque(codigoLocal, codigoArmazem, codigoProduto, produtoGradeId, codigoSetor, TipoRegistroEstoque.Saida,
                quantidadeSaida, dadosCustosProduto.pre_valorcustomedio, dadosCustosProduto.pre_custoultimacompra, dadosCustosProduto.pre_custocomicms, dadosCustosProduto.pre_custosemicms, DateTime.Now, "Registro Gerado Automaticamente, Nota Nº: " + numeroNota.ToString() + ",Serie: " + serieNota,
                dadosCustosProduto.pre_valorcustoinformado, notaFicticia);

            produtoEstoqueRepository.Inserir(produtoEstoque);
            produtoEstoqueRepository.Salvar();

            return produtoEstoque;
        }

        public ProdutoEstoque ExcluirRegistro(long codigoLocal, long codigoProduto, long codigoProdutoEstoque)
        {
            // This uses a new MelbeTroContext rather than _contexto, so the deletion is committed
            // apart from any pending changes on the shared context.
            ProdutoEstoqueRepository produtoEstoqueRepository = new ProdutoEstoqueRepository(new MelbeTroContext());
            // The record must match product, location and record id together.
            ProdutoEstoque produtoEstoque = produtoEstoqueRepository.Buscar(es => es.pro_id == codigoProduto && es.loc_id == codigoLocal && es.pre_id == codigoProdutoEstoque);

            produtoEstoqueRepository.Deletar(produtoEstoque);
            produtoEstoqueRepository.Commit();

            return produtoEstoque;
        }

        public ProdutoEstoque IncluirRegistroInventario(long codigoLocal, long codigoProduto, decimal quantidadeSaida, long? codigoArmazem, long? codigoSetor, decimal? custoMedio, decimal? custoUltimaCompra, decimal? custoComIcms, decimal? custoSemIcms, DateTime dataPosicao, string justificativa, decimal? custoInformado = null)
        {
            ProdutoEstoqueRepository produtoEstoqueRepository = new ProdutoEstoqueRepository(new MelbeTroContext());

            // quantidadeSaida is stored as the inventory quantity, the grade is always null, the
            // flag is always true and the position date is dataPosicao instead of now.
            ProdutoEstoque produtoEstoque = new ProdutoEstoque(codigoLocal, codigoArmazem, codigoProduto, null, codigoSetor, TipoRegistroEstoque.Inventario,
                quantidadeSaida,custoMedio, custoUltimaCompra, custoComIcms, custoSemIcms, dataPosicao, justificativa, custoInformado, true);

            produtoEstoqueRepository.Inserir(produtoEstoque);
            produtoEstoqueRepository.Commit();

            return produtoEstoque;
        }

        private void ExcluirRegPosteriores(long codigoLocal, long codigoProduto, long? codigoGrade, DateTime dataPosicao)
        {
            ProdutoEstoqueRepository produtoEstoqueRepository = new ProdutoEstoqueRepository(_contexto);
            // A null codigoGrade matches records of every grade, and only records dated strictly
            // after dataPosicao are taken; ToList loads them all before any deletion starts.
            foreach (var reg in produtoEstoqueRepository.Consultar(es => es.pro_id == codigoProduto && es.loc_id == codigoLocal && (!codigoGrade.HasValue || es.prg_id == codigoGrade) && es.pre_dataposicao > dataPosicao).ToList())
            {
                produtoEstoqueRepository.Deletar(reg);
                // Committing inside the loop makes each deletion persist on its own, so earlier
                // ones stay if a later one fails.
                produtoEstoqueRepository.Commit();
            }
        }

        /// <summary>
        /// The stock conversion of a product (its base product and factor), or null when it has none.
        /// </summary>
        public ProdutoConversaoEstoque BuscaProdutoConversaoEstoque(long produtoId)
        {
            // Each lookup opens its own context, so it reads stored data rather than changes
            // pending on _contexto.
            return new RepositoryBase<ProdutoConversaoEstoque>(new MelbeTroContext()).Buscar(p => p.pro_id == produtoId);
        }
    }
}
