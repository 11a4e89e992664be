/*
 * Records an inventory count from a dynamic object. For each item in inventario.listaInventario,
 * it calls ExcluirRegPosteriores with loc_id, pro_id, prg_id and the position date, then inserts
 * an Inventario-type ProdutoEstoque with that line's quantity and cost values. One repository on
 * the shared _contexto handles every insert, and a single Commit follows the loop.
 */
using System;
using System.Web;
using System.Data.SqlClient;
using MelbeTro.Domain.Enuns;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Repositories;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using System.Data.Common;
using System.Data.SqlTypes;

namespace MelbeTro.Application
{
  public partial class EstoqueAppService : IEstoqueAppService
  {

      public void IncluirInventarioNew(dynamic inventario)
      {

          // One repository serves the whole loop, so the single Commit below covers every line's
          // insert.
          var produtoEstoqueRepository = new ProdutoEstoqueRepository(_contexto);

          foreach (dynamic linhaProdInv in inventario.listaInventario)
          {            
              //Excluindo registro para depois inserir com valores atualizados
              ExcluirRegPosteriores(
                   (long)linhaProdInv.loc_id,
                   (long)linhaProdInv.pro_id,
                   (long?)linhaProdInv.prg_id,
                   (DateTime)inventario.pre_dataposicao
                   );

              //Define a justificativa
              string justificativa;
              // A null or empty justification gets the default text.
              if (String.IsNullOrEmpty((string)linhaProdInv.pre_justificativa))
                  justificativa = "Registro incluído pelo usuário para manutenção do saldo";
              else
                  justificativa = (string)linhaProdInv.pre_justificativa;

              DateTime dataSaldo = Convert.ToDateTime(inventario.pre_dataposicao);

              // ToLocalTime treats a date of Unspecified kind as UTC, so the stored position date
              // may shift by the server's offset.
              ProdutoEstoque prodEstoque = new ProdutoEstoque((long)linhaProdInv.loc_id, null, (long)linhaProdInv.pro_id, (long?)linhaProdInv.prg_id, null, TipoRegistroEstoque.Inventario, (decimal)linhaProdInv.pre_qtde, (decimal?)linhaProdInv.pre_valorcustomedio
                                                        , (decimal?)linhaProdInv.pre_valorcustoultimacompra, (decimal?)linhaProdInv.pre_valorcustocomicms, (decimal?)linhaProdInv.pre_valorcustosemicms, dataSaldo.ToLocalTime(), justificativa, null, true);

              produtoEstoqueRepository.Inserir(prodEstoque);


          }

          produtoEstoqueRepository.Commit();

      }

  }
}
