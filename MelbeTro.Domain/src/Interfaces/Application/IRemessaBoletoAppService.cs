/*
 * Contract for boleto remittances: list by period, client, note or filter, generate a remittance
 * or download an existing one as a MemoryStream, and list by remittance code.
 */
using System;
using MelbeTro.Domain.Entities;
using System.Linq;
using MelbeTro.Domain.DTO;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IRemessaBoletoAppService
    {
        IQueryable<RemessaBoletoDTO> ListarTodas(DateTime? dataInicial, DateTime? dataFinal, long? codigoCliente, long? codigoNota, string filtro = null);

        System.IO.MemoryStream GerarRemessa(long codigoLocal, long codigoUsuario, dynamic dadosRemessa);

        System.IO.MemoryStream DownloadArquivo(long codigoLocal, long codigoUsuario, RemessaBoletoDTO remessa);

        IQueryable<RemessaBoletoDTO> ListaRemessaPorCodigo(long codigoRemessa);

    }
}
