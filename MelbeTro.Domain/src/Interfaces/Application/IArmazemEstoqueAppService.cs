/*
 * Stock warehouse service per location: list, add and edit from API DTOs, and delete.
 */
using MelbeTro.Domain.Entities;
using System.Collections.Generic;
using System.Linq;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IArmazemEstoqueAppService
    {
        IQueryable<ArmazemEstoque> ListarTodas(long loc_id, string filtro = null, bool apenasAtivos = false);
        ArmazemEstoque Incluir(DTO.API.ArmazemEstoque data);
        ArmazemEstoque Editar(DTO.API.ArmazemEstoque data);
        bool Excluir(long codigoLocal, long aes_id);
        /// <summary>
        /// Returns IEnumerable rather than IQueryable like ListarTodas, so any further LINQ filters
        /// run in memory.
        /// </summary>
        IEnumerable<ArmazemEstoque> BuscarArmazemEstoque(long codigoLocal, string aes_descricao);
    }
}
