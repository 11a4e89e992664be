/*
 * Declares other-contact records per person: lookup, create, edit, delete and a listing. The using
 * alias Dados names PessoaOutroContatoDTO, so Listar yields those DTOs.
 */
using MelbeTro.Domain.Entities;
using System.Collections.Generic;
using Dados = MelbeTro.Domain.DTO.PessoaOutroContatoDTO;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IPessoaOutroContatoAppService
    {
        PessoaOutroContato Buscar(long pessoaId);
        PessoaOutroContato Incluir(long pessoaId, int tipoOutrosContatos, string outrosContatosDescricao, bool outrosContatosAtivoInativo);
        PessoaOutroContato Editar(long idOutroContatoPessoa, long pessoaId, int tipoOutrosContatos, string outrosContatosDescricao, bool outrosContatosAtivoInativo);
        void Excluir(long idOutroContatoPessoa);
        /// <summary>
        /// apenasAtivos defaults to false when the caller omits it.
        /// </summary>
        IEnumerable<Dados> Listar(long pessoaId, bool apenasAtivos = false);
    }
}
