/*
 * Contract for stock sectors within a warehouse (aes_id) and a local: list as DTOs or as active
 * entities, add, edit, delete, and search by description.
 */
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.Entities;
using System.Linq;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface ISetorEstoqueAppService
    {
        IQueryable<SetorEstoqueDTO> ListarPorArmazem(long codigoLocal, long aes_id);

        IQueryable<SetorEstoque> ListarAtivos(long codigoLocal, long aes_id);

        SetorEstoque Incluir(DTO.API.SetorEstoque data);

        SetorEstoque Editar(DTO.API.SetorEstoque data);

        bool Excluir(long codigoLocal, long ses_id);

        IQueryable<SetorEstoque> BuscarSetorEstoque(long codigoLocal, string ses_descricao);
    }
}
