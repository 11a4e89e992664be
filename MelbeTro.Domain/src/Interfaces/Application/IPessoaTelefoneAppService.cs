/*
 * Declares the application contract for a person's phone records: fetch by id, add, edit, delete,
 * and list a person's phones as DTOs. Writes return the entity.
 */
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.Entities;
using System.Linq;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IPessoaTelefoneAppService
    {
        PessoaTelefone Buscar(long idPessoaTelefone);
        PessoaTelefone Incluir(long codigoPessoa, int idTipoTelefone, string numeroTelefone, string ramalTelefone, bool telefonePrincipal, string observacaoTelefone, bool telefoneAtivo);
        PessoaTelefone Editar(long idPessoaTelefone, long codigoPessoa, int idTipoTelefone, string numeroTelefone, string ramalTelefone, bool telefonePrincipal, string observacaoTelefone, bool telefoneAtivo);
        void Excluir(long idPessoaTelefone);
        /// <summary>
        /// apenasAtivos defaults to false, and the IQueryable result can still be composed or paged
        /// before it runs.
        /// </summary>
        IQueryable<PessoaTelefoneDTO> ListaTelefone(long idPessoa, bool apenasAtivos = false);
        /// <summary>
        /// Dynamic overload whose members are bound only at run time.
        /// </summary>
        PessoaTelefone Incluir(dynamic pessoaTelefone);
        PessoaTelefone IncluirTelefonePDV(dynamic telefone);
    }
}
