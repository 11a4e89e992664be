/*
 * Serves boleto agreement records for sync download and for listing, and each call builds its own
 * repository over a new context.
 */
using System;
using System.Linq;
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.DTO.PdvSincro;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;

namespace MelbeTro.Application
{
    public class BoletoConvenioAppService : EntidadeDownloadAppService, IBoletoConvenioAppService
    {
        public override RetornoSincroDTO DownloadDados(int codigoEmpresa, long codigoLocal, DateTime? dataSincro = null, int pagina = 0, int nroRegistros = 0)
        {
            var repBoletoConvenio = new BoletoConvenioRepository(new MelbeTroContext());
            
            // Returns every record in one response, ignoring the company, location, date and
            // paging arguments, and total is fixed at 1.
            return new RetornoSincroDTO() { dados = repBoletoConvenio.ListarTodos(), total = 1 };
            
        }

        public IQueryable<BoletoConvenio> Listar(string nomeBoletoConvenio = null)
        {
            var repBoletoConvenio = new BoletoConvenioRepository(new MelbeTroContext());

            if (!string.IsNullOrEmpty(nomeBoletoConvenio))
            {
                // Upper-casing both sides makes the substring match on cvn_descricao
                // case-insensitive, so "abc" matches "XABCY". A null or empty name skips this
                // filter and returns all records.
                return repBoletoConvenio.Consultar(b => b.cvn_descricao.ToUpper().Contains(nomeBoletoConvenio.ToUpper()));
            }

            return repBoletoConvenio.ListarTodos();
        }
    }
}
