/*
 * Keeps a customer's phone numbers (ClienteTelefone rows) in the local database. It offers a bulk
 * upsert from DTOs, a full sync that updates, recreates and deletes rows, a JSON listing, deletion
 * of all of a customer's phones, and a single insert that can also queue the phone for sending to
 * the server through SincronizaDadosAppService. Numbers are reduced to digits by RetornaNumeros
 * when rows are created from DTOs, but are stored as sent when existing rows are updated and in
 * IncluirTelefoneCondicional.
 */
using Newtonsoft.Json;
using MelbeTro.Data.Local;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Data.Local.Repositorios;
using MelbeTro.Helpers;
using MelbeTro.PDV.Desktop.DTO;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MelbeTro.PDV.Desktop.AppServices
{
    public class ClienteTelefoneAppService
    {
        private RepositorioBase<ClienteTelefone> repositorio = new RepositorioBase<ClienteTelefone>(new BancoDados());

        /// <summary>
        /// Upserts one row per DTO, carrying the DTO's psc_id onto the entity; an empty list
        /// changes nothing, and the method always returns true.
        /// </summary>
        public bool Incluir(int codigoCliente, List<ClienteTelefoneDTO> dados)
        {
            foreach (ClienteTelefoneDTO item in dados)
            {
                repositorio.IncluirOuEditar(new ClienteTelefone(codigoCliente, item.tpt_id, item.psc_numero.RetornaNumeros(),
                                                                item.psc_ramal, item.psc_principal, item.psc_observacao, item.psc_whatsapp) { psc_id = item.psc_id });
            }
            return true;
        }

        /// <summary>
        /// Syncs the stored phones with the list sent: updates rows whose psc_id is stored, recreates
        /// the rest, and deletes stored phones whose Id is not in the list.
        /// </summary>
        public bool EditarTelefone(int codigoCliente, List<ClienteTelefoneDTO> dados)
        {
            // The stored phones are read before the loop, so rows inserted during the loop are
            // never candidates for the deletion pass at the end.
            var clienteTelefone = repositorio.Consultar<ClienteTelefone>(x => x.ClienteId == codigoCliente);
            var idsRecebidos = dados.Select(x => x.Id).ToList();
            foreach (ClienteTelefoneDTO item in dados)
            {
                // A null psc_id skips the lookup and goes straight to the recreate branch.
                var clienteTelefoneEncontrado = item.psc_id == null ? null : repositorio.Buscar(x => x.psc_id == item.psc_id);
                if(clienteTelefoneEncontrado != null)
                {
                    // Unlike new rows, the number is stored as sent, without stripping to digits.
                    clienteTelefoneEncontrado.psc_numero = item.psc_numero;
                    clienteTelefoneEncontrado.psc_whatsapp = item.psc_whatsapp;
                    clienteTelefoneEncontrado.psc_observacao = item.psc_observacao;
                    clienteTelefoneEncontrado.psc_principal = item.psc_principal;
                    clienteTelefoneEncontrado.psc_ramal = item.psc_ramal;
                    clienteTelefoneEncontrado.tpt_id = item.tpt_id;
                    repositorio.Editar(clienteTelefoneEncontrado);
                } else
                {
                    // A row without a stored psc_id is deleted and inserted again, so it gets a new local
                    // Id.
                    var clienteTelebone = repositorio.Buscar(x => x.Id == item.Id);
                    if(clienteTelebone != null)
                    {
                        repositorio.Deletar(clienteTelebone);
                    }
                    repositorio.IncluirOuEditar(new ClienteTelefone(codigoCliente, item.tpt_id, item.psc_numero.RetornaNumeros(),
                    item.psc_ramal, item.psc_principal, item.psc_observacao, item.psc_whatsapp));
                }
               
            }

            // Deletar telefones não enviados
            var telefonesParaRemover = clienteTelefone.Where(t => !idsRecebidos.Contains((int)t.Id)).ToList();
            foreach (var telefone in telefonesParaRemover)
            {
                repositorio.Deletar(telefone);
            }

            return true;
        }

        public string Buscar(int codigoCliente)
        {
            // A zero customer code returns an empty string rather than a JSON array.
            if(codigoCliente == 0)
            {
                return "";
            }
            string query = "SELECT * from ClienteTelefone where ClienteId = " + codigoCliente;
            return JsonConvert.SerializeObject(repositorio.ComandoSql(query));
        }

        public bool Excluir(int codigoCliente)
        {
            // Removes every phone of the customer with a raw SQL command; always returns true.
            string comandoExcluir = "DELETE from ClienteTelefone where ClienteId=" + codigoCliente;
            repositorio.ComandoSql(comandoExcluir);
            return true;
        }

        /// <summary>
        /// Inserts one phone exactly as sent. When veioCondicional is true, it also records a
        /// pending POST to PessoaTelefone/IncluirTelefonePDV with the DTO as JSON, keyed by the new
        /// local Id, and asks for it to be sent at once. entidade.Id.Value requires the insert to
        /// have filled Id.
        /// </summary>
        public bool IncluirTelefoneCondicional(int codigoCliente, ClienteTelefoneDTO dados, bool veioCondicional = false)
        {
            var entidade = new ClienteTelefone();

            entidade.ClienteId = codigoCliente;
            entidade.pes_id = dados.pes_id;
            entidade.psc_numero = dados.psc_numero;
            entidade.psc_observacao = dados.psc_observacao;
            entidade.psc_principal = dados.psc_principal;
            entidade.psc_ramal = dados.psc_ramal;
            entidade.tpt_id = dados.tpt_id;
            entidade.psc_whatsapp = dados.psc_whatsapp;
            repositorio.Incluir(entidade);

            if (veioCondicional)
            {
                SincronizaDadosAppService service = new SincronizaDadosAppService();

                string dadosJson = Newtonsoft.Json.JsonConvert.SerializeObject(dados);

                var dadoSincronizacao = new SincronizacaoDadosPendentes
                (
                "PessoaTelefone/IncluirTelefonePDV"
                , "POST"
                , dadosJson
                , ""
                , entidade.Id.Value
                , "Id"
                );

                service.Incluir(dadoSincronizacao);
                // Enviar takes the pending entry's Id, which is read only after the entry has been
                // stored by Incluir.
                service.Enviar(dadoSincronizacao.Id);
            }

            return true;
        }



    }
}
