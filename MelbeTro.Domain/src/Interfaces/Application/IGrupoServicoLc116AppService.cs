using MelbeTro.Domain.DTO;
using MelbeTro.Domain.Entities;
using System.Linq;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IGrupoServicoLc116AppService
    {
        /// <summary>
        /// Lista todos os Grupos cadastradas no sistema
        /// </summary>
        IQueryable<GrupoServicoLc116> ListarGruposServicos();
    }
}
