/*
 * Builds one ICMS period-summary record from the dynamic apuracao values and appends it to the
 * DTO's E110 list. When the balance shows tax owed, it hands that amount to the E116 builder and
 * returns the DTO that builder gives back.
 */
using MelbeTro.Domain.DTO.SPED;
using MelbeTro.Domain.Entities.SPED.SpedFiscal.BlocoE;
using MelbeTro.Helpers;
using System.Collections.Generic;

namespace MelbeTro.Application.EfdIcmsIpi
{
    public class MontaRegistroE110AppService
    {
        public static RegistroE100DTO MontaRegistroE110(List<RegistroE110> listaRegistroE110, dynamic apuracao, string mesano, dynamic spedFiscal, RegistroE100DTO registroE100Dto)
        {
            var listaRegistroE116 = new List<RegistroE116>();

            // The balance is credits plus credit adjustments minus debits plus debit adjustments.
            // For example, 100 + 10 − (150 + 0) = −40. The total-adjustment fields do not enter
            // it.
            decimal vl_sld_cred = apuracao.icm_valortotalcreditos + apuracao.icm_valorajustecreditodocfiscal - (apuracao.icm_valordebitos + apuracao.icm_valorajustedebitodocfiscal);

            var RE110 = new RegistroE110();

            RE110.VL_TOT_DEBITOS = apuracao.icm_valordebitos;
            RE110.VL_AJ_DEBITOS = apuracao.icm_valorajustedebitodocfiscal;
            RE110.VL_TOT_AJ_DEBITOS = apuracao.icm_valortotalajustedebito;
            RE110.VL_TOT_CREDITOS = apuracao.icm_valortotalcreditos;
            RE110.VL_AJ_CREDITOS = apuracao.icm_valorajustecreditodocfiscal;
            RE110.VL_TOT_AJ_CREDITOS = apuracao.icm_valortotalajustecredito;

            // A negative balance means tax is owed, so −40 becomes 40 in both fields. A zero or
            // positive balance is carried forward as credit instead.
            if (vl_sld_cred < 0)
            {
                RE110.VL_SLD_APURADO = vl_sld_cred * -1;
                RE110.VL_ICMS_RECOLHER = vl_sld_cred * -1;
            }
            else
            {
                RE110.VL_SLD_CREDOR_TRANSPORTAR = vl_sld_cred;
            }

            registroE100Dto.regE110.Add(RE110);

            // A zero or credit balance builds no E116 record.
            if (RE110.VL_ICMS_RECOLHER > 0)
            {
                registroE100Dto = MontaRegistroE116AppService.MontaRegistroE116(listaRegistroE116, RE110.VL_ICMS_RECOLHER, spedFiscal, mesano, registroE100Dto);
            }


            return registroE100Dto;
        }
    }
}
