using MelbeTro.Domain.Entities;
using System;
using System.Collections.Generic;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IGrupoRelatorioAppService
    {
        /// <summary>
        /// Lista todos os Grupos de relatorios com as propriedades da entidade, que atendem aos parametros solicitados
        /// </summary>
        IList<GrupoRelatorio> Listar(dynamic parametros);

        /// <summary>
        /// Busca um Grupo de relatorio com as propriedades da entidade, conforme id passado
        /// </summary>
        GrupoRelatorio BuscarPorId(Guid idGrupoRelatorio);

        /// <summary>
        /// Inclui um novo Grupo de relatorio conforme parametros passados
        /// </summary>
        GrupoRelatorio Incluir(dynamic dadosGrupoRelatorio);

        /// <summary>
        /// Altera um Grupo de relatorio conforme parametros passados
        /// </summary>
        GrupoRelatorio Editar(dynamic dadosGrupoRelatorio);

        /// <summary>
        /// Excluie um Grupo de relatorio conforme parametros passados
        /// </summary>
        GrupoRelatorio Excluir(dynamic dadosGrupoRelatorio);
    }
}
