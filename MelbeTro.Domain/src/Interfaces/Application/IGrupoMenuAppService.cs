using MelbeTro.Domain.DTO;
using System.Collections.Generic;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IGrupoMenuAppService
    {
        /// <summary>
        /// Retorna um menu para gestor deskstop
        /// </summary>
        IEnumerable<GrupoMenuDTO> RetornaMenu(long codigoLocal, string filtro);

        /// <summary>
        /// Retorna um menu por Módulo
        /// </summary>
        /// <param name="codigoLocal"> código do local </param>
        /// <param name="moduloId"> código do menu - módulo</param>
        /// <param name="filtro"> filtro de descrição do sub menu </param>
        IEnumerable<GrupoMenuDTO> RetornaMenu(long codigoLocal, int moduloId, string filtro);
    }
}
