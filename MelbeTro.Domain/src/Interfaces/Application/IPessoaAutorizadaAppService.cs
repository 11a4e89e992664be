/*
 * Declares authorized-person management for one client id: listing, create and edit from dynamic
 * payloads, inactivation that returns the entity, and deletion that returns a bool.
 */
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.Entities;
using System.Linq;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IPessoaAutorizadaAppService
    {
        IQueryable<ListaPessoaAutorizadaDTO> ListarTodas(long cli_id);
        PessoaAutorizada Incluir(dynamic dados);
        PessoaAutorizada Editar(dynamic dados);
        PessoaAutorizada Inativar(long pea_id);
        bool Excluir(long pea_id);
    }
}
