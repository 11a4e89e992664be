/*
 * Declares bulk inclusion and editing of public-body entries for a legal person from a list of API
 * DTOs, each reporting success as a bool.
 */
using MelbeTro.Domain.DTO.API;
using System.Collections.Generic;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IPessoaOrgaoPublicoAppService
    {
        bool Incluir(long pessoaJuridicaId, List<PessoaOrgaoPublico> pessoaOrgaoPublico);
        bool Editar(long pessoaJuridicaId, List<PessoaOrgaoPublico> pessoaOrgaoPublico);
    }
}
