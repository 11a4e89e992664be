/*
 * Contract for retention tables: add per company, edit, delete by int id, and list per company
 * with an optional filter.
 */
using MelbeTro.Domain.Entities;
using System.Linq;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface ITabelaRetencaoAppService
    {
        TabelaRetencao Incluir(int codigoEmpresa, DTO.API.TabelaRetencao ret);

        TabelaRetencao Editar(DTO.API.TabelaRetencao ret);

        bool Excluir(int id);

        IQueryable<TabelaRetencao> Listar(int codigoEmpresa, string filtro = null);
    }
}
