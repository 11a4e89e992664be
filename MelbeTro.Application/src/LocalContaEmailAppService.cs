/*
 * Lists, creates, edits and deletes the e-mail accounts of a location, each linked to an e-mail
 * provider. Reads run raw SQL through a RepositoryBase built on a new MelbeTroContext. Writes go
 * through ContasEmailLocalRepository and commit after each saved row. Incluir and Editar take a
 * dynamic payload: its finalidade entries, keys 1 to 5, become five purpose flags, and its
 * listaProvedores array is walked to create or update providers. Only entries marked
 * provedorUtilizado produce or change an account row. Every method opens its own context, so calls
 * share no state.
 */
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MelbeTro.Application
{
    public class LocalContaEmailAppService : ILocalContaEmailAppService
    {
        /// <summary>
        /// Returns every account of location codigoLocal, each joined with its provider name.
        /// </summary>
        public IQueryable<LocalContaEmailDTO> Listar(long codigoLocal, string filtro = null)
        {
            RepositoryBase<LocalContaEmailDTO> localContaEmailRepository = new RepositoryBase<LocalContaEmailDTO>(new MelbeTroContext());

            var parametros = new List<object>();

            // codigoLocal is the first parameter, which the {0} in the query refers to.
            parametros.Add(codigoLocal);

            string comando = @"select ContasEmailLocal.cel_id, ContasEmailLocal.cel_enderecoemail, ContasEmailLocal.cel_vencimentoparcela, ContasEmailLocal.cel_cobranca, ContasEmailLocal.cel_nfe,
                           ContasEmailLocal.cel_boleto, ContasEmailLocal.cel_promocao, ContasEmailLocal.cel_ativo, ProvedorEmail.pem_nomeprovedor
                           from ContasEmailLocal
                           inner join ProvedorEmail on(ProvedorEmail.pem_id = ContasEmailLocal.pem_id) 
                           where ContasEmailLocal.loc_id = {0}";

            List<LocalContaEmailDTO> listaDto = new List<LocalContaEmailDTO>();

            // The rows are copied into a list, so the AsQueryable at the end works over memory
            // rather than the database.
            foreach (var item in localContaEmailRepository.ComandoSql(comando, parametros))
            {
                LocalContaEmailDTO obj = new LocalContaEmailDTO();
                obj = item;

                listaDto.Add(obj);
            }

            return listaDto.AsQueryable();
        }

        /// <summary>
        /// Returns a one-element sequence. Its DTO carries the providers available to the location,
        /// both the location's own and the global ones (loc_id null), with the provider of account
        /// codigoEmail flagged.
        /// </summary>
        public IQueryable<LocalContaEmailDTO> ListarProvedoresEmail(long codigoLocal, long? codigoEmail, string filtro = null)
        {
            var parametros = new List<object>();
            parametros.Add(codigoLocal);
            parametros.Add("%" + filtro + "%");

            RepositoryBase<LocalContaEmailDTO> localContaEmailRepository = new RepositoryBase<LocalContaEmailDTO>(new MelbeTroContext());

            string comando = @"select ContasEmailLocal.cel_id, ContasEmailLocal.loc_id, ContasEmailLocal.pem_id, ContasEmailLocal.cel_enderecoemail, ContasEmailLocal.cel_senha, 
                           ContasEmailLocal.cel_usuario, ContasEmailLocal.cel_vencimentoparcela, ContasEmailLocal.cel_cobranca, ContasEmailLocal.cel_nfe, 
                           ContasEmailLocal.cel_boleto, ContasEmailLocal.cel_promocao, ContasEmailLocal.cel_ativo, ProvedorEmail.pem_id, ProvedorEmail.pem_nomeprovedor 
                           from ContasEmailLocal 
                           inner join ProvedorEmail on(ProvedorEmail.pem_id = ContasEmailLocal.pem_id) 
                           where ContasEmailLocal.loc_id = {0}";


            // A null codigoEmail converts to an empty string. The account condition is appended
            // only when TextoHelper.RetornaNumeros returns a non-empty string for the id's text.
            if (!string.IsNullOrEmpty(TextoHelper.RetornaNumeros(codigoEmail.ToString())))
                comando += " and ContasEmailLocal.cel_id = " + codigoEmail;

            // Aqui inserimos as contas de emails para o local
            var listaDto = new List<LocalContaEmailDTO>();

            // ToList reads the accounts once, because they are scanned again for every provider in
            // the loop below.
            var listaEmailsUtilizados = localContaEmailRepository.ComandoSql(comando, parametros).ToList();

            // Aqui fazemos o select que gera os provedores na lista de provedores disponíveis
            RepositoryBase<ProvedorEmailDTO> provedorEmailRepository = new RepositoryBase<ProvedorEmailDTO>(new MelbeTroContext());

            // This query reuses parametros, so {0} is again codigoLocal.
            string comandoProvedores = @"select ProvedorEmail.pem_id, ProvedorEmail.loc_id, ProvedorEmail.pem_nomeprovedor, ProvedorEmail.pem_enderecoservidor, 
                                   pem_portaservidor, pem_utilizassl, pem_linkajuda 
                                   from ProvedorEmail 
                                   where (ProvedorEmail.loc_id = {0} or ProvedorEmail.loc_id is null)";

            // This is the DTO that is returned. The inner loop replaces it with each account in
            // turn. If no account is found, it stays this empty DTO.
            LocalContaEmailDTO localContaEmail = new LocalContaEmailDTO();

            foreach (ProvedorEmailDTO provedor in provedorEmailRepository.ComandoSql(comandoProvedores, parametros))
            {
                foreach (var emailUtilizado in listaEmailsUtilizados)
                {
                    localContaEmail = emailUtilizado;

                    // A provider is flagged only when it belongs to the account whose cel_id
                    // equals codigoEmail. If codigoEmail is null, the lifted comparison is false
                    // and nothing is flagged.
                    if (codigoEmail == emailUtilizado.cel_id && emailUtilizado.pem_id == provedor.pem_id)
                        provedor.provedorUtilizado = true; // Esse provedor deve ser selecionado.
                }

                // The inner loop always ends on the last entry of listaEmailsUtilizados, so every
                // provider is added to that account's Provedores list.
                localContaEmail.Provedores.Add(provedor);
            }

            listaDto.Add(localContaEmail);

            return listaDto.AsQueryable();
        }

        /// <summary>
        /// Creates an account from a dynamic payload. Returns null when no provider entry is
        /// flagged. If several entries are flagged, a row is inserted and committed for each, and
        /// the last one is returned.
        /// </summary>
        public ContasEmailLocal Incluir(dynamic contaEmail)
        {
            ContasEmailLocalRepository emailLocalRepository = new ContasEmailLocalRepository(new MelbeTroContext());

            bool finalidadeBoleto = false;
            bool finalidadeCobranca = false;
            bool finalidadeNFe = false;
            bool finalidadeBoletoFatura = false;
            bool finalidadePromocao = false;

            // Each key sets one flag; other keys are ignored and repeated keys change nothing. For
            // example, keys 1 and 5 give finalidadeBoleto and finalidadePromocao true and the rest
            // false.
            foreach (var finalidade in contaEmail.finalidade)
            {
                if (finalidade.key == 1)
                    finalidadeBoleto = true;

                if (finalidade.key == 2)
                    finalidadeCobranca = true;

                if (finalidade.key == 3)
                    finalidadeNFe = true;

                if (finalidade.key == 4)
                    finalidadeBoletoFatura = true;

                if (finalidade.key == 5)
                    finalidadePromocao = true;
            }

            var provedorEmailAppService = new ProvedorEmailAppService();

            long codigoProvedor;
            ContasEmailLocal contasEmailLocal = null;

            foreach (var provedor in contaEmail.listaProvedores)
            {
                // A provider is saved only when neither the payload nor this entry has a pem_id,
                // and its new pem_id is then used. This happens for every such entry, flagged or
                // not.
                if (!((long?)contaEmail.pem_id).HasValue && provedor.pem_id == null)
                {
                    codigoProvedor = provedorEmailAppService.Incluir(
                    (long)contaEmail.loc_id,
                    (string)provedor.pem_nomeprovedor,
                    (string)provedor.pem_enderecoservidor,
                    (int)provedor.pem_portaservidor,
                    (bool)provedor.pem_utilizassl,
                    (string)provedor.pem_linkajuda).pem_id;
                }
                else
                {
                    // The payload's pem_id takes precedence over the entry's own. The entry's
                    // pem_id is read only when the payload has none.
                    codigoProvedor = (long?)contaEmail.pem_id ?? (long)provedor.pem_id;
                }

                if (provedor.provedorUtilizado == true)
                {
                    contasEmailLocal = new ContasEmailLocal(
                                    (long)contaEmail.loc_id,
                                    codigoProvedor,
                                    (string)contaEmail.cel_enderecoemail,
                                    (string)contaEmail.cel_usuario,
                                    (string)contaEmail.cel_senha,
                                    finalidadeBoleto,
                                    finalidadeCobranca,
                                    finalidadeNFe,
                                    finalidadeBoletoFatura,
                                    finalidadePromocao,
                                    (bool)contaEmail.cel_ativo);

                    emailLocalRepository.Inserir(contasEmailLocal);
                    // Committing inside the loop makes each flagged entry's row persist on its
                    // own.
                    emailLocalRepository.Commit();
                }
            }

            return contasEmailLocal;
        }

        /// <summary>
        /// Updates the existing account contaEmail.cel_id, creating or updating providers along the
        /// way. Returns the last account saved, or null when no entry is flagged.
        /// </summary>
        public ContasEmailLocal Editar(dynamic contaEmail)
        {
            ContasEmailLocalRepository emailLocalRepository = new ContasEmailLocalRepository(new MelbeTroContext());

            bool finalidadeBoleto = false;
            bool finalidadeCobranca = false;
            bool finalidadeNFe = false;
            bool finalidadeBoletoFatura = false;
            bool finalidadePromocao = false;

            foreach (var finalidade in contaEmail.finalidade)
            {
                if (finalidade.key == 1)
                    finalidadeBoleto = true;

                if (finalidade.key == 2)
                    finalidadeCobranca = true;

                if (finalidade.key == 3)
                    finalidadeNFe = true;

                if (finalidade.key == 4)
                    finalidadeBoletoFatura = true;

                if (finalidade.key == 5)
                    finalidadePromocao = true;
            }

            ProvedorEmailRepository provedorEmailRepository = new ProvedorEmailRepository(new MelbeTroContext());

            var provedorEmailAppService = new ProvedorEmailAppService();

            ProvedorEmail provedorEmail = null;
            ContasEmailLocal contasEmailLocal = null;

            foreach (var provedor in contaEmail.listaProvedores)
            {
                // The check runs once per provider entry. An empty listaProvedores therefore never
                // reaches it and returns null without saving.
                if (contaEmail.loc_id == null)
                {
                    throw new ArgumentException("Você não tem permissão para editar esse registro!");
                }

                // Providers are saved only for entries that carry loc_id. Entries without pem_id
                // are created, and those with pem_id are updated when found.
                if (provedor.loc_id != null)
                {
                    if (provedor.pem_id == null)
                    {
                        // Aqui salvamos os provedores na tabela de provedores
                        provedorEmail = provedorEmailAppService.Incluir(
                        (long)provedor.loc_id,
                        (string)provedor.pem_nomeprovedor,
                        (string)provedor.pem_enderecoservidor,
                        (int)provedor.pem_portaservidor,
                        (bool)provedor.pem_utilizassl,
                        (string)provedor.pem_linkajuda);
                    }
                    else
                    {
                        // If no provider has this id, provedorEmail becomes null and the entry is
                        // left unchanged.
                        provedorEmail = provedorEmailRepository.BuscarPorId((long)provedor.pem_id);

                        if (provedorEmail != null)
                        {
                            // Aqui salvamos os provedores na tabela de provedores
                            provedorEmail = provedorEmailAppService.Editar(
                            provedorEmail.pem_id,
                            (long)provedor.loc_id,
                            (string)provedor.pem_nomeprovedor,
                            (string)provedor.pem_enderecoservidor,
                            (int)provedor.pem_portaservidor,
                            (bool)provedor.pem_utilizassl);
                        }
                    }
                }

                if (provedor.provedorUtilizado == true)
                {
                    // The account is reloaded by cel_id for each flagged entry before its fields
                    // are overwritten from the payload.
                    contasEmailLocal = emailLocalRepository.BuscarPorId((long)contaEmail.cel_id);

                    contasEmailLocal.SetCel_EnderecoEmail((string)contaEmail.cel_enderecoemail);
                    contasEmailLocal.SetCel_Senha((string)contaEmail.cel_senha);
                    contasEmailLocal.SetCel_Usuario((string)contaEmail.cel_usuario);
                    contasEmailLocal.SetLoc_id((long)contaEmail.loc_id);
                    // The entry's own pem_id is used first. Otherwise the id comes from
                    // provedorEmail, which holds the provider most recently created or loaded,
                    // possibly by an earlier iteration.
                    contasEmailLocal.SetPem_id(provedor.pem_id != null ? (long)provedor.pem_id : provedorEmail.pem_id);
                    // Key 1 sets cel_vencimentoparcela and key 4 sets cel_boleto. Keys 2, 3 and 5
                    // set cobranca, nfe and promocao.
                    contasEmailLocal.SetCel_VencimentoParcela(finalidadeBoleto);
                    contasEmailLocal.SetCel_Promocao(finalidadePromocao);
                    contasEmailLocal.SetCel_Nfe(finalidadeNFe);
                    contasEmailLocal.SetCel_Cobranca(finalidadeCobranca);
                    contasEmailLocal.SetCel_Boleto(finalidadeBoletoFatura);
                    contasEmailLocal.SetCel_ativo((bool)contaEmail.cel_ativo);

                    emailLocalRepository.Editar(contasEmailLocal);
                    emailLocalRepository.Commit();
                }
            }

            return contasEmailLocal;
        }

        /// <summary>
        /// Loads the account by id, deletes it and commits. Returns true whenever no exception is
        /// thrown.
        /// </summary>
        public bool Excluir(long codigoEmail)
        {
            ContasEmailLocalRepository emailLocalRepository = new ContasEmailLocalRepository(new MelbeTroContext());
            ContasEmailLocal contaEmail = emailLocalRepository.BuscarPorId(codigoEmail);

            emailLocalRepository.Deletar(contaEmail);

            emailLocalRepository.Commit();

            return true;
        }
    }
}
