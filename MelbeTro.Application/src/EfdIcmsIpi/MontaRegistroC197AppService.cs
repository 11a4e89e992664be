/*
 * Builds one C197 adjustment record and appends it to the caller's list, which is then returned,
 * so repeated calls add to the same list. The adjustment code comes from a table-53 lookup by the
 * row's taj_id. The base and tax amounts come from either the ICMS pair or the ST pair, chosen by
 * the row's tax type.
 */
using MelbeTro.Data.Repositories;
using MelbeTro.Data.UoW;
using MelbeTro.Domain.Entities.SPED.SpedFiscal;
using MelbeTro.Domain.Entities.SPED.SpedFiscal.BlocoC;
using MelbeTro.Domain.Entities.SPED.SpedFiscal.BlocoE;
using System.Collections.Generic;

namespace MelbeTro.Application.EfdIcmsIpi
{
    public class MontaRegistroC197AppService
    {
        public static List<RegistroC197> MontaRegistroC197(List<RegistroC197> listaRegistroC197, dynamic dadosAjuste, decimal? valorBcIcms, decimal? valorIcms, decimal? valorBcST, decimal? valorIcmsST)
        {
            var tabela53Repository = new TabelaAjuste53Repository(new UnitOfWork().contexto);
            // dadosAjuste is dynamic, so taj_id and odc_tipoimposto are resolved only at run time
            // and a missing member throws then.
            TabelaAjuste53 tabela53 = tabela53Repository.BuscarPorId(dadosAjuste.taj_id);

            RegistroC197 regC197 = new RegistroC197();
            regC197.CodAj = tabela53.taj_codigoajuste;
            regC197.DescrComplAj = "";
            regC197.CodItem = "";

            // Type 1 takes the ICMS pair. Calling .Value throws if either value is null.
            if (dadosAjuste.odc_tipoimposto == 1)
            {
                regC197.VlBcIcms = valorBcIcms.Value;
                regC197.VlIcms = valorIcms.Value;

                listaRegistroC197.Add(regC197);
            }
            else
            {
                // A type other than 1 or 2 still adds the record, with its amounts left unset.
                if (dadosAjuste.odc_tipoimposto == 2)
                {
                    regC197.VlBcIcms = valorBcST.Value;
                    regC197.VlIcms = valorIcmsST.Value;
                }

                listaRegistroC197.Add(regC197);
            }

            return listaRegistroC197;
        }
    }
}
