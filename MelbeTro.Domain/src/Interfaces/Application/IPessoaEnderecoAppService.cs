/*
 * Declares person address management: lookup, create and edit from explicit fields, deletion, a
 * DTO listing, and a second Incluir that takes the API DTO. Entities and DTO.API both define
 * PessoaEndereco, so each use is written qualified.
 */
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.DTO.API;
using MelbeTro.Domain.Entities;
using System.Linq;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IPessoaEnderecoAppService
    {
        Entities.PessoaEndereco Buscar(long idPessoa);
        /// <summary>
        /// The number, latitude and longitude all pass as consecutive strings, so a positional call
        /// that mixes them up still compiles. Editar keeps the same order after the record id.
        /// </summary>
        Entities.PessoaEndereco Incluir(int idTipoEndereco, long idPessoa, int idLogradouroCidade, string complementoEndereco,
                                string localReferencia, bool enderecoAtivo, bool enderecoPrincipal, string numeroEndereco,
                                string latitudeEndereco, string longitudeEndereco);
        Entities.PessoaEndereco Editar(long idPessoaEndereco, int idTipoEndereco, long idPessoa, int idLogradouroCidade, string complementoEndereco,
                                string localReferencia, bool enderecoAtivo, bool enderecoPrincipal, string numeroEndereco,
                                string latitudeEndereco, string longitudeEndereco);
        void Excluir(long idPessoaEndereco);
        IQueryable<PessoaEnderecoDTO> ListaEndereco(long idPessoa);
        Entities.PessoaEndereco Incluir(DTO.API.PessoaEndereco pessoaEndereco);
    }
}
