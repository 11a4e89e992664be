/*
 * Builds K200 stock-position records for one location and closing date, adding one to the caller's
 * list for each product whose latest type 2 stock position in a window around that date is
 * positive. For each such product it also loads the product, works out an ICMS rate and passes
 * both to the 0200 and 0190 builders, which fill the caller's item and unit lists. All
 * repositories share one unit-of-work context, and the K200 list passed in is the one returned.
 */
using MelbeTro.Data.Repositories;
using MelbeTro.Data.UoW;
using MelbeTro.Domain.DTO.SPED;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Entities.SPED.SpedFiscal.Bloco0;
using MelbeTro.Domain.Entities.SPED.SpedFiscal.BlocoE;
using MelbeTro.Domain.Entities.SPED.SpedFiscal.BlocoK;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;

namespace MelbeTro.Application.EfdIcmsIpi
{
    public class MontaRegistroK200AppService
    {
        public static List<RegistroK200> MontaRegistroK200(List<RegistroK200> listaRegistroK200, DateTime dataFinal, long codigoLocal,
            List<Registro0190> listaRegistro0190, List<Registro0200> listaRegistro0200)
        {
            var unitOfWork = new UnitOfWork();
            var registroK200 = new RegistroK200();
            var registroDTO = new RegistroK100DTO();

            // The window runs from midnight of the day before dataFinal to midnight of the day
            // after, both ends exclusive. For dataFinal on day D at 15:00, startDate is D-1 00:00
            // and endDate is D+1 00:00, so a position at exactly D-1 00:00 is left out while one
            // later that day is kept.
            var endDate = dataFinal.AddDays(1);
            endDate = new DateTime(endDate.Year, endDate.Month, endDate.Day);
            var startDate = dataFinal.AddDays(-1);
            startDate = new DateTime(startDate.Year, startDate.Month, startDate.Day);
            var produtoEstoqueRepository = new ProdutoEstoqueRepository(unitOfWork.contexto);
            var produtoRepository = new ProdutoRepository(unitOfWork.contexto);
            var icmsUfProdutoRepository = new IcmsUfProdutoRepository(unitOfWork.contexto);
            // Only the latest record type 2 position of each product and grade in the window is
            // listed, and only with positive quantity; zero or negative stock yields no K200 or
            // 0200 record.
            foreach (var produto in MontaRegistroH005AppService.UltimaPosicaoPositiva(produtoEstoqueRepository.Consultar(i => i.loc_id == codigoLocal && i.pre_dataposicao > startDate && i.pre_dataposicao < endDate && i.pre_tiporegistro == 2)))
            {
                var produtoResumo = produtoRepository.BuscarPorId(produto.pro_id);

                registroK200 = new RegistroK200();

                registroK200.CodItem = produto.pro_id.ToString();
                // DtEst gets the full dataFinal, time included, not the truncated window bounds.
                registroK200.DtEst = dataFinal;
                registroK200.Qtd = produto.pre_qtde;
                registroK200.IndEst = 0;

                listaRegistroK200.Add(registroK200);

                registroDTO.regK200.Add(registroK200);

                ////Montagem do Bloco 0
                var codigoProduto = produto.pro_id;

                var dadosIcms = icmsUfProdutoRepository.Buscar(ic => ic.pro_id == codigoProduto);

                // The rate stays 0 when the product has no ICMS link or no row whose origin and
                // destination states match, so the 0200 builder gets 0 rather than nothing.
                decimal? iodPercIcms = 0;

                if (dadosIcms != null)
                {
                    var icmOrigemDestinoRepository = new IcmsOrigemDestinoRepository(unitOfWork.contexto);
                    var icmsOrigemDestino = icmOrigemDestinoRepository.Buscar(or => or.icm_id == dadosIcms.icm_id && or.iod_uforigem == or.iod_ufdestino);
                    if (icmsOrigemDestino != null)
                        iodPercIcms = icmsOrigemDestino.iod_percicms;
                }

                var id = Convert.ToString(produto.pro_id);
                MontaRegistro0200AppService.MontaRegistro0200(listaRegistro0200, id, produtoResumo,
                                                                                    produtoResumo.pro_descricao, produtoResumo.ump_id, iodPercIcms);

                MontaRegistro0190AppService.MontaRegistro0190(listaRegistro0190, produtoResumo.ump_id);
            }
            return listaRegistroK200;
        }
    }
}
