/*
 * Declares nationality records for a natural person: lookup, create, edit and delete, with the
 * country given as an int id and an optional entry date.
 */
using MelbeTro.Domain.Entities;
using System;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IPessoaNacionalidadeAppService
    {
        PessoaNacionalidade Buscar(long idPessoaFisica);
        PessoaNacionalidade Incluir(int idPais, long idPessoaFisica, DateTime? dataEntradaPais, string observacao, bool naturalizadoBrasil);
        PessoaNacionalidade Editar(long idPessoaNacionalidade, int idPais, long idPessoaFisica, DateTime? dataEntradaPais, string observacao, bool naturalizadoBrasil);
        void Excluir(long idPessoaNacionalidade);

    }
}
