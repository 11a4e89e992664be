/*
 * Serves boleto carteira records. DownloadDados hands the whole set to sync callers, and
 * ListaCarteiras optionally narrows it to one bank. Each method builds its own repository over a
 * new context, so calls share no state.
 */
using MelbeTro.Domain.Entities;
using System.Linq;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.DTO.PdvSincro;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Data.Context;
using System;

namespace MelbeTro.Application
{
    public class BoletoCarteiraAppService : EntidadeDownloadAppService, IBoletoCarteiraAppService
    {
        /// <summary>
        /// The company, local, date and paging arguments are not read, so every carteira comes back
        /// and total stays 1.
        /// </summary>
        public override RetornoSincroDTO DownloadDados(int codigoEmpresa, long codigoLocal, DateTime? dataSincro = null, int pagina = 0, int nroRegistros = 0)
        {
            BoletoCarteiraRepository carteiraRepository = new BoletoCarteiraRepository(new MelbeTroContext());

            return new RetornoSincroDTO
            {
                dados = carteiraRepository.ListarTodos(),
                total = 1
            };
        }

        public IQueryable<BoletoCarteira> ListaCarteiras(string banco)
        {
            BoletoCarteiraRepository carteiraRepository = new BoletoCarteiraRepository(new MelbeTroContext());

            // Null or empty banco means no filter; "001" keeps only rows whose ban_id equals
            // "001".
            if (!string.IsNullOrEmpty(banco))
            {
                return carteiraRepository.Consultar(cr => cr.ban_id == banco);
            }

            return carteiraRepository.ListarTodos();
        }
    }
}
