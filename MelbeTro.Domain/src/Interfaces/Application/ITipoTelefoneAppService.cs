/*
 * Contract for phone types identified by int: list with an optional filter, add and edit with
 * description, active flag, icon and icon color, and delete with a boolean result.
 */
using MelbeTro.Domain.Entities;
using System;
using System.Linq;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface ITipoTelefoneAppService
    {
        IQueryable<TipoTelefone> ListarTodos(string filtro = null);

        TipoTelefone Incluir(String descricao, bool ativo, string icone, string corIcone);

        TipoTelefone Editar(int idTipoTelefone, String descricao, bool tipoTelefoneAtivo, string icone, string corIcone);

        bool Excluir(int idTipoTelefone);
    }
}
