/*
 * Declares a DadosContribuinteDTO lookup per empresa and local, returned as an IEnumerable.
 */
using System.Collections.Generic;
using MelbeTro.Domain.DTO;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IDadosContribuinteAppService
    {
        IEnumerable<DadosContribuinteDTO> Buscar(int codigoEmpresa, long codigoLocal);
    }
}
