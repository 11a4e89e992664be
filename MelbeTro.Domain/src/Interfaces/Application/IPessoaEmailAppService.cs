/*
 * Declares person e-mail management. The address is passed as an Email value object, alongside one
 * bool per kind of message.
 */
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.ValueObjects;
using System.Collections.Generic;
using System.Linq;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IPessoaEmailAppService
    {
        PessoaEmail Buscar(long idPessoa);
        /// <summary>
        /// The seven trailing bools share one type and are positional, so swapping two of them
        /// compiles without error. Editar repeats the same order after the record id.
        /// </summary>
        PessoaEmail Incluir(long codigoPessoa, Email emailPessoa, bool enviarNfe, bool enviarBoleto,
                                bool enviarPromocao, bool enviarCobranca, bool enviarVencParcela, bool emailPrincipal, bool emailAtivo);
        PessoaEmail Editar(long idPessoaEmail, long codigoPessoa, Email emailPessoa, bool enviarNfe, bool enviarBoleto,
                                bool enviarPromocao, bool enviarCobranca, bool enviarVencParcela, bool emailPrincipal, bool emailAtivo);
        void Excluir(long idPessoaEmail);
        IQueryable<PessoaEmailDTO> ListaEmail(long idPessoa);
        PessoaEmail Incluir(dynamic pessoaEmail);
        /// <summary>
        /// Returns a materialized List, unlike ListaEmail's IQueryable.
        /// </summary>
        List<PessoaEmailDTO> ListaEmailNFE(long idPessoa);
    }
}
