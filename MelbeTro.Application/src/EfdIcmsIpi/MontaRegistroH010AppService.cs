/*
 * Builds the inventory item records of block H from dynamic stock rows and feeds the unit and item
 * registers they refer to. For each row it reads the product for its unit and description, then
 * looks up the product's same-state ICMS rate. The caller's three lists are mutated in place, and
 * all repositories share one data context.
 */
using MelbeTro.Data.Repositories;
using MelbeTro.Data.UoW;
using MelbeTro.Domain.DTO.SPED;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Entities.SPED.SpedFiscal.Bloco0;
using MelbeTro.Domain.Entities.SPED.SpedFiscal.BlocoH;
using MelbeTro.Helpers;
using System;
using System.Collections.Generic;
using ZXing.Client.Result;

namespace MelbeTro.Application.EfdIcmsIpi
{
    public class MontaRegistroH010AppService
    {

        /// <summary>
        /// Appends one H010 item per row of dadosInventario to listaRegistroH010 and returns that
        /// same list. custoInventario picks the unit cost: 1 uses cost with ICMS, 3 cost without
        /// ICMS, any other value the last purchase cost. Each item's unit (0190) and item (0200) go to
        /// listaRegistro0190 and listaRegistro0200, once per code.
        /// </summary>
        public static List<RegistroH010> MontaRegistroH010(List<RegistroH010> listaRegistroH010, int motivoInventario, DateTime dataInventario,
            string contaContabil, dynamic dadosInventario, int custoInventario, List<Registro0190> listaRegistro0190, List<Registro0200> listaRegistro0200)
        {


            #region Variáveis
            // One context serves every lookup in the loop, including the origin/destination
            // repository created per row below.
            var uow = new UnitOfWork();
            var produtoRepositorio = new ProdutoRepository(uow.contexto);
            var iucmsUfProdutoRepositorio = new IcmsUfProdutoRepository(uow.contexto);
            #endregion

            #region Registro H010
            // Because dadosInventario is dynamic, members such as pro_id and pre_qtde are bound at
            // runtime, so a row lacking one throws when it is read.
            foreach (var estoque in dadosInventario)
            {
                var produto = produtoRepositorio.BuscarPorId(((long)estoque.pro_id));

                RegistroH010 registroH010 = new RegistroH010();
                RegistroH005DTO registroH005DTO = new RegistroH005DTO();

                registroH010.CodItem = estoque.pro_id.ToString(); 
                registroH010.Unid = produto.ump_id;
                registroH010.Qtd = estoque.pre_qtde;
                if (custoInventario == 1)
                {
                    registroH010.VlUnit = (decimal)estoque.pre_custocomicms;
                    // The item value is quantity times the chosen unit cost. For example, a
                    // quantity of 10 at a unit cost of 2.50 gives a value of 25.00.
                    registroH010.VlItem = estoque.pre_qtde * (decimal)estoque.pre_custocomicms;
                }
                else if (custoInventario == 3)
                {
                    registroH010.VlUnit = (decimal)estoque.pre_custosemicms;
                    registroH010.VlItem = estoque.pre_qtde * (decimal)estoque.pre_custosemicms;
                }
                else
                {
                    registroH010.VlUnit = (decimal)estoque.pre_custoultimacompra;
                    registroH010.VlItem = estoque.pre_qtde * (decimal)estoque.pre_custoultimacompra;
                }
                // Every item gets the same ownership indicator and the same ledger account passed
                // in by the caller.
                registroH010.IndProp = 0;
                registroH010.CodCta = contaContabil;


                listaRegistroH010.Add(registroH010);
                registroH005DTO.regH010.Add(registroH010);

                long codigoProduto = estoque.pro_id;
                var dadosIcms = iucmsUfProdutoRepositorio.Buscar(ic => ic.pro_id == codigoProduto);

                // The rate starts at 0, so 0 reaches the 0200 record when the product has no ICMS
                // record or no matching rate.
                var percIcms = (decimal?)0;

                if (dadosIcms != null)
                {
                    var icmsOrigemDestino = new IcmsOrigemDestinoRepository(uow.contexto);
                    // Requiring origin state equal to destination state selects the internal,
                    // same-state rate among the product's rates.
                    var dadosIcmsOrigemDestino = icmsOrigemDestino.Buscar(or => or.icm_id == dadosIcms.icm_id && or.iod_uforigem == or.iod_ufdestino);

                    if (dadosIcmsOrigemDestino != null)
                        percIcms = dadosIcmsOrigemDestino.iod_percicms;
                }

                // This string holds the same code as CodItem, so the H010 item and its 0200 record
                // match.
                string codigo = Convert.ToString(estoque.pro_id);

                MontaRegistro0190AppService.MontaRegistro0190(listaRegistro0190, produto.ump_id);
                MontaRegistro0200AppService.MontaRegistro0200(listaRegistro0200, codigo, produto, produto.pro_descricao, produto.ump_id, percIcms);

            }
            #endregion

            return listaRegistroH010;
        }
    }
}
