/*
 * Replaces all public-agency records of one legal person with a supplied list. Incluir and Editar
 * run the same steps: delete every stored row for pessoaJuridicaId and commit, then build an
 * entity for each item and commit after each insert. An empty list therefore removes all rows and
 * adds none, and the method still returns true.
 */
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Domain.ValueObjects;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MelbeTro.Application
{
    public class PessoaOrgaoPublicoAppService : IPessoaOrgaoPublicoAppService
    {
        public Boolean Incluir(long pessoaJuridicaId, List<Domain.DTO.API.PessoaOrgaoPublico> pessoaOrgaoPublico)
        {

            var db = new PessoaOrgaoPublicoRepository(new MelbeTroContext());
            var valor = db.Consultar(op => op.pej_id == pessoaJuridicaId);

            // Count() runs its own query, and deletion and its commit happen only when rows exist.
            // The deletes are committed before any insert, so if the later loop throws, the old
            // rows stay removed and only items already inserted remain.
            if (valor.Count() > 0)
            {
                foreach (var item in valor)
                {
                    db.Deletar(item);
                }
                db.Commit();
            }

            foreach (var item in pessoaOrgaoPublico)
            {
                // Email and CEP are wrapped as value objects from the raw strings. If either
                // constructor throws, the loop stops before this item is inserted.
                var email = new Email(item.pop_email);
                var cep = new CEP(item.pop_cep);

                var incluir = new PessoaOrgaoPublico(pessoaJuridicaId, 
                    item.pop_nome,
                    item.pop_observacao, 
                    item.pop_ativo, 
                    item.pop_telefone, 
                    email, 
                    cep, 
                    item.pop_endereco, 
                    item.pop_bairro, 
                    item.pop_complemento, 
                    item.pop_localreferencia,
                    item.pop_numero,
                    item.pop_longitude, 
                    item.pop_latitude);

                db.Inserir(incluir);
                // Committing inside the loop persists each item separately.
                db.Commit();
            }
            return true;
        }

        /// <summary>
        /// Editing uses the same delete-all-then-insert steps as Incluir rather than updating rows
        /// in place. Record identities are therefore not kept across an edit.
        /// </summary>
        public Boolean Editar(long pessoaJuridicaId, List<Domain.DTO.API.PessoaOrgaoPublico> pessoaOrgaoPublico)
        {
            var db = new PessoaOrgaoPublicoRepository(new MelbeTroContext());
            var valor = db.Consultar(op => op.pej_id == pessoaJuridicaId);

            if(valor.Count() > 0)
            {
                foreach (var item in valor)
                {
                    db.Deletar(item);
                }
                db.Commit();
            }

            foreach (var item in pessoaOrgaoPublico)
            {
                var email = new Email(item.pop_email);
                var cep = new CEP(item.pop_cep);

                var incluir = new PessoaOrgaoPublico(pessoaJuridicaId,
                    item.pop_nome,
                    item.pop_observacao,
                    item.pop_ativo,
                    item.pop_telefone,
                    email,
                    cep,
                    item.pop_endereco,
                    item.pop_bairro,
                    item.pop_complemento,
                    item.pop_localreferencia,
                    item.pop_numero,
                    item.pop_longitude,
                    item.pop_latitude);

                db.Inserir(incluir);
                db.Commit();
            }
            return true;
        }
    }
}
