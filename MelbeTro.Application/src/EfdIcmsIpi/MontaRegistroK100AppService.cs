using MelbeTro.Data.Repositories;
using MelbeTro.Data.UoW;
using MelbeTro.Domain.DTO.SPED;
using MelbeTro.Domain.Entities.SPED.SpedFiscal.Bloco0;
using MelbeTro.Domain.Entities.SPED.SpedFiscal.BlocoE;
using MelbeTro.Domain.Entities.SPED.SpedFiscal.BlocoK;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;

namespace MelbeTro.Application.EfdIcmsIpi
{
    public class MontaRegistroK100AppService
    {
        /// <summary>
        /// Appends one K100 with the period dates to the given list and returns that same list; the units
        /// and items of its K200 records go to listaRegistro0190 and listaRegistro0200.
        /// </summary>
        public static List<RegistroK100DTO> MontaRegistroK100(List<RegistroK100DTO> listaRegistroK100, DateTime dataInicial
                                                            , DateTime dataFinal, long codigoLocal,
                                                            List<Registro0190> listaRegistro0190, List<Registro0200> listaRegistro0200)
        {
            var dadosBlocoK100 = new RegistroK100DTO();
            var listaRegistrosK200 = new List<RegistroK200>();
            var registro = new RegistroK100();

            registro.DtIni = dataInicial;
            registro.DtFin = dataFinal;

            dadosBlocoK100.regK100 = registro;

            MontaRegistroK200AppService.MontaRegistroK200(dadosBlocoK100.regK200, dataFinal, codigoLocal, listaRegistro0190, listaRegistro0200);

            listaRegistroK100.Add(dadosBlocoK100);

            return listaRegistroK100;
        }
    }
}
