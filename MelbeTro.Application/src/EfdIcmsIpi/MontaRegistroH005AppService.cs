using MelbeTro.Data.Repositories;
using MelbeTro.Data.UoW;
using MelbeTro.Domain.DTO.SPED;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Entities.SPED.SpedFiscal.Bloco0;
using MelbeTro.Domain.Entities.SPED.SpedFiscal.BlocoH;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MelbeTro.Application.EfdIcmsIpi
{
    public class MontaRegistroH005AppService
    {
        /// <summary>
        /// Of each product and grade, the latest stock position, kept only when its quantity is
        /// positive (H005/H010 and K200 list the same positions).
        /// </summary>
        internal static List<ProdutoEstoque> UltimaPosicaoPositiva(IEnumerable<ProdutoEstoque> posicoes)
        {
            return posicoes.GroupBy(i => new { i.pro_id, i.prg_id }).Select(g => g.OrderByDescending(i => i.pre_dataposicao).First()).Where(i => i.pre_qtde > 0).ToList();
        }

        public static List<RegistroH005DTO> MontaRegistroH005(List<RegistroH005DTO> listaRegistroH005, int motivoInventario, DateTime dataInventario, string contaContabil, long codigoLocal, int custoInventario,
            List<Registro0190> listaRegistro0190, List<Registro0200> listaRegistro0200)
        {
            UnitOfWork unitOfWork = new UnitOfWork();
            List<Domain.Entities.SPED.SpedFiscal.BlocoH.RegistroH010> listaH010 = new List<Domain.Entities.SPED.SpedFiscal.BlocoH.RegistroH010>();
            // The window is built from whole days, so the time of day on dataInventario is
            // dropped. For an inventory date at 15:30, the window runs from midnight of the day
            // before to midnight of the day after.
            DateTime endDate = dataInventario.AddDays(1);
            endDate = new DateTime(endDate.Year, endDate.Month, endDate.Day);
            DateTime startDate = dataInventario.AddDays(-1);
            startDate = new DateTime(startDate.Year, startDate.Month, startDate.Day);


            ProdutoEstoqueRepository produtoEstoqueRepository = new ProdutoEstoqueRepository(unitOfWork.contexto);
            // Both bounds are strict, so a position stamped exactly at midnight of the previous
            // day is left out. Positions later that day and on the inventory day itself are
            // included; of each product and grade only the latest, with positive quantity.
            List<ProdutoEstoque> listaProdutoEstoque = UltimaPosicaoPositiva(produtoEstoqueRepository.Consultar(i => i.loc_id == codigoLocal
                                                                                            && i.pre_dataposicao > startDate
                                                                                            && i.pre_dataposicao < endDate
                                                                                            && i.pre_tiporegistro == 2));
            Decimal vlrInventario = 0;
            foreach (ProdutoEstoque produtoEstoque in listaProdutoEstoque)
            {
                // Every matched row must have a cost with ICMS; .Value throws on a null cost.
                vlrInventario += (produtoEstoque.pre_qtde * produtoEstoque.pre_custocomicms.Value);
            }
            // With no matching stock, the record is still added with VlInv 0.
            RegistroH005 registroH005 = new RegistroH005();
            registroH005.DtInv = dataInventario;
            registroH005.MotInv = motivoInventario;
            registroH005.VlInv = vlrInventario;
            RegistroH005DTO registroH005DTO = new RegistroH005DTO();
            registroH005DTO.regH005 = registroH005;
            listaRegistroH005.Add(registroH005DTO);

            // The item-detail step receives the same stock rows that were totalled here.
            MontaRegistroH010AppService.MontaRegistroH010(registroH005DTO.regH010, motivoInventario, dataInventario, contaContabil, listaProdutoEstoque, custoInventario,
                listaRegistro0190, listaRegistro0200);


            return listaRegistroH005;
        }
    }
}
