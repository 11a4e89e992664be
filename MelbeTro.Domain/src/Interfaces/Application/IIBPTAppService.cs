/*
 * Looks up one IbptDTO by ncm, uf and extIpi, or lists the table rows for a uf.
 */
using MelbeTro.Domain.DTO;
using System.Collections.Generic;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IIBPTAppService
    {
        IbptDTO Consultar(string ncm, string uf, string extIpi);

        List<IbptDTO> ListarDadosTabela(string uf);
    }
}
