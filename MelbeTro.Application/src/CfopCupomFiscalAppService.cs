/*
 * Serves CfopCupomFiscal rows for synchronization downloads and for lookup by CST. Each method
 * opens a new MelbeTroContext, so nothing is kept between calls.
 */
using System;
using System.Linq;
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Domain.DTO.PdvSincro;

namespace MelbeTro.Application
{
    public class CfopCupomFiscalAppService : EntidadeDownloadAppService, ICfopCupomFiscalAppService
    {
        /// <summary>
        /// A null dataSincro returns every row; otherwise only rows whose data_sincro is strictly
        /// later are returned. Total is set to 1 whatever the number of rows.
        /// </summary>
        public override RetornoSincroDTO DownloadDados(int codigoEmpresa, long codigoLocal, DateTime? dataSincro = null, int pagina = 0, int nroRegistros = 0)
        {
            RetornoSincroDTO retSincro = new RetornoSincroDTO();

            CfopCupomFiscalRepository cfopCupomFiscalRepository = new CfopCupomFiscalRepository(new MelbeTroContext());

            if (dataSincro == null)
                retSincro.dados = cfopCupomFiscalRepository.ListarTodos();
            else
                retSincro.dados = cfopCupomFiscalRepository.Consultar(x => x.data_sincro > dataSincro);

            retSincro.total = 1;

            return retSincro;
        }

        /// <summary>
        /// Matches ccf_cst exactly against the given cst.
        /// </summary>
        public IQueryable<CfopCupomFiscal> Listar(string cst)
        {
            CfopCupomFiscalRepository cfopCupomFiscalRepository = new CfopCupomFiscalRepository(new MelbeTroContext());
            return cfopCupomFiscalRepository.Consultar(c => c.ccf_cst == cst);
        }
    }
}
