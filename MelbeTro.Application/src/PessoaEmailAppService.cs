/*
 * Manages the stored e-mail addresses of a person: looking one up, creating, editing, deleting,
 * listing the active ones, picking the ones for invoices, and replacing the whole set. Each method
 * builds its own PessoaEmailRepository over a new MelbeTroContext, so no state or tracked entities
 * are shared between calls. Writes are staged on the repository and saved by one Commit at the end
 * of the method. Listing methods copy entities into PessoaEmailDTO objects, turning the Email
 * value object into its Endereco string.
 */
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.DTO.API;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Domain.ValueObjects;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace MelbeTro.Application
{
    public class PessoaEmailAppService : IPessoaEmailAppService
    {
        public Domain.Entities.PessoaEmail Buscar(long idPessoaEmail)
        {
            var repositorioPessoaEmail = new PessoaEmailRepository(new MelbeTroContext());
            return repositorioPessoaEmail.BuscarPorId(idPessoaEmail);
        }

        /// <summary>
        /// Builds the entity from the given flags exactly as passed, with no change to other
        /// addresses of the same person, then inserts and commits it.
        /// </summary>
        public Domain.Entities.PessoaEmail Incluir(long codigoPessoa, Domain.ValueObjects.Email emailPessoa, bool enviarNfe,
                                bool enviarBoleto, bool enviarPromocao, bool enviarCobranca, bool enviarVencParcela, bool emailPrincipal, bool emailAtivo)
        {
            var repositorioPessoaEmail = new PessoaEmailRepository(new MelbeTroContext());
            var pessoaEmail = new Domain.Entities.PessoaEmail(codigoPessoa, emailPessoa, enviarNfe, enviarBoleto, enviarPromocao, enviarCobranca, enviarVencParcela, emailPrincipal, emailAtivo);
            repositorioPessoaEmail.Inserir(pessoaEmail);
            repositorioPessoaEmail.Commit();

            return pessoaEmail;
        }

        public Domain.Entities.PessoaEmail Editar(long idPessoaEmail, long codigoPessoa, Domain.ValueObjects.Email emailPessoa,
                                                    bool enviarNfe, bool enviarBoleto, bool enviarPromocao, bool enviarCobranca, bool enviarVencParcela, bool emailPrincipal, bool emailAtivo)
        {
            var repositorioPessoaEmail = new PessoaEmailRepository(new MelbeTroContext());
            // The entity is loaded through this method's own context, so the setters below change
            // a tracked instance that Editar and Commit then save.
            var pessoaEmail = repositorioPessoaEmail.BuscarPorId(idPessoaEmail);
            pessoaEmail.SetPes_id(codigoPessoa);
            pessoaEmail.SetPem_email(emailPessoa);
            pessoaEmail.SetPem_enviarNfe(enviarNfe);
            pessoaEmail.SetPem_enviarBoleto(enviarBoleto);
            pessoaEmail.SetPem_enviarPromocao(enviarPromocao);
            pessoaEmail.SetPem_enviarCobranca(enviarCobranca);
            pessoaEmail.SetPem_enviarVencParcela(enviarVencParcela);
            pessoaEmail.SetPem_emailPrincipal(emailPrincipal);
            pessoaEmail.SetPem_ativo(emailAtivo);
            // Every field, including the owning person, is overwritten from the arguments; callers
            // must pass the current value for anything they do not mean to change.
            repositorioPessoaEmail.Editar(pessoaEmail);
            repositorioPessoaEmail.Commit();

            return pessoaEmail;
        }

        public void Excluir(long idPessoaEmail)
        {
            var repositorioPessoaEmail = new PessoaEmailRepository(new MelbeTroContext());
            var pessoaEmail = repositorioPessoaEmail.BuscarPorId(idPessoaEmail);
            repositorioPessoaEmail.Deletar(pessoaEmail);
            repositorioPessoaEmail.Commit();
        }

        /// <summary>
        /// Returns only active addresses of the person. The results are copied into a list before
        /// AsQueryable, so any further query by the caller runs in memory, not against the
        /// database.
        /// </summary>
        public IQueryable<PessoaEmailDTO> ListaEmail(long idPessoa)
        {
            var repositorioPessoaEmail = new PessoaEmailRepository(new MelbeTroContext());

            var pessoaEmail = repositorioPessoaEmail.Consultar(e => e.pes_id == idPessoa && e.pem_ativo == true);

            List<PessoaEmailDTO> listaPessoas = new List<PessoaEmailDTO>();
            foreach (Domain.Entities.PessoaEmail item in pessoaEmail)
            {
                PessoaEmailDTO pessoaEmailDTO = new PessoaEmailDTO();
                // pes_id is taken from the argument rather than the entity; the filter above makes
                // them equal.
                pessoaEmailDTO.pes_id = idPessoa;
                pessoaEmailDTO.pem_ativo = item.pem_ativo;
                pessoaEmailDTO.pem_email = item.pem_email.Endereco;
                pessoaEmailDTO.pem_emailprincipal = item.pem_emailprincipal;
                pessoaEmailDTO.pem_enviarboleto = item.pem_enviarboleto;
                // The entity's cobranca flag is exposed under the DTO name
                // pem_enviarcartacobranca.
                pessoaEmailDTO.pem_enviarcartacobranca = item.pem_enviarcobranca;
                pessoaEmailDTO.pem_enviarnfe = item.pem_enviarnfe;
                pessoaEmailDTO.pem_enviarpromocao = item.pem_enviarpromocao;
                pessoaEmailDTO.pem_enviarvencparcela = item.pem_enviarvencparcela;
                pessoaEmailDTO.pem_id = item.pem_id;
                listaPessoas.Add(pessoaEmailDTO);
            }

            return listaPessoas.AsQueryable();
        }

        /// <summary>
        /// Takes a loosely typed object; each member read below is bound at run time, so a missing
        /// member or a value that cannot be cast raises a binder exception before anything is
        /// committed.
        /// </summary>
        public Domain.Entities.PessoaEmail Incluir(dynamic email)
        {
            var repositorioPessoaEmail = new PessoaEmailRepository(new MelbeTroContext());
            long codigoPessoa = (long)email.pes_id;

            // Clears the principal flag on every existing address of the person, active or not, so
            // the new address becomes the only principal one; these edits are saved by the same
            // Commit as the insert.
            foreach (var emailAtual in repositorioPessoaEmail.Consultar(n => n.pes_id == codigoPessoa))
            {
                emailAtual.SetPem_emailPrincipal(false);
                repositorioPessoaEmail.Editar(emailAtual);
            }

            Domain.ValueObjects.Email pem_email = new Domain.ValueObjects.Email((string)email.pem_email);
            var pes_id = codigoPessoa;
            Domain.ValueObjects.Email emailPessoa = pem_email;
            bool enviarNfe = (bool)email.pem_enviarnfe;
            bool enviarBoleto = (bool)email.pem_enviarboleto;
            bool enviarPromocao = (bool)email.pem_enviarpromocao;
            bool enviarCobranca = (bool)email.pem_enviarcartacobranca;
            bool enviarVencParcela = (bool)email.pem_enviarvencparcela;
            // The dynamic input's own principal and active values are not read; a new address from
            // this path is always principal and active.
            bool emailPrincipal = true;
            bool emailAtivo = true;

            var pessoaEmail = new Domain.Entities.PessoaEmail(pes_id, emailPessoa, enviarNfe, enviarBoleto, enviarPromocao, enviarCobranca, enviarVencParcela, emailPrincipal, emailAtivo);
            
            repositorioPessoaEmail.Inserir(pessoaEmail);
            repositorioPessoaEmail.Commit();

            return pessoaEmail;
        }

        /// <summary>
        /// Picks the addresses to receive invoices. For example, a person with two active
        /// addresses, neither flagged for NFe and one marked principal, gets just the principal
        /// one; with no active principal address the result is empty.
        /// </summary>
        public List<PessoaEmailDTO> ListaEmailNFE(long idPessoa)
        {
            var repositorioPessoaEmail = new PessoaEmailRepository(new MelbeTroContext());

            IEnumerable<Domain.Entities.PessoaEmail> pessoaEmail = repositorioPessoaEmail.Consultar(e => e.pes_id == idPessoa && e.pem_ativo == true && e.pem_enviarnfe == true);
            // The fallback replaces the first result rather than adding to it, so flagged
            // addresses and principal addresses are never mixed.
            if (pessoaEmail.Count() == 0)
            {
                pessoaEmail = repositorioPessoaEmail.Consultar(e => e.pes_id == idPessoa && e.pem_ativo == true && e.pem_emailprincipal == true);
            }

            List<PessoaEmailDTO> listaPessoas = new List<PessoaEmailDTO>();
            foreach (Domain.Entities.PessoaEmail item in pessoaEmail)
            {
                PessoaEmailDTO pessoaEmailDTO = new PessoaEmailDTO();
                pessoaEmailDTO.pes_id = idPessoa;
                pessoaEmailDTO.pem_ativo = item.pem_ativo;
                pessoaEmailDTO.pem_email = item.pem_email.Endereco;
                pessoaEmailDTO.pem_emailprincipal = item.pem_emailprincipal;
                pessoaEmailDTO.pem_enviarboleto = item.pem_enviarboleto;
                pessoaEmailDTO.pem_enviarcartacobranca = item.pem_enviarcobranca;
                pessoaEmailDTO.pem_enviarnfe = item.pem_enviarnfe;
                pessoaEmailDTO.pem_enviarpromocao = item.pem_enviarpromocao;
                pessoaEmailDTO.pem_enviarvencparcela = item.pem_enviarvencparcela;
                pessoaEmailDTO.pem_id = item.pem_id;
                listaPessoas.Add(pessoaEmailDTO);
            }

            return listaPessoas;
        }


        /// <summary>
        /// Replaces the person's full set of addresses, inactive ones included, with listaEmails;
        /// an empty list leaves the person with no addresses after the commit.
        /// </summary>
        public void IncluirEmail(long codPessoa, List<Domain.DTO.API.PessoaEmail> listaEmails)
        {
            var repositorioPessoaEmail = new PessoaEmailRepository(new MelbeTroContext());

            //  Primeiro verifica se a pessoa já possui emails inclusos.
            //  Se ela já possui, exclui esses emails e inclui os novos
            //  Caso não possua, apenas inclui as alterações

            var emails = repositorioPessoaEmail.Consultar(em => em.pes_id == codPessoa);
            // The old addresses are deleted by the same commit that saves the new ones, so if
            // building or saving a new address fails, nothing is changed and the contact keeps its
            // old addresses.
            if (emails.Count() > 0)
            {
                //  Deleta os emails da pessoa
                foreach (var email in emails)
                {
                    repositorioPessoaEmail.Deletar(email);
                }
            }

            //  Inclui os emails enviados
            foreach (var item in listaEmails)
            {
                var valueObEmail = new Domain.ValueObjects.Email(item.pem_email);
                // Constructor arguments are positional and map pem_enviarcartacobranca to the
                // entity's cobranca flag; unlike Incluir(dynamic), the principal and active values
                // come from each item, so several or no principal addresses can result.
                var emailPessoa = new Domain.Entities.PessoaEmail(codPessoa, valueObEmail, item.pem_enviarnfe, item.pem_enviarboleto, item.pem_enviarpromocao, item.pem_enviarcartacobranca, item.pem_enviarvencparcela, item.pem_emailprincipal,item.pem_ativo);
                repositorioPessoaEmail.Inserir(emailPessoa);
            }
            repositorioPessoaEmail.Commit();

        }

    }
}
