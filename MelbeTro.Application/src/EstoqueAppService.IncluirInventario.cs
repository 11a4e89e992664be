/*
 * Records an inventory count for each entry in a dynamic payload's listaInventario, all dated by
 * the payload's pre_dataposicao. Entries carrying a pre_id go to AlterarInventario; the rest
 * become new ProdutoEstoque rows of type Inventario, queued on one repository and committed
 * together after the loop.
 */
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Enuns;
using System;

namespace MelbeTro.Application
{
    public partial class EstoqueAppService : IEstoqueAppService
    {
        public void IncluirInventario(dynamic inventario)
        {
            ProdutoEstoqueRepository repoEstoque = new ProdutoEstoqueRepository(_contexto);

            foreach (var item in inventario.listaInventario)
            {
                // A null or empty pre_justificativa falls back to a fixed default text.
                string justificativa = string.IsNullOrEmpty((string)item.pre_justificativa) ? "Registro incluído pelo usuário para manutenção do saldo" : (string)item.pre_justificativa;

                // This is read from the outer payload, so every entry shares the same date.
                DateTime datainv = Convert.ToDateTime(inventario.pre_dataposicao);

                long? idInventario = (long?)item.pre_id;
                // A null pre_id marks a new entry and sends it to the insert branch.
                if (idInventario.HasValue)
                {
                    EstoqueAppService estoqueService = new EstoqueAppService(null);
                    estoqueService.AlterarInventario((long)item.pre_id, datainv.ToLocalTime(), justificativa, (decimal)item.pre_qtde, (decimal?)item.pre_valorcustomedio, (decimal?)item.pre_valorcustoultimacompra, (decimal?)item.pre_valorcustocomicms, (decimal?)item.pre_valorcustosemicms);

                }
                else
                {
                    long idlocal = (long)item.loc_id;
                    long idproduto = (long)item.pro_id;
                    long? idDetalhe = (long?)item.prg_id;
                    TipoRegistroEstoque registro = TipoRegistroEstoque.Inventario;
                    ProdutoEstoque estoque = new ProdutoEstoque(idlocal, null, idproduto, idDetalhe, null, registro, (decimal)item.pre_qtde, (decimal?)item.pre_valorcustomedio, (decimal?)item.pre_valorcustoultimacompra, (decimal?)item.pre_valorcustocomicms, (decimal?)item.pre_valorcustosemicms, datainv.ToLocalTime(), justificativa, null, true);
                    repoEstoque.Inserir(estoque);
                }
            }
            // Runs once after the loop, so all inserts built above are saved in one call.
            repoEstoque.Commit();
        }


    }
}
