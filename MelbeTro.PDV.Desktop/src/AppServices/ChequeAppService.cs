/*
 * Saves cheques in the local database, logs an occurrence for each new cheque or status change,
 * and sends cheques to the remote API. Incluir and IncluirChequePdv store a cheque, log "Cheque
 * cadastrado no sistema." under the logged-in user's code, then queue a pending-sync record
 * carrying the serialized cheque and ask the sync service to send it at once.
 * EnviarChequesMelbetro instead posts cheques whose chq_id is still 0 directly, and Editar writes
 * the chq_id returned by the API back into the local row. Every method except VerificaBanco works
 * through the one cheque repository the class creates.
 */
using Newtonsoft.Json.Linq;
using MelbeTro.Data.Local;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Data.Local.Repositorios;
using MelbeTro.Domain.Enuns;
using MelbeTro.Helpers;
using MelbeTro.PDV.Desktop.Util;
using System;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Web.Script.Serialization;

namespace MelbeTro.PDV.Desktop.AppServices
{
    public class ChequeAppService
    {
        /// <summary>
        /// Created once per service object; VerificaBanco builds its own Banco repository instead
        /// of reusing this one.
        /// </summary>
        private RepositorioBase<Cheque> _repositorio = new RepositorioBase<Cheque>(new BancoDados());

        public bool Incluir(dynamic dados)
        {

            var jss = new JavaScriptSerializer();
            // dados goes to JavaScriptSerializer.Deserialize, so at runtime it must be a JSON
            // string whose keys match Cheque's property names.
            Cheque cheque = jss.Deserialize<Cheque>(dados);
            // Any emission date in the input is replaced by the current local time.
            cheque.chq_dataemissao = DateTime.Now;
            _repositorio.Incluir(cheque);

            // The occurrence is keyed by cheque.Id read after the insert; the cast to long throws
            // if Id is still null.
            new OcorrenciaChequeAppService().Incluir(new OcorrenciaCheque((long)cheque.Id,null,Program.DadosLogin.codigo,"Cheque cadastrado no sistema."));

            PdvAppService pdvAppService = new PdvAppService();
            Pdv pdv = pdvAppService.RetornaDadosPdv();

            SincronizaDadosAppService sincronizaDadosAppService = new SincronizaDadosAppService();
            string dadosJson = Newtonsoft.Json.JsonConvert.SerializeObject(cheque);
            // Targets Cheque/Incluir with the PDV's ctc_id as the contacorrente query, names the
            // table "cheque" and the local id, with "chq_id" as the key column.
            var sincronizacao = new SincronizacaoDadosPendentes(
                "Cheque/Incluir?contacorrente=" + pdv.ctc_id.ToString(),
                "POST",
                dadosJson,
                "cheque",
                (long)cheque.Id,
                "chq_id",
                null, false, false, 0, 0);

            sincronizaDadosAppService.Incluir(sincronizacao);
            // Sends the record just queued, by its Id, right after storing it.
            sincronizaDadosAppService.Enviar(sincronizacao.Id);

            return true;
        }

        /// <summary>
        /// True means no stored cheque matches all four fields, so the cheque is new; one differing
        /// only in account number also counts as new.
        /// </summary>
        public bool VerificarCheque(string banco, string agencia, string numero, string contacorrente)
        {
            if (_repositorio.Buscar(c => c.ban_id.Equals(banco) && c.chq_agencia.Equals(agencia) && c.chq_numero.Equals(numero) && c.chq_contacorrente.Equals(contacorrente)) == null)
            {
                return true;//não existe na tabela
            }
            else
            {
                return false;//já existe na tabela
            }
        }

        /// <summary>
        /// True only when a Banco with exactly this id exists locally.
        /// </summary>
        public bool VerificaBanco(string bancoId)
        {
            var bancoRepositorio = new RepositorioBase<MelbeTro.Data.Local.Entidades.Banco>(new BancoDados());
            var banco = bancoRepositorio.Buscar(b => b.ban_id == bancoId);

            if (banco == null)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        public bool EnviarChequesMelbetro()
        {
            // chq_id 0 marks cheques with no remote id yet; all rows are loaded and filtered in
            // memory.
            var cheques = _repositorio.ListarTodos().Where(c => c.chq_id == 0).ToList();
            foreach (Cheque cheque in cheques)
            {
                // The body is built by hand with API names: ban_id is sent as chq_banco and
                // chq_bompara as chq_datavencimento.
                dynamic dadosJson = new JObject();
                dadosJson.chq_banco = cheque.ban_id;
                dadosJson.chq_agencia = cheque.chq_agencia;
                dadosJson.chq_numero = cheque.chq_numero;
                dadosJson.chq_dataemissao = cheque.chq_dataemissao;
                dadosJson.chq_datavencimento = cheque.chq_bompara;
                dadosJson.chq_valor = cheque.chq_valor;
                dadosJson.chq_codigocompensacao = cheque.chq_codigocompensacao;
                dadosJson.chq_c1 = cheque.chq_c1;
                dadosJson.chq_c2 = cheque.chq_c2;
                dadosJson.chq_c3 = cheque.chq_c3;
                dadosJson.chq_contacorrente = cheque.chq_contacorrente;
                dadosJson.chq_serie = cheque.chq_serie;

                StringContent conteudo = new StringContent(dadosJson.ToString(), Encoding.UTF8, "application/json");

                // Unlike the sync path, this URL carries no contacorrente query.
                var resultado = new Http().Post(Program.ApiMelbeTro + "Cheque/Incluir", conteudo, false);

                // Any non-OK reply is skipped, so that cheque keeps chq_id 0 and is posted again
                // on the next call; the method still returns true.
                if (resultado.Item1 == System.Net.HttpStatusCode.OK)
                {
                    // The reply body must be a JSON object with chq_id.
                    Editar(cheque.Id.Value, JObject.Parse(resultado.Item2));
                }
            }

            return true;
        }

        public bool Editar(int codigoCheque, dynamic dados)
        {
            var cheque = _repositorio.BuscarPorId(codigoCheque);
            // Same reference as cheque, so saving cheque below stores the new chq_id.
            var chequeEditar = cheque;

            chequeEditar.chq_id = (int)dados.chq_id;

            _repositorio.Editar(cheque);
            return true;
        }

        /// <summary>
        /// Builds the cheque field by field from dados; enviarParaNew false keeps it local only,
        /// and registrarEntrada picks which API endpoint receives it.
        /// </summary>
        public bool IncluirChequePdv(dynamic dados, bool enviarParaNew = true, bool registrarEntrada = true)
        {
            PdvAppService pdvAppService = new PdvAppService();
            Pdv pdv = pdvAppService.RetornaDadosPdv();

            // Null when dados.mcc_id is null, otherwise its value as a long.
            var contaCorrente = (long?)dados.mcc_id == null ? (long?)null : (long?)dados.mcc_id;
            // Fields cast to DateTime, decimal or long must be present in dados; only the int? and
            // long? ones may be absent or null.
            var cheque = new Cheque()
            {
                ban_id = (string)dados.ban_id,
                chq_agencia = (string)dados.chq_agencia,
                chq_numero = (string)dados.chq_numero,
                chq_dataemissao = (DateTime)dados.chq_dataemissao,
                chq_valor = (decimal)dados.chq_valor,
                chq_codigocompensacao = (string)dados.chq_codigocompensacao,
                chq_c1 = (string)dados.chq_c1,
                chq_c2 = (string)dados.chq_c2,
                chq_c3 = (string)dados.chq_c3,
                chq_contacorrente = (string)dados.chq_contacorrente,
                chq_serie = (string)dados.chq_serie,
                pes_id = (long)dados.pes_id,
                chq_nomeemissor = (string)dados.chq_nomeemissor,
                chq_cpfcnpjemissor = (string)dados.chq_cpfcnpjemissor,
                chq_telefoneemissor = (string)dados.chq_telefoneemissor,
                chq_emissorclientedesde = (int?)dados.chq_emissorclientedesde,
                chq_observacao = (string)dados.chq_observacao,
                chq_bompara = (DateTime)dados.chq_bompara,
                chq_cmc7 = (string)dados.chq_cmc7,
                ClienteId = (long)dados.ClienteId,
                MovimentoCaixaId = (long?)dados.MovimentoCaixaId,
            };

            cheque.mcc_id = contaCorrente;

            // The object returned by the insert replaces the local one before its Id is used.
            cheque = _repositorio.Incluir(cheque);
            new OcorrenciaChequeAppService().Incluir(new OcorrenciaCheque((long)cheque.Id, null, Program.DadosLogin.codigo, "Cheque cadastrado no sistema."));

            if (enviarParaNew == true)
            {
                SincronizaDadosAppService sincronizaDadosAppService = new SincronizaDadosAppService();
                string dadosJson = Newtonsoft.Json.JsonConvert.SerializeObject(cheque);
                SincronizacaoDadosPendentes sincronizacao;
                // Entry registration goes to Cheque/Incluir with the PDV's account; otherwise to
                // IncluirSemRegistroDeEntrada with no query.
                if (registrarEntrada)
                {
                    sincronizacao = new SincronizacaoDadosPendentes(
                   "Cheque/Incluir?contacorrente=" + pdv.ctc_id.ToString(),
                   "POST",
                   dadosJson,
                   "cheque",
                   (long)cheque.Id,
                   "chq_id",
                   null, false, false, 0, 0);
                }
                else
                {
                    sincronizacao = new SincronizacaoDadosPendentes(
                  "Cheque/IncluirSemRegistroDeEntrada",
                  "POST",
                  dadosJson,
                  "cheque",
                  (long)cheque.Id,
                  "chq_id",
                  null, false, false, 0, 0);
                }


                sincronizaDadosAppService.Incluir(sincronizacao);
                sincronizaDadosAppService.Enviar(sincronizacao.Id);
            }
            return true;
        }

        /// <summary>
        /// Marks every cheque tied to this cash movement as Devolvido and logs the change; no match
        /// means nothing is done.
        /// </summary>
        public void DevolverChequeCliente(int idMovimentoCaixa)
        {
            // ToList loads the matches before any of them is edited.
            foreach (var cheque in _repositorio.Consultar<Cheque>(c => c.MovimentoCaixaId == idMovimentoCaixa).ToList())
            {
                // Read before the overwrite so the occurrence text shows both descriptions, e.g.
                // "Modificado o status de X para Devolvido".
                string antigoStatus = ((StatusCheque)cheque.chq_status).retornaDescricao();
                cheque.chq_status = (int)StatusCheque.Devolvido;
                _repositorio.Editar(cheque);

                string novoStatus = ((StatusCheque)cheque.chq_status).retornaDescricao();
                new OcorrenciaChequeAppService().Incluir(new OcorrenciaCheque((long)cheque.Id, null, Program.DadosLogin.codigo, "Modificado o status de " + antigoStatus + " para " + novoStatus));
            }
        }
    }
}
