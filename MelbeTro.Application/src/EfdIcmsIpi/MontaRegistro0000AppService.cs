/*
 * Builds a Registro0000 from the period, establishment, city and fiscal-settings data. It looks up
 * the layout version whose validity window covers the whole period, copies identification fields
 * into the record, then derives the profile and activity indicators.
 */
using System;
using System.Linq.Expressions;
using System.Data.Entity.Infrastructure;
using MelbeTro.Data.UoW;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Entities.SPED.SpedFiscal.Bloco0;
using MelbeTro.Domain.Enuns;
using MelbeTro.Domain.Interfaces.Repositories;
using MelbeTro.Helpers;

namespace MelbeTro.Application.EfdIcmsIpi
{
    public class MontaRegistro0000AppService
    {
        public static Registro0000 MontaRegistro0000(DateTime dataInicial, DateTime dataFinal, dynamic dadosLocal, dynamic dadosCidade, string uF, dynamic spedFiscal, string razaoSocial)
        {
            UnitOfWork unitOfWork = new UnitOfWork();

            var versaoSpedRepository = new VersaoSpedRepository(unitOfWork.contexto);

            // A version matches only if it starts on or before dataInicial and ends on or after
            // dataFinal; for example, a version valid through a year's end covers January to March
            // of that year.
            var versaoSped = versaoSpedRepository.Buscar(ver => ver.ver_datainicio <= dataInicial && ver.ver_datafim >= dataFinal);

            // The record's dates come from spedFiscal, not from dataInicial and dataFinal, which
            // only select the version.
            Registro0000 reg0000 = new Registro0000
            {
                CodVer = Convert.ToInt32(versaoSped.ver_layout),
                CodFin = (IndCodFinalidadeArquivo)spedFiscal.finalidadeArquivo.key,
                DtIni = spedFiscal.dataInicial,
                DtFin = spedFiscal.dataFinal,
                Nome = razaoSocial,
                Cnpj = dadosLocal.loc_cnpj.Numero,
                Uf = uF,
                Ie = dadosLocal.loc_inscricaoestadual.NumeroInscricaoEstadual,
                CodMun = dadosCidade.cid_ibge.ToString(),
                Im = dadosLocal.loc_inscricaomunicipal,
                Suframa = ""
            };

            // Key 0 gives profile "A"; any other key gives "B".
            if (spedFiscal.perfilContribuinte.key == 0)
            {
                reg0000.IndPerfil = "A";
            }
            else
            {
                reg0000.IndPerfil = "B";
            }
            // Contributor types 2 and 3 count as industrial; every other value falls to Outros.
            if (dadosLocal.loc_tipocontribuinte == 2 || dadosLocal.loc_tipocontribuinte == 3)
            {
                reg0000.IndAtiv = IndTipoAtividade.IndustrialOuEquiparado;
            }
            else
            {
                reg0000.IndAtiv = IndTipoAtividade.Outros;
            }

            return reg0000;
        }

    }
}
