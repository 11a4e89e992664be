/*
 * Builds one E116 record for an ICMS amount to collect and picks its due date from how many E116
 * records already exist. It then appends the record to both the caller's list and the E100 DTO,
 * and returns that DTO changed in place.
 */
using System.Collections.Generic;
using MelbeTro.Domain.DTO.SPED;
using MelbeTro.Domain.Entities.SPED.SpedFiscal.BlocoE;

namespace MelbeTro.Application.EfdIcmsIpi
{
    public class MontaRegistroE116AppService
        {
        public static RegistroE100DTO MontaRegistroE116(List<RegistroE116> listaRegistroE116, decimal valorIcmsRecolher, dynamic spedFiscal, string mesano, RegistroE100DTO registroE100Dto)
            {
            RegistroE116 reg116 = new RegistroE116
                {
                CodOr = spedFiscal.tir.tir_codigorecolhimento,
                CodRec = spedFiscal.tcr.tcr_codigoreceita
                };
            // The count is read before this record is added. So the first record gets
            // dataVencimento1, the second gets dataVencimento2, and every later one (count 2, 3,
            // …) gets dataVencimento3.
            if (listaRegistroE116.Count == 0)
                {
                reg116.DtVcto = spedFiscal.dataVencimento1;
                }
            else if (listaRegistroE116.Count == 1)
                {
                reg116.DtVcto = spedFiscal.dataVencimento2;
                }
            else
                {
                reg116.DtVcto = spedFiscal.dataVencimento3;
                }

            reg116.VlOr = valorIcmsRecolher;
            reg116.MesRef = mesano;
            reg116.IndProc = null;

            // Growing the caller's list is what moves the next call on to the next due date.
            listaRegistroE116.Add(reg116);
            registroE100Dto.regE116.Add(reg116);

            return registroE100Dto;
            }
        }
}
