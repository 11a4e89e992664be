/*
 * Client lookups against the PDV's local SQLite data, each returning its result as a JSON string.
 * Lookups by CPF/CNPJ read the local tables first and, when nothing is found, call
 * PesquisaClienteNEW or BuscarClienteApi before giving up. AtualizarIdCliente repairs the
 * ClienteId links from address, phone, extra-field and authorized-person rows, matching them to
 * Cliente on pes_id or cli_id. Each method opens its own BancoDados connections, and nothing is
 * kept between calls.
 */
using Newtonsoft.Json;
using MelbeTro.Data.Local;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Data.Local.Repositorios;
using MelbeTro.PDV.Desktop.DTO;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Newtonsoft.Json.Linq;

namespace MelbeTro.PDV.Desktop.AppServices
{
    public partial class ClienteAppService
    {
        /// <summary>
        /// Returns one client summary with its main phone and address. If neither the local table
        /// nor the web search finds one, it returns the JSON text null.
        /// </summary>
        public string BuscaDadosClientePeloCpfCnpj(string cpfCnpj)
        {
            var repo = new RepositorioBase<ClientePdvResumidoDTO>(new BancoDados());
            var clienteDTO = new ClientePdvResumidoDTO();

            // Each join subquery picks one row per client. Ordering by the principal flag
            // descending puts the principal phone or address first, and rows match by ClienteId or
            // by pes_id, so records linked either way are found. When no row is flagged principal,
            // any matching row may be taken.
            string comando = @"SELECT 
                                c.Id,
                                c.cli_codigo,
                                c.pes_id,
                                c.pes_nome,
                                c.pef_cpf,
                                c.pej_cnpj,
	                            c.pej_inscricaoestadual,
                                c.cli_dataalteracao,
                                c.pes_idestrangeiro,
                                c.cli_id,
                                c.cli_naogerardadosfiscais,
                                c.cli_vendasomenteavista,
                                ct.psc_numero,
	                            ce.cid_ibge,
                                ce.pee_endereco,
                                ce.pee_numero,
                                ce.pee_bairro,
	                            ce.pee_cep,
                                ce.pee_cidade,
                                ce.pee_uf
                            FROM Cliente c
                            LEFT JOIN ClienteTelefone ct
                                ON ct.Id = (
                                    SELECT Id
                                    FROM ClienteTelefone t
                                    WHERE (t.ClienteId = c.Id OR t.pes_id = c.pes_id)
                                    order by t.psc_principal = 1 desc
                                    LIMIT 1
                                )
                            LEFT JOIN ClienteEndereco ce
                                ON ce.Id = (
                                    SELECT Id
                                    FROM ClienteEndereco e
                                    WHERE (e.ClienteId = c.Id OR e.pes_id = c.pes_id)
                                    order by e.pee_enderecoprincipal = 1 desc
                                    LIMIT 1
                                )";
            // A null or empty cpfCnpj adds no WHERE clause, so the query returns the first client
            // in the table.
            if (!string.IsNullOrEmpty(cpfCnpj))
            {
                comando = comando + " WHERE";
                if (!string.IsNullOrEmpty(cpfCnpj))
                {
                    // Doubling single quotes keeps the value inside its SQL literal. LIKE with no
                    // added wildcards matches the whole value, but a % or _ inside cpfCnpj still
                    // acts as a wildcard.
                    var cpfCnpjSeguro = cpfCnpj.Replace("'", "''");
                    comando = comando + " c.pef_cpf LIKE '" + cpfCnpjSeguro + "' OR c.pej_cnpj LIKE '" + cpfCnpjSeguro + "'";
                }
            }
            comando = comando + " LIMIT 1";

            var dadosCliente = repo.ComandoSql(comando).ToList();
            if (!dadosCliente.Any())
            {
                // Used only when nothing matched locally. The JSON list from PesquisaClienteNEW is
                // deserialized, and a null result leaves the list empty.
                var retornoBuscasWEB = Newtonsoft.Json.JsonConvert.DeserializeObject<List<ClientePdvResumidoDTO>>(PesquisaClienteNEW(cpfCnpj, null));
                if (retornoBuscasWEB!=null) {
                    dadosCliente.AddRange(retornoBuscasWEB);
                }
            }
            // FirstOrDefault on an empty list serializes to the JSON text null.
            return JsonConvert.SerializeObject(dadosCliente.FirstOrDefault());
        }

        public string BuscaDadosCliente(string cpfCnpj)
        {
            var repo = new RepositorioBase<Cliente>(new BancoDados());
            // Matches either document field by exact equality, unlike the LIKE match in
            // BuscaDadosClientePeloCpfCnpj.
            var dadosCliente = repo.Buscar(r => r.pef_cpf == cpfCnpj || r.pej_cnpj == cpfCnpj);
            if (dadosCliente == null)
            {
                // The second Buscar finds the client only if BuscarClienteApi stored it in the
                // local database. Otherwise the result stays null and serializes as null.
                BuscarClienteApi(cpfCnpj);

                dadosCliente = repo.Buscar(r => r.pef_cpf == cpfCnpj || r.pej_cnpj == cpfCnpj);
            }
            return JsonConvert.SerializeObject(dadosCliente);
        }

        public string BuscaDadosEndereco(long codigoCliente)
        {
            var repo = new RepositorioBase<ClienteEndereco>(new BancoDados());
            // Takes the first address with this ClienteId and ignores the principal flag. With
            // several addresses, which one returns depends on the store's row order.
            var endereco = repo.Consultar<ClienteEndereco>(en => en.ClienteId == codigoCliente).FirstOrDefault();

            return JsonConvert.SerializeObject(endereco);
        }

        public string BuscaDadosTelefone(long codigoCliente)
        {
            var repositorioTelefone = new RepositorioBase<ClienteTelefone>(new BancoDados());
            // Returns only the principal phone, so a client with phones but none flagged principal
            // yields null.
            var telefone = repositorioTelefone.Buscar(te => te.ClienteId == codigoCliente && te.psc_principal == true);

            return JsonConvert.SerializeObject(telefone);
        }

        /// <summary>
        /// Rewrites ClienteId on child rows to match Cliente.Id. Addresses and phones are joined to
        /// Cliente on pes_id, and extra fields and authorized persons on cli_id.
        /// </summary>
        public void AtualizarIdCliente()
        {
            using (var conn = new BancoDados())
            {
                conn.BeginTransaction();

                #region Endereco

                // Selecting Cliente.Id as ClienteId overrides the stored column, so the mapped
                // objects already carry the corrected id. IS NOT compares null-safely in SQLite,
                // so rows whose ClienteId is null are included.
                var repoEndereco = new RepositorioBase<ClienteEndereco>(new BancoDados());
                var enderecos = repoEndereco.ComandoSql(@"select ClienteEndereco.*, Cliente.Id as ClienteId
                                                                                                       from ClienteEndereco 
                                                                                                       left join Cliente on (ClienteEndereco.pes_id = Cliente.pes_id)
                                                                                                       where cliente.cli_id is not null and ClienteEndereco.ClienteId IS NOT Cliente.Id");

                #endregion

                #region Telefone

                var repoTelefone = new RepositorioBase<ClienteTelefone>(new BancoDados());
                var telefones = repoTelefone.ComandoSql(@"select ClienteTelefone.*, Cliente.Id as ClienteId                                                                                             
                                                                                                       from ClienteTelefone 
                                                                                                       left join Cliente on (ClienteTelefone.pes_id = Cliente.pes_id)
                                                                                                       where cliente.cli_id is not null and ClienteTelefone.ClienteId IS NOT Cliente.Id");
                #endregion

                #region Campo Adicional

                var repoCampoAdicional = new RepositorioBase<ClienteCampoAdicional>(new BancoDados());
                var camposAdicionais = repoCampoAdicional.ComandoSql(@"select ClienteCampoAdicional.*, Cliente.Id as ClienteId 
                                                                                                                            from ClienteCampoAdicional
                                                                                                                            left join Cliente on (ClienteCampoAdicional.cli_id = Cliente.cli_id)
                                                                                                                            where cliente.cli_id is not null and Cliente.Id IS NOT ClienteCampoAdicional.ClienteId");

                #endregion

                #region Pessoa Autorizada

                var repoPessoaAutorizada = new RepositorioBase<PessoaAutorizada>(new BancoDados());
                // This query has no WHERE, so every PessoaAutorizada row is rewritten, and a row
                // with no matching cli_id gets a null ClienteId.
                var pessoaAutorizada = repoPessoaAutorizada.ComandoSql(@"SELECT PessoaAutorizada.*, Cliente.Id AS ClienteId
                               FROM PessoaAutorizada
                               LEFT JOIN Cliente ON (PessoaAutorizada.cli_id = Cliente.cli_id)");

                #endregion

                // The reads above use their own connections. Only these updates run inside conn's
                // transaction, which Commit then makes permanent.
                conn.UpdateAll(enderecos);
                conn.UpdateAll(telefones);
                conn.UpdateAll(camposAdicionais);
                conn.UpdateAll(pessoaAutorizada);

                conn.Commit();
                conn.Close();
            }
        }

        public string BuscarEmailCliente(long codigoCliente)
        {
            // The email is serialized as a JSON string, so it comes back in quotes, or as the text
            // null when the field is null.
            var cliente = _repositorioCliente.BuscarPorId(codigoCliente);           

            return JsonConvert.SerializeObject(cliente.pej_emailpessoacontato);
        }

    }
}
