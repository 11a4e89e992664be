/*
 * Keeps a client's stored addresses in step with lists of address DTOs coming from the caller, all
 * through one repository field. Incoming addresses are either written as they come or reconciled
 * against what is already stored. Reconciling matches each item by pee_id to update it in place,
 * inserts the unmatched ones as new rows, then deletes stored rows whose Id was absent from the
 * list. Lookups and bulk removal instead run raw SQL keyed on ClienteId. Every method except the
 * early exit for client 0 returns true or JSON without inspecting the outcome.
 */
using MelbeTro.Data.Local;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Data.Local.Repositorios;
using MelbeTro.PDV.Desktop.DTO;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace MelbeTro.PDV.Desktop.AppServices
{
    public class ClienteEnderecoAppService
    {
        /// <summary>
        /// Each service instance opens its own BancoDados.
        /// </summary>
        RepositorioBase<ClienteEndereco> repositorio = new RepositorioBase<ClienteEndereco>(new BancoDados());

        public bool Incluir(int ClienteId, List<ClienteEnderecoDTO> dados)
        {

            foreach (var item in dados)
            {
                // Only a null code triggers the CEP lookup; the ?. leaves it null when no city
                // data comes back.
                if (item.cid_ibge == null)
                {
                    item.cid_ibge = new CidadeAppService().BuscarDadoCidade(item.pee_cep)?.cid_ibge;
                }

                // The DTO's pee_id is passed as is, whereas EditarEndereco always passes null when
                // inserting.
                repositorio.IncluirOuEditar(new ClienteEndereco(item.pee_id,ClienteId,item.tpe_id,item.pse_id, item.pee_cep, item.pee_cidade,item.pee_bairro,item.pee_endereco,item.pee_numero,item.pee_complemento,item.pee_referencia,item.pee_uf, item.pie_inscricaoestadual, item.pee_enderecoprincipal, item.cid_ibge));
            }
            return true;
        }

        public string Buscar(int ClienteId)
        {
            // Client 0 returns an empty string without querying, so callers get a non-JSON result
            // in that case.
            if (ClienteId == 0)
            {
                return "";
            }

            var script = "SELECT * from ClienteEndereco where ClienteId = " + ClienteId;

            var consulta = repositorio.ComandoSql(script);

            return JsonConvert.SerializeObject(consulta);
        }

        public bool Excluir(int ClienteId)
        {
            // Removes every address of the client in one statement.
            var script = "DELETE from ClienteEndereco where ClienteId=" + ClienteId;
            repositorio.ComandoSql(script);
            return true;
        }

        /// <summary>
        /// Syncs the stored addresses to the received list: items whose pee_id is stored are updated in place,
        /// the rest are replaced by new rows.
        /// </summary>
        public bool EditarEndereco(int codigoCliente, List<ClienteEnderecoDTO> dados)
        {

            // Loaded before the loop, so the final deletion pass works from the rows that existed
            // before any edit or insert below.
            var enderecosCliente = repositorio.Consultar<ClienteEndereco>(x => x.ClienteId == codigoCliente, null);
            // The Id values, not pee_id, decide which stored rows survive the final pass.
            var idsRecebidos = dados.Select(x => x.Id).ToList();

            foreach (var item in dados)
            {
                // A null pee_id skips the lookup and sends the item to the insert branch.
                var enderecoGravado = item.pee_id == null ? null : repositorio.Buscar(x => x.pee_id == item.pee_id);
                if (enderecoGravado != null)
                {
                 
                    #region Editar o Endereco
                    ClienteEndereco endereco = enderecoGravado;
                    endereco.tpe_id = item.tpe_id;
                    endereco.pse_id = item.pse_id;
                    endereco.pee_cep = item.pee_cep;
                    endereco.pee_cidade = item.pee_cidade;
                    endereco.pee_bairro = item.pee_bairro;
                    endereco.pee_endereco = item.pee_endereco;
                    endereco.pee_numero = item.pee_numero;
                    endereco.pee_complemento = item.pee_complemento;
                    endereco.pee_referencia = item.pee_referencia;
                    endereco.pee_uf = item.pee_uf;
                    endereco.pee_enderecoprincipal = item.pee_enderecoprincipal;
                    endereco.cid_ibge = item.cid_ibge;
                    endereco.pie_inscricaoestadual = item.pie_inscricaoestadual;
                    repositorio.Editar(endereco);
                    #endregion
                }
                else
                {
                    // An item without a stored pee_id but with a matching Id has its old row deleted,
                    // and a new row is then inserted.
                    ClienteEndereco endereco = repositorio.Buscar(x => x.Id == item.Id);
                    if (endereco != null)
                        repositorio.Deletar(endereco);

                    #region Incluir o Endereco
                    repositorio.IncluirOuEditar(new ClienteEndereco(null, codigoCliente, item.tpe_id,item.pse_id, item.pee_cep, item.pee_cidade, item.pee_bairro, item.pee_endereco, item.pee_numero, item.pee_complemento, item.pee_referencia, item.pee_uf, item.pie_inscricaoestadual, item.pee_enderecoprincipal, item.cid_ibge));
                    #endregion
                }
            }

            // Rows inserted in the loop are not in the snapshot and are kept. Example: stored Ids
            // 4, 5, 6 and received Ids 4, 6 delete only row 5.
            var enderecosExcluir = enderecosCliente.Where(t => !idsRecebidos.Contains(t.Id.Value)).ToList();
            foreach (var item in enderecosExcluir)
            {
                repositorio.Deletar(item);
            }
                
            // Always true, whatever the repository calls did.
            return true;
        }
    }
}
