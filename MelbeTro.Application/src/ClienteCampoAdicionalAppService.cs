/*
 * Lists ClienteCampoAdicional rows, either those of one customer or, for the sync download, those
 * whose campoadicional belongs to a given company. Each call builds its own repository over a new
 * MelbeTroContext.
 */
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.DTO.PdvSincro;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using System;
using System.Linq;

namespace MelbeTro.Application
{
    public class ClienteCampoAdicionalAppService : EntidadeDownloadAppService, IClienteCampoAdicionalAppService
    {
        public IQueryable<ClienteCampoAdicional> Listar(long codigoCliente)
        {
            var clienteCampoAdicionalRepository = new ClienteCampoAdicionalRepository(new MelbeTroContext());
            // Keeps only rows whose cli_id equals codigoCliente.
            return clienteCampoAdicionalRepository.Consultar(c => c.cli_id == codigoCliente);
        }

        public override RetornoSincroDTO DownloadDados(int codigoEmpresa, long codigoLocal, DateTime? dataSincro = default(DateTime?), int pagina = 0, int nroRegistros = 0)
        {
            var clienteCampoAdicionalRepository = new ClienteCampoAdicionalRepository(new MelbeTroContext());
            // The inner join on cac_id keeps only rows whose campoadicional has emp_id equal to
            // codigoEmpresa. codigoLocal, dataSincro, pagina and nroRegistros play no part in the
            // query.
            var clienteCampoAdicionais = clienteCampoAdicionalRepository.ComandoSql("select clientecampoadicional.* " + 
                "from clientecampoadicional inner join campoadicional on (clientecampoadicional.cac_id = campoadicional.cac_id) " +
                "where campoadicional.emp_id = " + codigoEmpresa.ToString());
            var retornoSincro = new RetornoSincroDTO
            {
                dados = clienteCampoAdicionais,
                total = 1
            };
            return retornoSincro;
        }
    }
}
