/*
 * Handles customer/supplier advance payments on the PDV side: one method queues a new advance for
 * upload to the Melbetro server, the other lists a person's advances that still have an unused
 * balance. Sending goes through SincronizaDadosAppService as a pending-sync record holding the
 * advance as JSON. Listing reads the local database through RepositorioBase, subtracts each
 * advance's non-reversed movements from its value, and returns the result serialized as a JSON
 * array of ListaAntecipacaoClienteFornecedorPdvDTO.
 */
using Newtonsoft.Json;
using MelbeTro.Data.Local;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Data.Local.Repositorios;
using MelbeTro.PDV.Desktop.DTO;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;

namespace MelbeTro.PDV.Desktop.AppServices
{
    public partial class AntecipacaoClienteFornecedorAppService
    {
        /// <summary>
        /// Builds the request body from selected fields of the local advance, queues it and
        /// attempts to send it; Id is the local record's key that the pending entry refers to.
        /// </summary>
        private void EnviarAntecipacaoMelbetro(AntecipacaoClienteFornecedor _antecipacao, int Id)
        {


            // An ExpandoObject lets the JSON carry exactly these property names, with validity
            // date, mcc_id and cpr_id always sent as null whatever the local entity holds.
            dynamic antecipacao = new ExpandoObject();
            antecipacao.loc_id = _antecipacao.loc_id;
            antecipacao.pes_id = _antecipacao.pes_id;
            antecipacao.acf_datalancamento = _antecipacao.acf_datalancamento;
            antecipacao.acf_datavalidade = null;
            antecipacao.acf_valor = _antecipacao.acf_valor;
            antecipacao.fpg_id = _antecipacao.fpg_id;
            antecipacao.cpg_id = _antecipacao.cpg_id;
            antecipacao.mcc_id = null;
            antecipacao.cpr_id = null;
            antecipacao.acf_observacao = _antecipacao.acf_observacao;
            antecipacao.acf_nomepresenteado = _antecipacao.acf_nomepresenteado;
            antecipacao.ntf_id = _antecipacao.ntf_id;
            antecipacao.acf_codigovalepresente = _antecipacao.acf_codigovalepresente;
            antecipacao.acf_entradasaida = _antecipacao.acf_entradasaida;

            var sincronizacao = new SincronizaDadosAppService();
            string antecipacaoSerializada = JsonConvert.SerializeObject(antecipacao);
            // Endpoint path, HTTP verb, body, local table name, local key value and key column, in
            // that order.
            var dados = new SincronizacaoDadosPendentes("AntecipacaoClienteFornecedor/IncluirAntecipacao", "POST",
                antecipacaoSerializada, "antecipacaoclientefornecedor", Id, "acf_id");
            // Incluir stores the pending entry first, then Enviar is called with that entry's Id.
            sincronizacao.Incluir(dados);
            sincronizacao.Enviar(dados.Id);
        }
        
            /// <summary>
            /// Returns a JSON array; when nothing qualifies the list is empty and serializes as
            /// "[]".
            /// </summary>
            public string ListarAntecipacao(long idPessoa)
            {
                var appSinc = new SincronizaDadosAppService();
                var repAntCliFor = new RepositorioBase<AntecipacaoClienteFornecedor>(new BancoDados());
                var repAntMov = new RepositorioBase<AntecipacaoMovimento>(new BancoDados());
                List<AntecipacaoClienteFornecedor> lstAntecipa = new List<AntecipacaoClienteFornecedor>();
                List<ListaAntecipacaoClienteFornecedorPdvDTO> lstListaAntecipa = new List<ListaAntecipacaoClienteFornecedorPdvDTO>();
                // Only advances of this person that are neither reversed nor gift vouchers are
                // considered.
                foreach (var antecipa in repAntCliFor.Consultar<AntecipacaoClienteFornecedor>((acf => acf.pes_id == idPessoa
                    && acf.acf_estornado == false  && acf.acf_valepresente == false) ).ToList())
                {

                    ListaAntecipacaoClienteFornecedorPdvDTO antecipaListaPDV = new ListaAntecipacaoClienteFornecedorPdvDTO();
                    antecipaListaPDV.acf_id = antecipa.acf_id;
                    antecipaListaPDV.ntf_id = antecipa.ntf_id;
                    antecipaListaPDV.pes_id = antecipa.pes_id;
                    antecipaListaPDV.acf_datalancamento = antecipa.acf_datalancamento;
                    antecipaListaPDV.acf_valor = antecipa.acf_valor;
                    antecipaListaPDV.acf_valepresente = antecipa.acf_valepresente;
                    antecipaListaPDV.loc_id = antecipa.loc_id;
                    antecipaListaPDV.ctc_id = antecipa.ctc_id;
                    antecipaListaPDV.acf_datavalidade = antecipa.acf_datavalidade;
                    antecipaListaPDV.acf_codigovalepresente = antecipa.acf_codigovalepresente;
                    // Zero defaults only; every DTO that reaches the list has these overwritten
                    // below.
                    antecipaListaPDV.anm_valor = 0;
                    antecipaListaPDV.totalmovimentosaida = 0;

                decimal valorMovimento = 0;

                // When the advance has a server acf_id, its movements are matched on acf_id;
                // otherwise on the local Id through id_Antecipacao. Reversed movements are
                // excluded in both cases.
                if (antecipaListaPDV.acf_id != null && antecipa.acf_id != 0)
                {
                        valorMovimento = repAntMov.Consultar<AntecipacaoMovimento>((mov => mov.acf_id == antecipa.acf_id
                            && mov.anm_estornado == false)).ToList().Sum(a => a.anm_valor);
                }
                else
                {
                        valorMovimento = repAntMov.Consultar<AntecipacaoMovimento>((mov => mov.id_Antecipacao == antecipa.Id
                            && mov.anm_estornado == false)).ToList().Sum(a => a.anm_valor);
                }

                // Example: value 100 with movements 30 gives saldoUtilizar and anm_valor 70 and
                // totalmovimentosaida 30; with movements 100 or more the advance is left out.
                if (antecipaListaPDV.acf_valor > valorMovimento)
                {
                    antecipaListaPDV.saldoUtilizar = antecipaListaPDV.acf_valor - valorMovimento;
                    antecipaListaPDV.anm_valor = antecipaListaPDV.saldoUtilizar;
                    antecipaListaPDV.totalmovimentosaida = valorMovimento;

                    lstListaAntecipa.Add(antecipaListaPDV);
                }
             }

            return JsonConvert.SerializeObject(lstListaAntecipa);
        }
    }
}
