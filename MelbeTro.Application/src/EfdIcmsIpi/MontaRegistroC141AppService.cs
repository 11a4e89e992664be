/*
 * Appends one RegistroC141 for each instalment row linked to the given receivable id, copying its
 * number, due date and value, and returns the caller's list. It opens its own UnitOfWork, so each
 * call from MontaRegistroC140AppService uses a separate context.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web;
using MelbeTro.Domain.DTO.SPED;
using MelbeTro.Domain.Entities.SPED.SpedFiscal.BlocoC;
using MelbeTro.Domain.Entities;
using MelbeTro.Data.Repositories;
using MelbeTro.Data.UoW;

namespace MelbeTro.Application.EfdIcmsIpi
{
    public class MontaRegistroC141AppService
    {
        public static List<RegistroC141> MontaRegistroC141(List<RegistroC141> listaRegistroC141, long codigoContaPagarReceber)
        {
            UnitOfWork uow = new UnitOfWork();
            ParcelaRepository parcelaRepository = new ParcelaRepository(uow.contexto);
            // With no matching instalments, the list is returned exactly as passed in.
            List<Parcela> listaParcelas = parcelaRepository.Consultar(pr => pr.cpr_id == codigoContaPagarReceber).ToList<Parcela>();

            foreach (Parcela parcela in listaParcelas)
            {
                RegistroC141 registro = new RegistroC141();
                registro.NumParc = parcela.prc_numeroparcela;
                registro.DtVcto = parcela.prc_datavencimento;
                registro.VlParc = parcela.prc_valor;

                listaRegistroC141.Add(registro);
            }
            return listaRegistroC141;
        }
    }
}
