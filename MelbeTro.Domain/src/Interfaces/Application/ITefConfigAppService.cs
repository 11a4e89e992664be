/*
 * Contract for TEF configurations: add and edit from TefConfigDTO, delete by code, and list per
 * local with an optional filter.
 */
using MelbeTro.Domain.DTO.API;
using MelbeTro.Domain.Entities;
using System.Linq;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface ITefConfigAppService
    {
        TefConfig Incluir(TefConfigDTO tef);

        TefConfig Editar(TefConfigDTO tef);

        bool Excluir(long codigoTef);

        IQueryable<TefConfig> Listar(long codigoLocal, string filtro = null);
    }
}
