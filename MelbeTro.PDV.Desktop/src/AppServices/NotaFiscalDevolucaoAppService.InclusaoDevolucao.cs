/*
 * Records a sales return as a fiscal note against a sale already stored on this PDV. The method
 * checks connectivity, finds the original note by its access key and reserves a number, either
 * from a fiscal series refreshed over the API or from the PDV's own DAV counter. It creates the
 * customer locally when needed, builds a NotaFiscal in memory and posts a payload to the API. Only
 * when the API answers OK does it write the note, its items, the reference links and the refund
 * (reversed installments and/or a cash movement) locally, then overwrite the note with the
 * server's id, status and key. Every failure path shows a swal alert in the main form and returns
 * null.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using MelbeTro.Data.Local;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Data.Local.Repositorios;
using MelbeTro.Helpers;
using MelbeTro.PDV.Desktop.AppServices;
using System.Net;
using MelbeTro.PDV.Desktop.DTO;
using System.Linq;
using System.Data;
using System.Dynamic;
using System.Web.Script.Serialization;
using MelbeTro.PDV.Desktop.Util;

namespace MelbeTro.PDV.Desktop.AppServices
{
    public partial class NotaFiscalDevolucaoAppService
    {
        /// <summary>
        /// dadosNota is a deserialized JSON tree of nested Dictionary&lt;string, object&gt;. On
        /// success it returns a DTO of the stored note; on every failure it returns null after
        /// alerting the user.
        /// </summary>
        public NotaFiscalPdvDTO IncluirDevolucao(Dictionary<string, object> dadosNota)
        {
            // The main form is found by name among the open forms. It is used only to run swal
            // alerts through EvaluateJs, so every failure message on every path goes through it.
            FormPrincipal formPrincipal = (FormPrincipal)Application.OpenForms["FormPrincipal"];

            // Both the internet check and the API flag must be true; otherwise nothing is read or
            // written and the alert in the else branch is shown.
            if (Util.Internet.Conectado() && Program.connectionApi)
            {
                // Each repository is built over its own BancoDados instance, so their writes are
                // separate calls rather than one shared unit.
                RepositorioBase<NotaFiscal> repNotaFiscal = new RepositorioBase<NotaFiscal>(new BancoDados());
                RepositorioBase<NfeCteReferenciada> repNfeCteReferenciada = new RepositorioBase<NfeCteReferenciada>(new BancoDados());
                RepositorioBase<SerieFiscal> repSerieFiscal = new RepositorioBase<SerieFiscal>(new BancoDados());
                RepositorioBase<NfeCteReferenciadaItem> repNfeCteReferenciadaItem = new RepositorioBase<NfeCteReferenciadaItem>(new BancoDados());
                RepositorioBase<NotaFiscalItem> repNotaFiscalItem = new RepositorioBase<NotaFiscalItem>(new BancoDados());
                RepositorioBase<Pdv> repPdv = new RepositorioBase<Pdv>(new BancoDados());

                // The sub-dictionaries are taken with direct indexing and casts. A missing key or
                // a wrong shape throws here, before any counter, series or customer is written.
                Dictionary<string, object> serieFiscal = (Dictionary<string, object>)dadosNota["serieFiscal"];
                Dictionary<string, object> dadosReferenciada = (Dictionary<string, object>)dadosNota["dadosReferenciada"];
                Dictionary<string, object> dadosContribuinte = (Dictionary<string, object>)dadosNota["dadosContribuinte"];
                Dictionary<string, object> dadosDestinatario = (Dictionary<string, object>)dadosNota["dadosDestinatario"];

                Dictionary<string, object> destinatario = (Dictionary<string, object>)dadosDestinatario["cliente"];
                Dictionary<string, object> enderecoDestinatario = (Dictionary<string, object>)dadosDestinatario["endereco"];
                Dictionary<string, object> pais = (Dictionary<string, object>)enderecoDestinatario["pais"];
                Dictionary<string, object> telefone = (Dictionary<string, object>)dadosDestinatario["telefone"];

                // The original note is searched for only by its access key and only in the local
                // database. A sale issued on another PDV is therefore refused with the alert
                // below.
                string chaveReferenciada = Convert.ToString(dadosReferenciada["ntf_chavenfe"]);
                NotaFiscal notaFiscalReferenciada = repNotaFiscal.Buscar(nr => nr.ntf_chavenfe == chaveReferenciada);

                if (notaFiscalReferenciada == null)
                {
                    formPrincipal.EvaluateJs("swal('Não foi possível realizar a devolução da venda!', 'A venda de origem não foi encontrada neste PDV. Faça a devolução pelo Gestor ou pelo PDV em que a venda foi realizada.', 'error');");
                    return null;
                }

                // ven_id is optional. When present it becomes the referenced sale id, which goes
                // both into the NotaFiscal constructor and into the payload's vendedor.ven_id.
                long? idVendaReferenciada = null;
                if (dadosNota["ven_id"] != null)
                {
                    idVendaReferenciada = Convert.ToInt64(dadosNota["ven_id"].ToString());
                }

                string protocoloEnvio = "";
                // The contributor's tax regime is parsed now but used only later, when the
                // returned items are written with IncluirDevolucaoItem.
                int regimeTributario = Convert.ToInt32(dadosContribuinte["emp_regimetributario"].ToString());

                bool antecipacao = false;
                // The flag is unboxed directly, so it must arrive as a JSON boolean. When true,
                // the refund is later left to server-side advance credit instead of a cash
                // movement.
                if ((bool)dadosDestinatario["antecipacao"])
                {
                    antecipacao = true;
                }

                // This PDV row, found by the local code, supplies the DAV counter and the emp_id
                // given to a newly created customer.
                Pdv pdv = repPdv.Buscar(p => p.loc_id == Program.CodigoLocal);
                SerieFiscal serie = null;
                Http http = new Http();

                int? idSerie = null;
                int numeroGerado = 0;
                long idNota = 0;
                bool serieAtualizada = false;
                string chaveDAVGerada = "";
                // The model stays 55 when a series is supplied. The DAV branch below switches it
                // to 0, and the text form is what the NotaFiscal constructor receives.
                int modelo = 55;
                string modeloTexto = modelo.ToString();

                // There are two numbering paths. With ser_id, the number comes from the fiscal
                // series. Without it, the PDV's DAV sequence is used and a DAV key is generated.
                if (serieFiscal["ser_id"] != null)
                {
                    idSerie = Convert.ToInt32(serieFiscal["ser_id"].ToString());
                    serie = repSerieFiscal.Buscar(ser => ser.ser_id == idSerie);

                    // The series is fetched from the API so that the local copy's last issued
                    // number and current number match the server before a new number is taken.
                    string operacao = Program.ApiMelbeTro + "SerieFiscal/RetornaSerieFiscal?idSerieFiscal=" + idSerie.ToString();
                    Tuple<HttpStatusCode, string> response = http.Get(operacao, true);

                    try
                    {
                        // Any non-OK status, or any exception while parsing or saving, leaves
                        // serieAtualizada false and numeroGerado 0, and the local series row is
                        // left as it was.
                        if (response.Item1 == HttpStatusCode.OK)
                        {
                            JavaScriptSerializer ser = new JavaScriptSerializer();
                            SerieFiscal serieRetorno = ser.Deserialize<SerieFiscal>(response.Item2);

                            // A null last-issued number from the API is stored as 0, so the next
                            // number becomes 1.
                            serie.ser_ultimonumemitido = serieRetorno.ser_ultimonumemitido.HasValue ? serieRetorno.ser_ultimonumemitido : 0;
                            serie.ser_numero = serieRetorno.ser_numero;
                            numeroGerado = serieRetorno.ser_numero;
                            // serieAtualizada is set only when the series really came back from the
                            // API; it later decides whether the series' last-issued number is
                            // moved forward locally.
                            serieAtualizada = true;

                            repSerieFiscal.Editar(serie);
                        }
                    }
                    catch (Exception)
                    {

                    }

                    // The series is re-read after the edit, and the note number is its last issued
                    // number plus one. Example: last issued 120 gives idNota 121.
                    serie = repSerieFiscal.Buscar(ser => ser.ser_id == idSerie);
                    idNota = (int)serie.ser_ultimonumemitido + 1;
                }
                else
                {
                    // The DAV counter is advanced and saved at once, before the API call, so this
                    // number is consumed even if the submission later fails. Example: a null
                    // counter becomes 1.
                    idNota = (pdv.pdv_nroultimadav ?? 0) + 1;
                    pdv.pdv_nroultimadav = idNota;

                    repPdv.Editar(pdv);

                    // The DAV key is built from the PDV's series id and the new number. It is sent
                    // as ntf_chavenfe and stays empty on the series path.
                    chaveDAVGerada = TextoHelper.GerarChaveDAV(pdv.ser_id, idNota);
                    modelo = 0;
                    modeloTexto = modelo.ToString();
                }

                int? idCliente = null;
                Cliente cliente = null;
                // An existing person id is used as is. Without one, a minimal customer is created
                // from the recipient data so the note and the refund can refer to a person.
                if (destinatario != null)
                {
                    if (destinatario["pes_id"] != null)
                    {
                        idCliente = Convert.ToInt32(destinatario["pes_id"].ToString());
                    }
                    else
                    {
                        ClientePdvDTO cli = new ClientePdvDTO();
                        // A document of exactly 11 characters is stored as a natural person's CPF.
                        // Any other length is stored as a legal entity's CNPJ.
                        if (destinatario["ntf_cnpjcpfdest"].ToString().Length == 11)
                        {
                            cli.pes_fisicajuridica = 1;
                            cli.pef_cpf = destinatario["ntf_cnpjcpfdest"].ToString();
                        }
                        else
                        {
                            cli.pes_fisicajuridica = 2;
                            cli.pej_cnpj = destinatario["ntf_cnpjcpfdest"].ToString();
                        }

                        RepositorioBase<Cliente> repCliente = new RepositorioBase<Cliente>(new BancoDados());
                        ClienteAppService repositorioCliente = new ClienteAppService();

                        // Apart from the name, document, company and address, the new customer's
                        // fields are filled with nulls, empty strings or false.
                        cli.cli_id = null;
                        cli.cli_codigo = null;
                        cli.pes_nome = destinatario["ntf_nomedest"].ToString();
                        cli.psc_numero = "";
                        cli.psc_principal = null;
                        cli.pef_apelido = "";
                        cli.pef_rg = "";
                        cli.cli_naoprotestar = false;
                        cli.cli_vendasomenteavista = false;
                        cli.pef_produtorrural = false;
                        cli.pef_rgorgaoexpedidor = "";
                        cli.pef_rgdataexpedicao = null;
                        cli.cli_dataalteracao = null;
                        cli.emp_id = pdv.emp_id;
                        cli.pes_id = null;
                        cli.Id = 0;
                        cli.pej_emailpessoacontato = null;
                        cli.pej_nomefantasia = null;
                        cli.pej_datafundacao = null;
                        cli.pej_inscricaoestadual = null;
                        cli.pes_idestrangeiro = null;
                        cli.pej_inscricaomunicipal = null;
                        cli.pef_sexo = null;
                        cli.pej_pessoacontato = null;
                        cli.pef_datanascimento = null;
                        cli.ecv_id = null;
                        cli.pef_nomepai = null;
                        cli.pef_nomemae = null;
                        cli.cli_observacao = null;
                        cli.pef_renda = null;
                        cli.cli_valorlimitecredito = null;
                        cli.cli_validadelimitecred = null;
                        cli.cli_regimetributariofiscal = null;
                        cli.pef_rguf = null;

                        // The only address is built from the recipient's note address and marked
                        // as principal. Complement and reference are left empty, and tpe_id and
                        // pse_id are fixed values.
                        ClienteEnderecoDTO endereco = new ClienteEnderecoDTO();
                        endereco.Id = null;
                        endereco.pee_cep = enderecoDestinatario["ntf_cepdest"].ToString();
                        endereco.pee_cidade = enderecoDestinatario["ntf_municipiodest"].ToString();
                        endereco.pee_bairro = enderecoDestinatario["ntf_bairrodest"].ToString();
                        endereco.pee_endereco = enderecoDestinatario["ntf_logradourodest"].ToString();
                        endereco.pee_numero = enderecoDestinatario["ntf_numeroenderecodest"].ToString();
                        endereco.pee_complemento = "";
                        endereco.pee_referencia = "";
                        endereco.pee_uf = enderecoDestinatario["ntf_ufdest"].ToString();
                        endereco.tpe_id = 2;
                        endereco.pse_id = 33;
                        endereco.pee_enderecoprincipal = true;

                        List<ClienteTelefoneDTO> telefones = new List<ClienteTelefoneDTO>();
                        List<ClienteEnderecoDTO> enderecos = new List<ClienteEnderecoDTO>();
                        List<ClientePessoaAutorizadaDTO> autorizadas = new List<ClientePessoaAutorizadaDTO>();

                        enderecos.Add(endereco);
                        cli.endereco = enderecos;
                        cli.telefone = telefones;
                        cli.pessoaAutorizada = autorizadas;
                        cli.camposAdicionais = null;

                        // The customer is created through the app service with false as its second
                        // argument. The record is then re-read by its local Id to obtain the
                        // pes_id it was given.
                        cliente = repositorioCliente.Incluir(cli, false);

                        RepositorioBase<Cliente> repCli = new RepositorioBase<Cliente>(new BancoDados());
                        Cliente clienteRetorno = repCli.BuscarPorId(cliente.Id);

                        idCliente = (int)clienteRetorno.pes_id;
                    }
                }

                PdvAppService _pdvAppService = new PdvAppService();
                // _pdv comes from PdvAppService, not from the pdv found above. Its loc_id selects
                // the NF-e configuration, and its pdv_id goes into the payload and into the open
                // cash control lookup.
                Pdv _pdv = _pdvAppService.RetornaDadosPdv();

                RepositorioBase<LocalConfigNFe> repConfigNFe = new RepositorioBase<LocalConfigNFe>(new BancoDados());
                LocalConfigNFe configNFe = repConfigNFe.Buscar(c => c.loc_id == _pdv.loc_id);

                // The local client Id is taken from the customer just created or, failing that,
                // looked up by pes_id. When neither yields a customer, the null-conditional passes
                // a null Id. The note is only built in memory here and is saved only after the API
                // accepts the return.
                NotaFiscal notaFiscal = new NotaFiscal((cliente ?? new RepositorioBase<Cliente>(new BancoDados()).Buscar(c => c.pes_id == idCliente))?.Id, idCliente, idVendaReferenciada, idSerie, numeroGerado, configNFe.lcn_ambienteemissao,
                    Convert.ToInt32(dadosNota["ntf_status"].ToString()),
                    Convert.ToDateTime(dadosNota["ntf_dataemissao"].ToString()),
                    Convert.ToDateTime(dadosNota["ntf_dataemissao"].ToString()),
                    0, idNota, chaveDAVGerada, 1, 1,
                    destinatario["ntf_cnpjcpfdest"].ToString(), null, destinatario["ntf_nomedest"].ToString(),
                    enderecoDestinatario["ntf_logradourodest"].ToString(),
                    enderecoDestinatario["ntf_numeroenderecodest"].ToString(),
                    enderecoDestinatario["ntf_bairrodest"].ToString(),
                    Convert.ToInt32(enderecoDestinatario["ntf_codigoibgemundest"].ToString()),
                    enderecoDestinatario["ntf_municipiodest"].ToString(),
                    enderecoDestinatario["ntf_ufdest"].ToString(),
                    enderecoDestinatario["ntf_cepdest"].ToString(),
                    Convert.ToString(destinatario["ntf_emaildest"]),
                    9, "", "", modeloTexto, 4, protocoloEnvio, 4,
                    Convert.ToDecimal(dadosNota["valorTotal"]),
                    serieAtualizada, null, null);

                // An emission environment of 2 replaces the recipient name with the non-fiscal
                // marker text and sets ntf_ambiente 2. Any other value sets ntf_ambiente 1.
                if (configNFe.lcn_ambienteemissao == 2)
                {
                    notaFiscal.ntf_nomedest = "NF-E EMITIDA EM AMBIENTE DE HOMOLOGACAO - SEM VALOR FISCAL";
                    notaFiscal.ntf_ambiente = 2;
                }
                else
                {
                    notaFiscal.ntf_ambiente = 1;
                }

                // The series' last issued number is moved forward only when it was refreshed from
                // the API. This happens before the submission, so the number is taken even if the
                // API later rejects the note.
                if (serieAtualizada)
                {
                    serie.ser_ultimonumemitido = idNota;
                    repSerieFiscal.Editar(serie);
                }

                http = new Http();
                string url = Program.ApiMelbeTro + "NotaFiscalDevolucao/IncluirDevolucao";

                // The payload is assembled as ExpandoObjects so that its property names match what
                // the API expects, independent of the local entity classes.
                dynamic novoObj = new ExpandoObject();
                dynamic novoVendedor = new ExpandoObject();
                novoVendedor.ven_id = idVendaReferenciada;
                novoObj.vendedor = novoVendedor;
                novoObj.pop_id = null;
                novoObj.ntf_chavenfe = chaveDAVGerada;
                novoObj.ntf_numero = idNota;
                novoObj.ntf_modalidadefrete = 9;
                // On the DAV path serie is still null, so the payload carries a null serieFiscal.
                novoObj.serieFiscal = serie;
                novoObj.ntf_protocolo = protocoloEnvio;
                novoObj.ntf_dataemissao = notaFiscal.ntf_dataemissao;
                novoObj.ntf_tipooperacao = 0;
                novoObj.ntf_infadicionalfisco = string.Empty;
                novoObj.ntf_docfiscal = notaFiscalReferenciada.ntf_docfiscal;
                novoObj.pdv_id = _pdv.pdv_id;

                // Exactly one referenced note is sent: the original sale, with its number, key,
                // emission date and remote ntf_id.
                List<object> referenciadas = new List<object>();
                dynamic novaObjReferenciada = new ExpandoObject();
                novaObjReferenciada.ntf_numero = notaFiscalReferenciada.ntf_numero;
                novaObjReferenciada.ntf_chavenfe = notaFiscalReferenciada.ntf_chavenfe;
                novaObjReferenciada.ntf_dataemissao = notaFiscalReferenciada.ntf_dataemissao;
                novaObjReferenciada.ntf_id = notaFiscalReferenciada.ntf_id;
                referenciadas.Add(novaObjReferenciada);
                novoObj.dadosReferenciada = referenciadas;

                dynamic novoDadosDestinatario = new ExpandoObject();
                dynamic novoDestinatario = new ExpandoObject();
                // The default person type set here is always overwritten below. A 14-character
                // document is sent as a CNPJ with type 2, and any other length is sent as a CPF
                // with type 1.
                novoDestinatario.pes_fisicajuridica = destinatario.ContainsKey("pes_fisicajuridica") ? destinatario["pes_fisicajuridica"] : 1;

                if (destinatario["ntf_cnpjcpfdest"].ToString().Length == 14)
                {
                    novoDestinatario.pej_cnpj = destinatario["ntf_cnpjcpfdest"];
                    novoDestinatario.pes_fisicajuridica = 2;
                }
                else
                {
                    novoDestinatario.pef_cpf = destinatario["ntf_cnpjcpfdest"];
                    novoDestinatario.pes_fisicajuridica = 1;
                }

                novoDestinatario.pes_nome = destinatario["ntf_nomedest"];
                novoDestinatario.pej_inscricaoestadual = destinatario.ContainsKey("ntf_iedest") ? destinatario["ntf_iedest"] : null;
                novoDestinatario.pes_id = idCliente;
                // The whole recipient object is stored under the property pes_id. The cash
                // movement later reads the person id back as dadosDestinatario.pes_id.pes_id.
                novoDadosDestinatario.pes_id = novoDestinatario;

                dynamic novoEnderecoDestinatario = new ExpandoObject();
                novoEnderecoDestinatario.enderecoDistinatario = enderecoDestinatario["ntf_logradourodest"];
                novoEnderecoDestinatario.numero = enderecoDestinatario["ntf_numeroenderecodest"];
                novoEnderecoDestinatario.complemento = string.Empty;
                novoEnderecoDestinatario.bairro = enderecoDestinatario["ntf_bairrodest"];
                novoEnderecoDestinatario.cidade = enderecoDestinatario["ntf_municipiodest"];
                novoEnderecoDestinatario.uf = enderecoDestinatario["ntf_ufdest"];
                novoEnderecoDestinatario.cid_id = null;
                novoEnderecoDestinatario.cep = enderecoDestinatario["ntf_cepdest"];
                novoDadosDestinatario.endereco = novoEnderecoDestinatario;

                dynamic novoEmail = new ExpandoObject();
                novoEmail.pem_email = destinatario["ntf_emaildest"];
                novoDadosDestinatario.email = novoEmail;

                dynamic novoTelefone = new ExpandoObject();
                // The telephone dictionary is indexed directly, so dadosDestinatario must carry a
                // non-null telefone with a psc_numero key.
                novoTelefone.psc_numero = telefone["psc_numero"];
                novoDadosDestinatario.telefone = novoTelefone;

                novoObj.dadosDestinatario = novoDadosDestinatario;

                dynamic novoDadosContribuinte = new ExpandoObject();
                novoDadosContribuinte.est_sigla = dadosContribuinte["loc_uf"];
                novoDadosContribuinte.loc_id = dadosContribuinte["loc_id"];
                novoDadosContribuinte.emp_regimetributario = dadosContribuinte["emp_regimetributario"];
                novoDadosContribuinte.loc_tipocontribuinte = dadosContribuinte["loc_tipocontribuinte"];
                novoDadosContribuinte.emp_id = dadosContribuinte["emp_id"];
                novoDadosContribuinte.loc_percaliquotaissqn = dadosContribuinte["loc_percaliquotaissqn"];
                novoDadosContribuinte.loc_cep = dadosContribuinte["loc_cep"];

                novoObj.dadosContribuinte = novoDadosContribuinte;

                dynamic novoModal = new ExpandoObject();
                novoModal.antecipacao = antecipacao;
                novoObj.dadosModal = novoModal;

                // The items are sent only as the raw submitted array under itensPdv. That same
                // array is later cast to object[] to match local items by position.
                novoObj.itens = null;
                novoObj.itensPdv = dadosNota["itens"];

                // The serialized payload is logged before sending, and the numeric and named
                // status plus the response body are logged after.
                RegistrarLogDevolucao("ENVIO", Newtonsoft.Json.JsonConvert.SerializeObject(novoObj));
                dynamic resultadoDeEnvioApi = http.Post(url, novoObj, true);
                RegistrarLogDevolucao("RETORNO " + (int)resultadoDeEnvioApi.Item1 + " " + resultadoDeEnvioApi.Item1, resultadoDeEnvioApi.Item2);

                try
                {
                    // Only 200 OK counts as acceptance. Any other status goes to the cleanup
                    // branch; an exception in either branch goes to the catch.
                    if (resultadoDeEnvioApi.Item1 == HttpStatusCode.OK)
                    {

                        // The local note is inserted only now, so its generated Id exists before
                        // the items and the reference links point at it.
                        repNotaFiscal.Incluir(notaFiscal);

                        NotaFiscalItemAppService notaFiscalItemAppService = new NotaFiscalItemAppService();

                        notaFiscalItemAppService.IncluirDevolucaoItem((object[])dadosNota["itens"], regimeTributario, notaFiscal.Id.Value);

                        JavaScriptSerializer serializer = new JavaScriptSerializer();
                        // The server reply is parsed dynamically. Its ntf_id, ntf_status,
                        // ntf_chavenfe, ntf_infcomplementar and ntf_numero are read below.
                        dynamic resultGestor = serializer.DeserializeObject(resultadoDeEnvioApi.Item2);

                        // Criando NfeCteReferenciada na nota
                        int modeloNota = MelbeTro.Helpers.DFeHelper.RetornaModeloChaveAcessoDFe(chaveReferenciada) == "65" ? 3 : 1;
                        // The link stores the original access key, the server's ntf_id for the
                        // return and a model code: 3 when the model read from the key is "65",
                        // otherwise 1.
                        NfeCteReferenciada _nfeCteReferenciada = new NfeCteReferenciada(chaveReferenciada, (long)resultGestor["ntf_id"], modeloNota);
                        repNfeCteReferenciada.Incluir(_nfeCteReferenciada);

                        // Criando NfeCteReferenciadaItem na nota
                        long ntfId = resultGestor["ntf_id"];
                        NfeCteReferenciadaItem _nfeCteReferenciadaItem;
                        MovimentoCaixaAppService movimentoCaixaApp = new MovimentoCaixaAppService();
                        AntecipacaoClienteFornecedorAppService antecipacaoApp = new AntecipacaoClienteFornecedorAppService();

                        // The local items just written for this return are read back by the local
                        // note Id, so they can be linked to the submitted items.
                        string query = "select * from NotaFiscalItem where NotaFiscalId= " + ((int)notaFiscal.Id).ToString();
                        decimal valorDevolvidoPdv = 0;


                        // The local items are matched to the submitted items by position: the return
                        // numbers its items from 1 in the order submitted. Each match links the return
                        // item to the original and adds that item's refund to valorDevolvidoPdv.
                        foreach (NotaFiscalItem itemReferenciada in repNotaFiscalItem.ComandoSql(query))
                        {
                            foreach (dynamic itemPdv in novoObj.itensPdv)
                            {
                                // Array.IndexOf gives the zero-based position of the submitted
                                // item. A local item matches when its nfi_numeroitem equals that
                                // position plus one. Example: the third submitted item, at index
                                // 2, matches item number 3.
                                if (itemReferenciada.nfi_numeroitem == Array.IndexOf((object[])novoObj.itensPdv, (object)itemPdv) + 1)
                                {
                                    long? notaFiscalItemReferenciadaId = null;
                                    long nfeCteReferenciadaId = _nfeCteReferenciada.Id.Value;
                                    long referenciadaItemDevolucaoId = (long)resultGestor["ntf_id"];
                                    long refNotaFiscalItemId = itemReferenciada.Id.Value;

                                    // Each link records the reference row id, the server's return
                                    // id, the local return item Id and the Id carried by the
                                    // submitted item. The first argument is always null.
                                    _nfeCteReferenciadaItem = new NfeCteReferenciadaItem(notaFiscalItemReferenciadaId, nfeCteReferenciadaId, referenciadaItemDevolucaoId, refNotaFiscalItemId, (long)itemPdv["Id"]);
                                    repNfeCteReferenciadaItem.Incluir(_nfeCteReferenciadaItem);

                                    // Only matched items add to the refund total, using the
                                    // per-item value that ValorDevolvidoItem computes from the
                                    // submitted item.
                                    valorDevolvidoPdv += ValorDevolvidoItem(itemPdv);
                                }
                            }
                        }

                        RepositorioBase<NotaFiscalFormaPgto> repFormasPagNotaFiscal = new RepositorioBase<NotaFiscalFormaPgto>(new BancoDados());
                        RepositorioBase<MovimentoCaixa> repMovimentoCaixa = new RepositorioBase<MovimentoCaixa>(new BancoDados());
                        RepositorioBase<ControleCaixa> repControleCaixa = new RepositorioBase<ControleCaixa>(new BancoDados());

                        // The open cash session is the one for this PDV with no closing time. The
                        // cash movement below is booked to it.
                        ControleCaixa _controleCaixa = repControleCaixa.Buscar(ctx => ctx.pdv_id == _pdv.pdv_id && ctx.ctx_datahorafechamento == null);

                        RepositorioBase<FormaPagamento> repFPag = new RepositorioBase<FormaPagamento>(new BancoDados());

                        // Gerando o CR da devolução
                        if (antecipacao)
                        {
                            // With advance credit, no cash movement or installment reversal
                            // happens locally. The two advance tables are re-synchronized from the
                            // server instead.
                            SincronizaDadosAppService sincronizaApp = new SincronizaDadosAppService();
                            sincronizaApp.AtualizarDados("AntecipacaoClienteFornecedor");
                            sincronizaApp.AtualizarDados("AntecipacaoMovimento");
                        }
                        else
                        {


                            // The movement is a template whose value is set only in the branch
                            // that decides how much of the refund is paid in cash.
                            dynamic _movimentoCaixa = new System.Dynamic.ExpandoObject();
                            _movimentoCaixa.ctx_id = _controleCaixa.Id.Value;
                            _movimentoCaixa.mvx_operacaomovimento = 7;
                            _movimentoCaixa.mvx_tipomovimento = 2;
                            _movimentoCaixa.pes_id = (long?)novoObj.dadosDestinatario.pes_id.pes_id;
                            _movimentoCaixa.prc_id = null;
                            // The movement's document number is the return number assigned by the
                            // server, not the local idNota.
                            _movimentoCaixa.cpr_numerodocumento = Convert.ToString(resultGestor["ntf_numero"]);
                            _movimentoCaixa.notaFiscalId = notaFiscal.Id;
                            _movimentoCaixa.fpg_id = null;
                            _movimentoCaixa.cpg_id = null;
                            _movimentoCaixa.ntf_id = ntfId;

                            _movimentoCaixa.mvx_observacao = "Despesa referente ao reembolso da devolução da nota " + ntfId;
                            _movimentoCaixa.mvx_datahoramovimento = DateTime.Now;
                            _movimentoCaixa.id_valepresente = null;

                            RepositorioBase<ContaPagarReceber> repCPR = new RepositorioBase<ContaPagarReceber>(new BancoDados());
                            string refCPR = Convert.ToString(notaFiscalReferenciada.ntf_numero);

                            ContaPagarReceber contaPagarReceber = null;
                            // The receivable of the original sale is looked up first by its remote
                            // ntf_id. If that finds nothing, it is looked up by the original
                            // note's local Id.
                            if (notaFiscalReferenciada.ntf_id.HasValue)
                                contaPagarReceber = repCPR.Buscar(cpr => cpr.ntf_id == notaFiscalReferenciada.ntf_id);
                            if (contaPagarReceber == null && notaFiscalReferenciada.Id.HasValue)
                                contaPagarReceber = repCPR.Buscar(cpr => cpr.NotaFiscalId == notaFiscalReferenciada.Id);

                            // parcelasQuitadas starts at the full refund and goes down by each
                            // installment balance reversed. What remains is paid in cash.
                            decimal? valorBaixadoCR = new decimal();
                            decimal? parcelasQuitadas = new decimal();
                            parcelasQuitadas = valorDevolvidoPdv;

                            if (contaPagarReceber != null)
                            {
                                RepositorioBase<Parcela> repParcelas = new RepositorioBase<Parcela>(new BancoDados());
                                List<Parcela> parcelas = new List<Parcela>();
                                string query2 = "select * from parcela where cpr_id = " + contaPagarReceber.cpr_id;
                                // Installments are first looked up by cpr_id. Only when none are
                                // found is the local contapagarreceberid key used.
                                parcelas = repParcelas.ComandoSql(query2).ToList();

                                if (parcelas.Count == 0)
                                {
                                    string query3 = "select * from parcela where contapagarreceberid = " + contaPagarReceber.Id;
                                    parcelas = repParcelas.ComandoSql(query3).ToList();
                                }

                                // The open balance counts installments with status 0 or 1, each at
                                // its value minus any partially settled amount. Example: 100 with
                                // nothing settled plus 50 with 20 settled gives 130.
                                valorBaixadoCR = parcelas.Where(p => p.prc_status == 0 || p.prc_status == 1).Sum(x => x.prc_valor - (x.prc_valorquitadoparcial ?? 0));

                                // When no balance is open, the whole refund is paid in cash by the
                                // else branch below.
                                if (valorBaixadoCR > 0)
                                {
                                    // Installments are visited from the latest due date backwards,
                                    // so the furthest-out debt is cancelled first.
                                    foreach (var item in parcelas.OrderByDescending(p => p.prc_datavencimento))
                                    {
                                        if (parcelasQuitadas > 0)
                                        {
                                            // An installment is reversed only when the remaining
                                            // refund is strictly greater than its open balance;
                                            // otherwise it is skipped and earlier ones are tried.
                                            // Example: refund 80 with installments of 50 (latest)
                                            // and 40: 50 is reversed leaving 30, 40 is skipped,
                                            // and 30 is paid in cash.
                                            if (parcelasQuitadas > item.prc_valor - (item.prc_valorquitadoparcial ?? 0))
                                            {
                                                if (item.prc_status == 0)
                                                {
                                                    ParcelaAppService parcelaApp = new ParcelaAppService();
                                                    parcelaApp.EstornaParcela(item.Id);
                                                    // A status 0 installment reduces the remaining
                                                    // refund by its full value. A status 1 installment
                                                    // reduces it by its value minus the partially
                                                    // settled amount.
                                                    parcelasQuitadas = parcelasQuitadas - item.prc_valor;
                                                }
                                                else if (item.prc_status == 1)
                                                {
                                                    ParcelaAppService parcelaApp = new ParcelaAppService();
                                                    parcelaApp.EstornaParcela(item.Id);
                                                    parcelasQuitadas = parcelasQuitadas - (item.prc_valor - item.prc_valorquitadoparcial);
                                                }
                                            }
                                        }
                                    }

                                    // Only the part of the refund not taken up by reversed
                                    // installments is paid in cash. Example: refund 150 against
                                    // 120 open, all reversed, gives a 30 cash movement.
                                    if (parcelasQuitadas > 0)
                                    {
                                        _movimentoCaixa.mvx_valormovimento = parcelasQuitadas;
                                        movimentoCaixaApp.Incluir(_movimentoCaixa);
                                    }
                                }
                                else
                                {
                                    // A receivable exists but nothing is open on it, so the full
                                    // refund becomes the cash movement.
                                    _movimentoCaixa.mvx_valormovimento = valorDevolvidoPdv;
                                    movimentoCaixaApp.Incluir(_movimentoCaixa);
                                }
                            }
                            else
                            {
                                // No receivable was found for the original sale, so the full
                                // refund becomes the cash movement.
                                _movimentoCaixa.mvx_valormovimento = valorDevolvidoPdv;
                                movimentoCaixaApp.Incluir(_movimentoCaixa);
                            }
                        }

                        // Fim Gerando o CR da devolução

                        // Obtendo a nota fiscal criada e atualizando com os dados retornados pelo Gestor

                        NotaFiscal _notaFiscal = repNotaFiscal.BuscarPorId(notaFiscal.Id);
                        // The stored note takes the server's id, status, access key and
                        // complementary information. On the DAV path this replaces the locally
                        // generated DAV key.
                        _notaFiscal.ntf_id = (long)resultGestor["ntf_id"];
                        _notaFiscal.ntf_status = (int)resultGestor["ntf_status"];
                        _notaFiscal.ntf_chavenfe = (string)resultGestor["ntf_chavenfe"];
                        _notaFiscal.ntf_infcomplementar = (string)resultGestor["ntf_infcomplementar"];
                        repNotaFiscal.Editar(_notaFiscal);

                        NotaFiscalPdvDTO notaFiscalPdv = new NotaFiscalPdvDTO();
                        // The DTO returned to the caller is filled from the re-read note, so it
                        // carries the server's values rather than the ones built before
                        // submission.
                        notaFiscalPdv.ClienteId = (int)_notaFiscal.ClienteId;
                        notaFiscalPdv.ntf_chavenfe = _notaFiscal.ntf_chavenfe;
                        notaFiscalPdv.ntf_numero = _notaFiscal.ntf_numero;
                        notaFiscalPdv.ntf_status = _notaFiscal.ntf_status;
                        notaFiscalPdv.pes_nome = _notaFiscal.ntf_nomedest;
                        notaFiscalPdv.ntf_dataemissao = _notaFiscal.ntf_dataemissao;
                        notaFiscalPdv.ntf_docfiscal = _notaFiscal.ntf_docfiscal;
                        notaFiscalPdv.ntf_id = _notaFiscal.ntf_id;

                        return notaFiscalPdv;
                    }
                    else
                    {
                        // On a non-OK answer, the cleanup deletes the first item found for this
                        // note's Id and then the note itself, each only if the lookup finds a row.
                        NotaFiscalItem itemExcluir = repNotaFiscalItem.Buscar(nfi => nfi.NotaFiscalId == notaFiscal.Id);
                        if (itemExcluir != null)
                        {
                            repNotaFiscalItem.Deletar(itemExcluir);
                        }

                        NotaFiscal notaExcluir = repNotaFiscal.BuscarPorId(notaFiscal.Id);
                        if (notaExcluir != null)
                        {
                            repNotaFiscal.Deletar(notaExcluir);
                        }


                        // The user gets a generic error alert, and the method returns null without
                        // touching the cash or installments.
                        formPrincipal.EvaluateJs("swal('Não foi possível realizar a devolução da venda!', 'Ocorreu um erro ao realizar a devolução da venda. Um ticket de suporte foi gerado automaticamente, contendo os detalhes técnicos do erro. Caso preferir, entre em contato com nosso suporte técnico para maiores detalhes!', 'error');");
                        return null;
                    }
                }
                catch (Exception ex)
                {
                    // Any exception after the submission is written both to the return log and to
                    // the general error log before deciding what to show.
                    RegistrarLogDevolucao("ERRO PDV", ex.ToString());
                    MelbeTro.PDV.Desktop.Util.RegistrarLogErro.RegistrarErro(ex);

                    // Se a API já devolveu sucesso, a nota existe no Gestor: apenas avisar o lojista
                    if (resultadoDeEnvioApi.Item1 == HttpStatusCode.OK)
                    {
                        // Backslashes, single quotes and line breaks are replaced with spaces,
                        // because the message is embedded inside a single-quoted JavaScript string
                        // passed to EvaluateJs.
                        string msgErro = (ex.Message ?? "").Replace("\\", " ").Replace("'", " ").Replace("\r", " ").Replace("\n", " ");
                        formPrincipal.EvaluateJs("swal('Devolução registrada no Gestor com pendências no PDV!', 'A devolução foi gravada no Gestor, mas ocorreu um erro ao concluir no PDV. Não refaça a devolução; entre em contato com o suporte. Detalhe: " + msgErro + "', 'warning');");
                        return null;
                    }

                    // If the API had not answered OK, the exception produces no alert; it is only
                    // logged and null is returned.
                    return null;
                }
            }
            else
            {
                // Without internet or API access, nothing is read or written, and the user is told
                // to retry or contact support.
                formPrincipal.EvaluateJs("swal('Não foi possível realizar a devolução da venda!', 'Não foi possível estabelecer conexão com Internet ou a API. Caso preferir, entre em contato com nosso suporte técnico para maiores detalhes!', 'error');");
            }
            // Every path other than the successful return reaches null here or returns null
            // earlier.
            return null;
        }
    }
}
