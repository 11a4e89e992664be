/*
 * Integration tests that drive NF-e and NFC-e emission, cancellation, correction letters,
 * manifests of received notes, number-range disabling and several note routes through the
 * application services, against the SEFAZ fixture and the shared PostgreSQL database. The
 * constructor seeds one São Paulo company with location 9201, its A1 certificate and two fiscal
 * series before every test. Private helpers then insert or build a note under a number the test
 * picks and call the service. The assertions read the outcome back from PostgreSQL and from the
 * XML documents kept in the MongoDB repository. Helper order matters: CadastrosDaNota and
 * LocalDoRegimeNormal extend the constructor's seed, and the adjustment, entry and transfer
 * helpers build on them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MelbeTro.Agents.NFe;
using MelbeTro.Application;
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.DTO.API;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Entities.NFe;
using MelbeTro.Domain.Entities.NFe.Servicos.Autorizacao;
using MelbeTro.Domain.Entities.NFe.Servicos.Evento;
using MelbeTro.Domain.Entities.NFe.Servicos.Status;
using MelbeTro.Domain.Enuns;
using MelbeTro.Domain.Services;
using MelbeTro.Domain.Services.NFe;
using MelbeTro.Domain.ValueObjects;
using MelbeTro.Helpers;
using MelbeTro.Tests.Application;
using Newtonsoft.Json.Linq;
using Xunit;
using NotaFiscal = MelbeTro.Domain.Entities.NotaFiscal;
using NotaFiscalItem = MelbeTro.Domain.Entities.NotaFiscalItem;

namespace MelbeTro.Tests.Sefaz
{
    /// <summary>
    /// NfeAppService contra o stand-in da SEFAZ (SefazFixture) sobre o PostgreSQL do fixture: a empresa do
    /// Simples Nacional 92019201000159 em São Paulo, com o certificado A1 de teste na sua configuração de NF-e.
    /// </summary>
    [Collection("BancoDados")]
    public class NfeAppServiceTests : IClassFixture<SefazFixture>
    {
        /// <summary>
        /// Location id passed to every service call that takes a location. It equals the loc_id the
        /// constructor seeds, so the services load the certificate and series inserted there.
        /// </summary>
        private const long Local = 9201;
        /// <summary>
        /// Stored as location 9201's loc_cnpj and copied to location 9202. It is therefore both the
        /// emitter digits inside every expected access key and the recipient CNPJ of the note the
        /// fixture signs in the manifest test.
        /// </summary>
        private const string Cnpj = "92019201000159";
        /// <summary>
        /// xUnit builds one SefazFixture per class and passes the same instance to each test's
        /// constructor. The tests use it for the certificate bytes, a service configuration and
        /// pre-signed notes.
        /// </summary>
        private readonly SefazFixture _sefaz;

        public NfeAppServiceTests(SefazFixture sefaz)
        {
            _sefaz = sefaz;
            using (var contexto = new MelbeTroContext())
            {
                // xUnit calls the constructor once per test, so this seed runs again and again.
                // Every insert carries on conflict do nothing, so repeated runs leave the first
                // rows untouched. ExecuteSqlCommand turns {0}–{3} into parameters: the current
                // time, the CNPJ, the fixture's PFX bytes as the A1 certificate, and a validity
                // one year ahead. Series 9201 (model 55, series "1") and 9202 (model 65, series
                // "2") are the two rows NotaDoPedido chooses between.
                contexto.Database.ExecuteSqlCommand(@"
insert into pais (pse_id, pse_nome, pse_sigla, pse_codigoiso, pse_status, pse_codigobacen) values (9201, 'BRASIL', 'BR', 76, true, '1058') on conflict do nothing;
insert into estado (est_id, pse_id, est_sigla, est_descricao, est_status, est_codigocno) values (9201, 9201, 'SP', 'SAO PAULO', true, '35') on conflict do nothing;
insert into cidade (cid_id, est_id, cid_descricao, cid_capitalestado, cid_capitalpais, cid_ibge, cid_numcepinicial, cid_numcepfinal, cid_status)
  values (9201, 9201, 'SAO PAULO', true, false, 3550308, '01000000', '05999999', true) on conflict do nothing;
insert into cep (cep_id, cep_cep, cid_id) values (9201, '01009201', 9201) on conflict do nothing;
insert into bairro (bai_id, bai_nome, bai_ativo) values (9201, 'CENTRO', true) on conflict do nothing;
insert into logradouro (log_id, log_logradouro) values (9201, 'PRACA DA SE') on conflict do nothing;
insert into logradourocidade (lcd_id, cep_id, log_id, cid_id, bai_id) values (9201, 9201, 9201, 9201, 9201) on conflict do nothing;
insert into usuario (usu_id, usu_email, usu_nome, usu_datainclusao, usu_ultimologin, usu_ativo, usu_admin, usu_usuariopdv, usu_suporte, usu_sac)
  values (9201, 'fiscal@papelariase.com.br', 'FISCAL', {0}, {0}, true, false, false, false, false) on conflict do nothing;
insert into empresa (emp_id, usu_id, emp_nomefantasia, emp_razaosocial, emp_ativa, emp_datainclusao, emp_regimetributario, emp_enquadramentofiscal, emp_usasac)
  values (9201, 9201, 'PAPELARIA SE', 'PAPELARIA SE LTDA', true, {0}, 1, 1, false) on conflict do nothing;
insert into local (loc_id, emp_id, loc_cnpj, loc_cpf, loc_inscricaoestadual, loc_inscricaoestadual_ufestado, lcd_id, loc_numeroestabelecimento, loc_telefone, loc_substitutotributario, loc_ativo,
  loc_cpfresponsavel, loc_datainclusao, loc_matriz, loc_incentivofiscalissqn, loc_centrodistribuicao, loc_tipoemissao, ""loc_ModoCoexistencia"", loc_regimetributario)
  values (9201, 9201, {1}, '', '111111111111', 'SP', 9201, '100', '1133334444', false, true, '', {0}, true, false, false, 1, false, 1) on conflict do nothing;
insert into localconfignfe (lcn_id, loc_id, lcn_certificadoa1, lcn_senhacertificado, lcn_validadecertificado, lcn_ambienteemissao, lcn_tipoemissao, lcn_tipoemissaonfce)
  values (9201, 9201, {2}, '1234', {3}, 2, 1, 1) on conflict do nothing;
insert into modelodocfiscal (mdf_id, mdf_descricao, mdf_ativa) values ('55', 'NF-e', true) on conflict do nothing;
insert into modelodocfiscal (mdf_id, mdf_descricao, mdf_ativa) values ('65', 'NFC-e', true) on conflict do nothing;
insert into seriefiscal (ser_id, mdf_id, loc_id, ser_serie, ser_emitentedocumento, ser_numero, ser_ativo) values (9201, '55', 9201, '1', 0, 1, true) on conflict do nothing;
insert into seriefiscal (ser_id, mdf_id, loc_id, ser_serie, ser_emitentedocumento, ser_numero, ser_ativo) values (9202, '65', 9201, '2', 0, 2, true) on conflict do nothing;
insert into tipooperacao (tip_id, tip_descricao, tip_ativo, tip_finalidadenfe, tip_entradasaida) values (9201, 'VENDA', true, 1, 1) on conflict do nothing;
insert into operacaofiscal (ope_id, loc_id, tip_id, ctg_id, ope_descricao, ope_ativo, ope_calculaicms, ope_calculaissqn, ope_calculapiscofins, ope_calculaipi, ope_calculaicmsst,
  ope_indicadorpresenca, ope_alteracontagerencial, ope_calculacomissao, ope_tipoprecoutilizar, ope_calcularetencao, ope_notaimportacao, ope_notaprodutorrural, ope_codigo)
  values (9201, 9201, 9201, 0, 'VENDA DE MERCADORIA', true, true, false, false, false, false, 1, false, false, 1, false, false, false, 1) on conflict do nothing;
insert into cstorigemmercadoria (orm_id, orm_descricao) values ('0', 'NACIONAL') on conflict do nothing;
insert into unidademedida (ump_id, ump_descricao, ump_casasdecimais) values ('UN', 'UNIDADE', 0) on conflict do nothing;
insert into produto (pro_id, emp_id, orm_id, ump_id, pro_codigo, pro_descricao, pro_produto, pro_servico, pro_materiaprima, pro_usabalanca, pro_ativo, pro_usagrade, pro_eaninvalido, pro_fabricacaopropria, pro_naocontrolaestoque, pro_kitcomposicao)
  values (9201, 9201, '0', 'UN', 501, 'CADERNO 96 FOLHAS', true, false, false, false, true, false, false, false, false, false) on conflict do nothing;
insert into formapagamento (fpg_id, emp_id, fpg_descricao, fpg_ativo, fpg_emiteboleto, fpg_tipopagamento, fpg_principal, fpg_imprimecarne, fpg_tipoavistaaprazo, fpg_padraosistema, fpg_quitacaoantecipacao, fpg_codigo)
  values (9201, 9201, 'DINHEIRO', true, false, 1, true, false, 0, false, false, 1) on conflict do nothing;",
                    DateTime.Now, Cnpj, _sefaz.Pfx, DateTime.Now.AddYears(1));
            }
        }

        /// <summary>
        /// A nota do pedido, número <paramref name="numero"/> do modelo dado (série 1 do 55, série 2 do 65): dois cadernos a
        /// 25,00 pagos em dinheiro, CSOSN 102, para a consumidora de CPF 92019201992 (sem IE) de São Paulo.
        /// </summary>
        private static void NotaDoPedido(long numero, string modelo)
        {
            // Each call opens its own context and disposes it once the SQL has run. The rows are
            // therefore written before Emitir reads them through another context.
            using (var contexto = new MelbeTroContext())
            {
                // One number keys the whole note: ntf_id, ntf_numero, the item id, the ICMS row
                // and the payment all take {0}. Unlike the constructor's seed these inserts have
                // no on conflict clause, so each test passes a number of its own. The amounts
                // agree: the item's 2 × 25 = 50 equals the single payment of 50. For model "65"
                // the ternaries pick series row 9202 and series 2, otherwise 9201 and 1. Status
                // starts at 0.
                contexto.Database.ExecuteSqlCommand(@"
insert into notafiscal (ntf_id, ntf_nroinutilizadosefaz, loc_id, ope_id, ser_id, ntf_serie, ntf_ambiente, ntf_status, ntf_dataemissao, ntf_datainclusao, ntf_tipooperacao, ntf_numero,
  ntf_identificadordestino, ntf_tipoemissao, ntf_cnpjcpfdest, ntf_nomedest, ntf_logradourodest, ntf_numeroenderecodest, ntf_bairrodest, ntf_codigoibgemundest, ntf_municipiodest,
  ntf_ufdest, ntf_cepdest, ntf_bacenpaisdest, ntf_paisdest, ntf_iedest, ntf_iedest_ufestado, ntf_modalidadefrete, ntf_modelo, ntf_finalidade, ntf_tiponota, ntf_docfiscal, ntf_indicadorpresenca, ntf_consumidorfinal)
  values ({0}, false, 9201, 9201, {2}, {3}, 2, 0, {1}, {1}, 1, {0}, 1, 1, '92019201992', 'ANA SOUZA', 'RUA DIREITA', '50', 'CENTRO', 3550308, 'SAO PAULO',
  'SP', '01002000', 1058, 'BRASIL', '', '', 9, {4}, 1, 0, true, 1, 1);
insert into notafiscalitem (nfi_id, ntf_id, pro_id, nfi_numeroitem, nfi_ncm, nfi_cfop, nfi_unidademedida, nfi_qtde, nfi_valorunitario, nfi_compoevalornota,
  nfi_valordesconto, nfi_valoroutros, nfi_valorfrete, nfi_valorseguro) values ({0}, {0}, 9201, 1, '48202000', '5102', 'UN', 2, 25, true, 0, 0, 0, 0);
insert into nfitemicmssimples (nfi_id, nis_origemmercadoria, nis_csosn) values ({0}, 0, '102');
insert into notafiscalformapgto (nfp_id, ntf_id, fpg_id, nfp_valor) values ({0}, {0}, 9201, 50);", numero, DateTime.Now, modelo == "65" ? 9202 : 9201, modelo == "65" ? 2 : 1, modelo);
            }
        }

        /// <summary>
        /// Monta, assina e envia a nota do pedido por NfeAppService: a NF-e por EmitirNota, como NotaFiscalAppService faz, e
        /// a NFC-e por EmitirNfcePdvWeb, a do PDV web, ou, com <paramref name="pdvWeb"/> falso, também por EmitirNota; o SQL
        /// <paramref name="ajuste"/> muda a nota antes do envio.
        /// </summary>
        private static retEnviNFe Emitir(long numero, string modelo = "55", bool pdvWeb = true, string ajuste = null)
        {
            // The note is seeded first so that the ajuste SQL can update or extend its rows by the
            // same number, as the ISSQN test does with nfi_id 9211.
            NotaDoPedido(numero, modelo);
            if (ajuste != null)
                EmpresaTeste.Sql(ajuste);
            using (var contexto = new MelbeTroContext())
            {
                // Note, items and payments are loaded separately because both service entry points
                // take them as arguments. All of them share one context with the service that
                // emits.
                var nota = new NotaFiscalRepository(contexto).BuscarPorId(numero);
                var itens = contexto.Set<NotaFiscalItem>().Where(i => i.ntf_id == numero).ToList();
                var formas = contexto.Set<NotaFiscalFormaPgto>().Where(f => f.ntf_id == numero).ToList();
                // Only model "65" with pdvWeb true goes to EmitirNfcePdvWeb. Model "55" always
                // goes to EmitirNota, whatever pdvWeb says. Both entry points get an empty list of
                // referenced documents.
                return modelo == "65" && pdvWeb ? new NfeAppService(contexto).EmitirNfcePdvWeb(nota, itens, formas, new List<NfeCteReferenciada>())
                    : new NfeAppService(contexto).EmitirNota(nota, itens, formas, new List<NfeCteReferenciada>());
            }
        }

        /// <summary>
        /// A fresh context per call means the status, key and protocol read here are the ones the
        /// service wrote through its own context, not entities cached by the caller.
        /// </summary>
        private static NotaFiscal Nota(long numero)
        {
            using (var contexto = new MelbeTroContext())
                return new NotaFiscalRepository(contexto).BuscarPorId(numero);
        }

        [Fact]
        public void NotaDoPedidoAssinadaAutorizadaEGuardadaComOProtocolo()
        {
            // Single() also asserts that the synchronous reply carries exactly one protocol.
            var protocolo = Emitir(9201).protNFe.Single().infProt;

            Assert.Equal(100, protocolo.cStat);
            var nota = Nota(9201);
            Assert.Equal((int)StatusNFe.Autorizada, nota.ntf_status);
            Assert.Equal(protocolo.chNFe, nota.ntf_chavenfe);
            Assert.Equal(protocolo.nProt, nota.ntf_protocolonfe);
            // The key is checked against the access-key layout: state code 35 (the est_codigocno
            // seeded for SP), year and month, the 14-digit CNPJ, then model, series and number.
            // For note 9201 in series 1 that gives "55" + "001" + "000009201". Only the digits
            // after that prefix are left unchecked.
            Assert.StartsWith("35" + DateTime.Now.ToString("yyMM") + Cnpj + "55001000009201", nota.ntf_chavenfe);

            // The distribution XML is stored compressed in xmlDistribuicao under the key, so it is
            // unzipped before parsing. Single() requires exactly one stored document for the note.
            var xml = NFeHelper.Unzip(new MongoDbRepository<XmlNfe>().BuscarPor(x => x.chaveNfe == nota.ntf_chavenfe).Single().xmlDistribuicao);
            var nfeProc = FuncoesXml.XmlStringParaClasse<nfeProc>(xml);
            Assert.Equal(protocolo.nProt, nfeProc.protNFe.infProt.nProt);
            // Two items at 25,00 give 50,00, written with two decimals in vNF.
            Assert.Contains("<vNF>50.00</vNF>", xml);
        }

        [Fact]
        public void NotaParaDestinatarioDaSuframaEmUfOuMunicipioDaSuframaSemOErro251()
        {
            // A real emission provides a complete signed note. Only its deserialized copy is
            // changed afterwards, and nothing is sent again.
            Emitir(9212);
            string xml = NFeHelper.Unzip(new MongoDbRepository<XmlNfe>().BuscarPor(x => x.chaveNfe == Nota(9212).ntf_chavenfe).Single().xmlDistribuicao);
            var nfe = FuncoesXml.XmlStringParaClasse<nfeProc>(xml).NFe;
            // The recipient gets a SUFRAMA registration. The loop then moves the address across
            // two pairs of UF and municipality code.
            nfe.infNFe.dest.ISUF = "200100002";

            foreach (var (uf, municipio) in new[] { ("AM", 1302603L), ("AP", 1600303L) })
            {
                nfe.infNFe.dest.enderDest.UF = uf;
                nfe.infNFe.dest.enderDest.cMun = municipio;
                // validaNfe checks the object locally, without calling SEFAZ. The error lists of
                // all groups are flattened so one assertion covers every code, and 251 must be
                // absent for both pairs.
                Assert.DoesNotContain(new NfeValidacaoAppService().validaNfe(nfe).SelectMany(c => c.listaErroNfe), e => e.crn_codigo == 251);
            }
        }

        [Fact]
        public void NfceDoPdvWebAutorizadaComQrCodeEGuardada()
        {
            // This goes through EmitirNfcePdvWeb, because the model is "65" and pdvWeb defaults to
            // true.
            var protocolo = Emitir(9206, "65").protNFe.Single().infProt;

            Assert.Equal(100, protocolo.cStat);
            Assert.Equal((int)StatusNFe.Autorizada, Nota(9206).ntf_status);
            // Unlike xmlDistribuicao, xmlDistribuicaoNfe is read as plain text, with no Unzip
            // call.
            string xml = new MongoDbRepository<XmlNfe>().BuscarPor(x => x.chaveNfe == protocolo.chNFe).Single().xmlDistribuicaoNfe;
            // The QR code URL under the SP NFC-e path must carry the protocol's key right after
            // "p=", followed by "|3|2".
            Assert.Contains("/nfce/SP/qrcode?p=" + protocolo.chNFe + "|3|2", xml);
        }

        [Fact]
        public void NfcePorEmitirNotaParaConsumidorFinal()
        {
            // With pdvWeb false, a model "65" note takes the EmitirNota route instead.
            string chave = Emitir(9207, "65", pdvWeb: false).protNFe.Single().infProt.chNFe;

            // The seeded note has ntf_consumidorfinal 1, and the emitted XML must carry it as
            // indFinal 1.
            Assert.Contains("<indFinal>1</indFinal>", NFeHelper.Unzip(new MongoDbRepository<XmlNfe>().BuscarPor(x => x.chaveNfe == chave).Single().xmlDistribuicao));
        }

        [Fact]
        public void ServicoComIssqnLevaAAliquotaNaNota()
        {
            // The ajuste adds service product 9202 and points item 9211 at it. It also gives the
            // item an ISSQN row with base 50, rate 5 and value 2.5, so 50 × 5% = 2.50.
            string chave = Emitir(9211, ajuste: @"
insert into produto (pro_id, emp_id, orm_id, ump_id, pro_codigo, pro_descricao, pro_produto, pro_servico, pro_materiaprima, pro_usabalanca, pro_ativo, pro_usagrade, pro_eaninvalido, pro_fabricacaopropria, pro_naocontrolaestoque, pro_kitcomposicao)
  values (9202, 9201, '0', 'UN', 502, 'ENCADERNACAO', false, true, false, false, true, false, false, false, true, false) on conflict do nothing;
update notafiscalitem set pro_id = 9202 where nfi_id = 9211;
insert into nfitemissqn (nfi_id, nfs_valorbc, nfs_percissqn, nfs_valorissqn, nfs_codigomunicipiofatogerador, nfs_codigolistaservico, nfs_codigoservico, nfs_codigomunicipioincidencia, nfs_codigopais, nfs_exigibilidadeissqn, nfs_incentivofiscal)
  values (9211, 50, 5, 2.5, '3550308', '13.05', '1305', '3550308', '1058', 1, 1);").protNFe.Single().infProt.chNFe;

            // The rate must appear with four decimals and the tax with two, in this element order.
            Assert.Contains("<vAliq>5.0000</vAliq><vISSQN>2.50</vISSQN>", NFeHelper.Unzip(new MongoDbRepository<XmlNfe>().BuscarPor(x => x.chaveNfe == chave).Single().xmlDistribuicao));
        }

        [Fact]
        public void CancelamentoDaNotaAutorizada()
        {
            Emitir(9202);
            string chave = Nota(9202).ntf_chavenfe;

            // Cancelar returns a value that the test casts. Any other reply type throws
            // InvalidCastException here rather than failing an assertion.
            var retorno = (retEnvEvento)new NfeAppService().Cancelar(Local, chave, "Cancelamento por erro no pedido do cliente");

            // retEvento[0] is the first event result in the reply. 135 is the code the event tests
            // in this class expect on success.
            Assert.Equal(135, retorno.retEvento[0].infEvento.cStat);
            Assert.Equal((int)StatusNFe.Cancelada, Nota(9202).ntf_status);
            // Exactly one cancellation XML must be kept for the key.
            Assert.Single(new MongoDbRepository<XmlCancelamentoNfe>().BuscarPor(x => x.chaveNfe == chave));
            // After the cancellation, the event query for the same key must answer with cStat 101.
            Assert.Equal(101, new NfeAppService().ConsultaEventosNfe(Local, chave).Retorno.cStat);
        }

        [Fact]
        public void CartaDeCorrecaoRegistradaComSequencia()
        {
            Emitir(9203);
            string chave = Nota(9203).ntf_chavenfe;
            // A destinatária recebe cada CC-e por e-mail (stand-in do MailGun).
            Application.EmpresaTeste.Pessoa(9201, 9203, "ANA SOUZA");
            // Links the note to person 9203 and gives that person a principal e-mail flagged to
            // receive NF-e. That address is where each correction letter is expected.
            Application.EmpresaTeste.Sql(@"update notafiscal set pes_id = 9203 where ntf_id = 9203;
insert into pessoaemail (pes_id, pem_email, pem_enviarnfe, pem_enviarboleto, pem_enviarpromocao, pem_enviarcobranca, pem_enviarvencparcela, pem_emailprincipal, pem_ativo)
  values (9203, 'ana@teste.com.br', true, false, false, false, false, true, true);");
            // The base URL comes from the MailGun.UrlBase app setting. TrimEnd followed by "/"
            // makes it end in exactly one slash, whether or not the setting has one. The server
            // starts before the events and is disposed only after both, and Mensagens is still
            // read afterwards.
            var mailGun = new MailGunServer.ServidorMailGun(System.Configuration.ConfigurationManager.AppSettings["MailGun.UrlBase"].TrimEnd('/') + "/");
            mailGun.Iniciar();

            // Two letters go out on the same key, so the second must get the next sequence number.
            var primeira = (retEnvEvento)new NfeAppService().EmitirCartaCorrecao(Local, chave, "Numero do endereco do destinatario e 52");
            var segunda = (retEnvEvento)new NfeAppService().EmitirCartaCorrecao(Local, chave, "Bairro do destinatario e SE, nao CENTRO");
            mailGun.Dispose();

            Assert.Equal(135, primeira.retEvento[0].infEvento.cStat);
            Assert.Equal(135, segunda.retEvento[0].infEvento.cStat);
            // The stored sequences are sorted before comparison, so the order the repository
            // returns them in does not matter; they must be exactly 1 and 2.
            Assert.Equal(new[] { 1, 2 }, new MongoDbRepository<XmlCartaCorrecaoNfe>().BuscarPor(x => x.chaveNfe == chave).Select(x => x.sequenciaEvento).OrderBy(s => s));
            // One message per letter is expected, matched on recipient, subject and a body naming
            // note 9203.
            Assert.Equal(2, mailGun.Mensagens.Count(m => m.Para.Contains("ana@teste.com.br") && m.Assunto == "Gestor web - Sistema de Gestão" && m.Html.Contains("carta de correção da NF-e nº:9203")));
        }

        [Fact]
        public void NotaRecebidaListadaManifestadaEBaixada()
        {
            // The configuration comes from the fixture. The fixture then signs note 9205 with the
            // recipient set to this location's CNPJ.
            var configuracao = _sefaz.Configuracao();
            var nfe = _sefaz.NotaAssinada(configuracao, 9205, cnpjDestinatario: Cnpj);
            // Id is "NFe" followed by the 44-digit key, so Substring(3) leaves only the key.
            string chave = nfe.infNFe.Id.Substring(3);
            // The note is authorized straight through ServicosNFe, bypassing NfeAppService, so the
            // local tables know nothing of it until Monitoramento runs.
            new ServicosNFe(configuracao).NFeAutorizacao(GeradorNumeroLoteNFe.Gerar(), IndicadorSincronizacao.Sincrono, new List<MelbeTro.Domain.Entities.NFe.NFe> { nfe });

            // Monitoramento must fetch the notes addressed to the location and record this key
            // exactly once in NfeDestinada.
            new NfeAppService().Monitoramento(Local);
            using (var contexto = new MelbeTroContext())
                Assert.Single(contexto.Set<NfeDestinada>().Where(n => n.nfd_chavenfe == chave).ToList());

            // The manifest comes before DownloadNFe. The download must then return true and store
            // the full nfeProc under the key.
            var manifesto = (retEnvEvento)new NfeAppService().ManifestarNFe(Local, TipoManifesto.CienciaEmissao, chave);
            Assert.Equal(135, manifesto.retEvento[0].infEvento.cStat);
            Assert.True(new NfeAppService().DownloadNFe(Local, chave));
            Assert.StartsWith("<nfeProc", new MongoDbRepository<XmlNfe>().BuscarPor(x => x.chaveNfe == chave).Single().xmlDistribuicaoNfe);
        }

        /// <summary>
        /// O que a nota pela rota precisa além do fixture: a cliente, o NCM do caderno (IPI de 10%), o ICMS do Simples (CSOSN 102)
        /// de SP para SP, a forma "outros" e a série 1 com o último número dado.
        /// </summary>
        private static void CadastrosDaNota(int ultimoNumero)
        {
            // The inserts use on conflict do nothing, but both updates run on every call. The
            // operation starts calculating IPI, and series 9201's last number becomes
            // ultimoNumero. The next note therefore takes ultimoNumero + 1: 9230 gives 9231, and
            // 9220 gives 9221. The NCM carries 10 as its percentage with exit CST 50, and payment
            // form 9202 has type 99.
            EmpresaTeste.Sql(@"
insert into pessoa (pes_id, emp_id, pes_nome, pes_fisicajuridica, pes_datainclusao, pes_ativo, pes_cliente, pes_fornecedor, pes_vendedor, pes_transportador, pes_funcionario, pes_motorista, pes_orgaopublico, pes_contato, pes_parceiro)
  values (9201, 9201, 'ANA SOUZA', 1, {0}, true, true, false, false, false, false, false, false, false, false) on conflict do nothing;
insert into pessoafisica (pef_id, pes_id, pef_cpf, pef_produtorrural) values (9201, 9201, '92019201992', false) on conflict do nothing;
insert into cstipincm (cip_id, cip_descricao) values ('50', 'SAIDA TRIBUTADA') on conflict do nothing;
insert into ncm (ncm_id, emp_id, ncm_codigo, ncm_descricao, ncm_percentual, cip_saida, ncm_ativo) values (9201, 9201, '48202000', 'CADERNOS', 10, '50', true) on conflict do nothing;
update operacaofiscal set ope_calculaipi = true where ope_id = 9201;
insert into tributacaoicms (icm_id, emp_id, icm_descricao, icm_ativo) values (9201, 9201, 'PAPELARIA', true) on conflict do nothing;
insert into csosn (cso_id, cso_descricao) values ('102', 'TRIBUTADA SEM PERMISSAO DE CREDITO') on conflict do nothing;
insert into icmsorigemdestino (iod_id, icm_id, cso_id, iod_uforigem, iod_ufdestino, iod_percicms, iod_percicmsreducaobc, iod_percdiferimentoicms) values (9201, 9201, '102', 'SP', 'SP', 0, 0, 0) on conflict do nothing;
insert into formapagamento (fpg_id, emp_id, fpg_descricao, fpg_ativo, fpg_emiteboleto, fpg_tipopagamento, fpg_principal, fpg_imprimecarne, fpg_tipoavistaaprazo, fpg_padraosistema, fpg_quitacaoantecipacao, fpg_codigo)
  values (9202, 9201, 'OUTROS', true, false, 99, false, false, 0, false, false, 2) on conflict do nothing;
update seriefiscal set ser_ultimonumemitido = {1} where ser_id = 9201;", DateTime.Now, ultimoNumero);
        }

        /// <summary>O local 9202, da empresa 9202, do Regime Normal, com o mesmo CNPJ e certificado do 9201 e a série 3 do modelo 55.</summary>
        private static void LocalDoRegimeNormal()
        {
            // Location 9202 is copied with insert … select from location 9201, so the
            // constructor's seed must already exist. The CNPJ, state registration, certificate and
            // validity all come from there. Company and location both get regime 3. Series 9203
            // starts at last number 0, but on conflict do nothing leaves an existing series alone,
            // so its numbering carries on between calls.
            EmpresaTeste.Sql(@"
insert into empresa (emp_id, usu_id, emp_nomefantasia, emp_razaosocial, emp_ativa, emp_datainclusao, emp_regimetributario, emp_enquadramentofiscal, emp_usasac)
  values (9202, 9201, 'PAPELARIA SE', 'PAPELARIA SE LTDA', true, {0}, 3, 1, false) on conflict do nothing;
insert into local (loc_id, emp_id, loc_cnpj, loc_cpf, loc_descricao, loc_inscricaoestadual, loc_inscricaoestadual_ufestado, lcd_id, loc_numeroestabelecimento, loc_telefone, loc_substitutotributario, loc_ativo,
  loc_cpfresponsavel, loc_datainclusao, loc_matriz, loc_incentivofiscalissqn, loc_centrodistribuicao, loc_tipoemissao, ""loc_ModoCoexistencia"", loc_regimetributario)
  select 9202, 9202, loc_cnpj, '', 'PAPELARIA SE', loc_inscricaoestadual, 'SP', 9201, '100', '1133334444', false, true, '', {0}, true, false, false, 1, false, 3 from local where loc_id = 9201 on conflict do nothing;
insert into localconfignfe (lcn_id, loc_id, lcn_certificadoa1, lcn_senhacertificado, lcn_validadecertificado, lcn_ambienteemissao, lcn_tipoemissao, lcn_tipoemissaonfce)
  select 9202, 9202, lcn_certificadoa1, '1234', lcn_validadecertificado, 2, 1, 1 from localconfignfe where loc_id = 9201 on conflict do nothing;
insert into seriefiscal (ser_id, mdf_id, loc_id, ser_serie, ser_emitentedocumento, ser_numero, ser_ultimonumemitido, ser_ativo) values (9203, '55', 9202, '3', 0, 3, 0, true) on conflict do nothing;", DateTime.Now);
        }

        /// <summary>
        /// A NF-e de ajuste (débito de ICMS) que a rota NotaFiscalDebitoCredito/Incluir emite para o local 9202; com
        /// <paramref name="editar"/>, a mesma rota grava de novo essa nota.
        /// </summary>
        private static NotaFiscal NotaDeAjuste(bool emitir = true, NotaFiscal editar = null)
        {
            // Operation 9201 of company 9202, with CFOP 1949 and tax type 1, is the one the DTO
            // below references by id.
            LocalDoRegimeNormal();
            EmpresaTeste.Sql("insert into operacaodebitocredito (odc_id, emp_id, odc_descricao, odc_tipoimposto, odc_cfop) values (9201, 9202, 'ESTORNO DE CREDITO', 1, '1949') on conflict do nothing;");
            // With editar null, ntf_id and ntf_numero are null and the route creates a note. With
            // editar set, the route saves that note again under its own id and number. emitirNfe
            // decides whether the note is sent. The 18 on a base of 100 is 18%. The recipient DTO
            // is left empty, and the contributor is location 9202 with series 9203.
            return new NotaFiscalDebitoCreditoAppService().Incluir(new NotaFiscalDebitoCredito
            {
                ntf_id = editar?.ntf_id, ntf_numero = editar?.ntf_numero, ntf_dataemissao = DateTime.Now, emitirNfe = emitir, tiponota = 1, baseCalculo = 100m, valorDebitoCredito = 18m, informacao = "ESTORNO DE CREDITO DE ICMS",
                dadosContribuinte = new DadosContribuinteDTO { loc_id = 9202, emp_regimetributario = 3, est_sigla = "SP" }, dadosDestinatario = new NotaFiscalDebitoCredito.DadosDestinatario(),
                operacao = new OperacaoDebitoCreditoDTO { odc_id = 9201, odc_tipoImposto = 1, cfo_cfop = "1949" },
                serieFiscal = new MelbeTro.Domain.DTO.API.SerieFiscal { ser_id = 9203, ser_numero = 3 }
            });
        }

        [Fact]
        public void NotaDeAjusteDoRegimeNormalLevaOIcms90()
        {
            var nota = NotaDeAjuste();

            // The values are compared as arrays, so a failure shows cStat and status together.
            Assert.Equal(new object[] { 100, (int)StatusNFe.Autorizada }, new object[] { nota.ntf_cstat, nota.ntf_status });
            string xml = new MongoDbRepository<XmlNfe>().BuscarPor(x => x.chaveNfe == nota.ntf_chavenfe).Single().xmlDistribuicaoNfe;
            // A regime-3 location must produce the ICMS90 group and no Simples Nacional group.
            Assert.Contains("<ICMS90>", xml);
            Assert.DoesNotContain("ICMSSN", xml);
        }

        [Fact]
        public void NotaDeAjusteComOProprioLocalComoDestinatarioEditada()
        {
            // Neither call emits, so the edit works on a saved note that was never sent.
            var nota = NotaDeAjuste(emitir: false);

            // Passing the saved note makes the route save it again under the same id and number.
            NotaDeAjuste(emitir: false, editar: nota);

            // With the location itself as recipient, the edit must leave the note without a
            // person.
            Assert.Null(Nota(nota.ntf_id).pes_id);
        }

        [Fact]
        public void NotaDeAjusteCanceladaNaSefaz()
        {
            var nota = NotaDeAjuste();

            // Cancels through NotaFiscalAppService by ntf_id, sent as a JSON body with the
            // justification, instead of by key and location.
            var retorno = new NotaFiscalAppService().Cancelar(JObject.FromObject(new { nota.ntf_id, justificativa = "Ajuste lancado em duplicidade no periodo" }));

            // Assert.IsType both checks and casts the returned object before the event code is
            // read.
            Assert.Equal(135, Assert.IsType<retEnvEvento>(retorno).retEvento[0].infEvento.cStat);
            Assert.Equal((int)StatusNFe.Cancelada, Nota(nota.ntf_id).ntf_status);
        }

        [Fact]
        public void NotaDeAjusteSemProtocoloNoLoteNemNaConsultaFicaEmitindoComAChave()
        {
            // The SEFAZ takes the batch and rejects the note later (its number was disabled), so the key query finds no protocol.
            LocalDoRegimeNormal();
            // This makes 9291 the next number of series 9203.
            EmpresaTeste.Sql("update seriefiscal set ser_ultimonumemitido = 9290 where ser_id = 9203;");
            // Number 9291 is disabled at SEFAZ for location 9202 before the adjustment note takes
            // it.
            new NfeAppService().InutilizarNumeracao(9202, 9201, new List<MelbeTro.Domain.DTO.NFe.InutilizacaoNFeDTO> { new MelbeTro.Domain.DTO.NFe.InutilizacaoNFeDTO { ser_id = 9203, numeroInicial = 9291, numeroFinal = 9291 } });

            // The adjustment takes 9291 from the series, a number SEFAZ has already disabled.
            var nota = NotaDeAjuste();

            // No protocol came back, so the note keeps cStat 103 and status Emitindo. The computed
            // key is still stored.
            Assert.Equal(new object[] { 103, (int)StatusNFe.Emitindo }, new object[] { nota.ntf_cstat, nota.ntf_status });
            // Series 3 and number 9291 give "55" + "003" + "000009291" inside the key.
            Assert.StartsWith("35" + DateTime.Now.ToString("yyMM") + Cnpj + "55003000009291", nota.ntf_chavenfe);
        }

        /// <summary>
        /// A supplier's NF-e taken in from its XML at the local 9202 (Regime Normal) by NotaFiscalEntrada/Incluir: an item of
        /// CST 00, with neither ST nor relief, paid from the till.
        /// </summary>
        private static NotaFiscal NotaDeEntradaDoXml()
        {
            // Seeds the supplier and its CNPJ, a supplier record, an address type, country 33 and
            // a till account for location 9202, all dated yesterday with on conflict do nothing.
            // The CFOP correlations map entry 1102 to exit 5102 for note type 1, and to exit 5202
            // for type 3.
            LocalDoRegimeNormal();
            EmpresaTeste.Sql(@"
insert into pessoa (pes_id, emp_id, pes_nome, pes_fisicajuridica, pes_datainclusao, pes_ativo, pes_cliente, pes_fornecedor, pes_vendedor, pes_transportador, pes_funcionario, pes_motorista, pes_orgaopublico, pes_contato, pes_parceiro)
  values (9202, 9202, 'TORREFACAO LTDA', 2, {0}, true, false, true, false, false, false, false, false, false, false) on conflict do nothing;
insert into pessoajuridica (pej_id, pes_id, pej_cnpj, pej_baixadoreceita, pej_naoimprimirduplicatas) values (9202, 9202, '93093093000127', false, false) on conflict do nothing;
insert into fornecedor (for_id, pes_id, for_codigo, for_ativo, for_datainclusao, for_dataalteracao) values (9202, 9202, 1, true, {0}, {0}) on conflict do nothing;
insert into tipoendereco (tpe_id, tpe_descricao, tpe_ativo) values (1, 'COMERCIAL', true) on conflict do nothing;
insert into pais (pse_id, pse_nome, pse_sigla, pse_codigoiso, pse_codigobacen, pse_status) values (33, 'BRASIL', 'BR', 76, '1058', true) on conflict do nothing;
insert into tipocontacorrente (tcc_id, tcc_descricao, tcc_tipoconta) values (1, 'CAIXA', 1) on conflict do nothing;
insert into contacorrente (ctc_id, emp_id, loc_id, tcc_id, ctc_descricao, ctc_cepagencia, ctc_ativo, ctc_dataultimofechamento) values (9202, 9202, 9202, 1, 'CAIXA', '', true, {0}) on conflict do nothing;
insert into correlacaocfop (crr_id, cfop_entrada, cfop_saida, crr_tiponota) values (920201, '1102', '5102', 1), (920202, '1102', '5202', 3) on conflict do nothing;", DateTime.Today.AddDays(-1));
            // The body mirrors a supplier XML import: the supplier's key, number 4321 and series
            // "1", a protocol and authorization time, shipping mode 9, and no installments or
            // payment forms.
            return new NotaFiscalEntradaAppService().Incluir(9202, 9202, new NotaFiscalEntrada
            {
                ctc_id = 9202, ntf_ambiente = 2, ntf_identificadordestino = 1, ntf_tipoemissao = 1, ntf_modelo = "55", ntf_protocolonfe = "135260000099999", dataautorizacao = DateTime.Now,
                transportadora = new NotaFiscalTransportadora { ntf_modalidadefrete = 9 },
                dadosFornecedor = new DadosFornecedorEntrada
                {
                    nomeEmpresa = "TORREFACAO LTDA", ntf_nomefantasiaemitente = "TORREFACAO", ntf_cnpjcpfemit = "93093093000127", ntf_ieemitente = "110042490114", ntf_ufemitente = "SP", ntf_codigoibgemunemitente = 3550308,
                    endereco = new EnderecoFornecedorEntrada { ntf_logradouroemitente = "RUA DO CAFE", ntf_numeroenderecoemitente = "5", ntf_bairroemitente = "CENTRO", ntf_municipioemitente = "SAO PAULO", est_sigla = "SP", ntf_cepemitente = "01009201", ntf_bacenpaisemitente = 1058, ntf_paisemitente = "BRASIL" }
                },
                dadosDestinatario = new DadosNotaEntrada { ntf_chavenfe = "35261293093093000127550010000043211000043210", ntf_numero = 4321, ser_id = 9203, ser_serie = "1", ntf_dataemissao = DateTime.Today, ntf_datainclusao = DateTime.Today, ntf_dhsaient = DateTime.Now },
                itensNf = new List<ItemNotaEntrada>
                {
                    new ItemNotaEntrada
                    {
                        // The item values agree: 2 × 25 = 50 as the ICMS base, 18% of 50 = 9, and
                        // the package line repeats 2 units at 25. The item is mapped to product
                        // 9201, and 50 matches vlrTotalNfe.
                        nfi_ncm = "48202000", nfi_cfop = "5102", nfi_unidademedida = "UN", nfi_qtde = 2, nfi_valorunitario = 25m, cet_codigo = "9999999", nfi_qtdeembalagem = 2, nfi_vlrunitembalagem = 25m,
                        nfi_undmedembalagem = "UN", produtoMelbeTro = new ProdutoMelbeTro { pro_id = 9201 }, listaDeItens = new List<ListaDeItens>(),
                        nig_origemmercadoria = 0, nig_cst = 0, nig_valorbc = 50m, nig_percicms = 18m, nig_valoricms = 9m
                    }
                },
                faturamento = new FaturamentoEntrada { duplicatas = new List<DuplicataEntrada>(), formaPgto = new List<NotaFiscalFaturamento>() },
                totaisNf = new TotaisNotaEntrada { vlrTotalNfe = 50m }
            });
        }

        [Fact]
        public void EstornoDaNotaDeEntradaDoXmlGuardadoEAutorizado()
        {
            var entrada = NotaDeEntradaDoXml();

            // Estorno takes the entry note's ntf_id in a JSON body. It returns the SEFAZ reply for
            // a new note that it emits.
            var retorno = new NotaFiscalAppService().Estorno(JObject.FromObject(new { entrada.ntf_id, justificativa = "Mercadoria devolvida ao fornecedor" }));

            // The new note is found by the key in that reply, not by the entry note's id.
            var protocolo = retorno.protNFe.Single().infProt;
            Assert.Equal(100, protocolo.cStat);
            using (var contexto = new MelbeTroContext())
            {
                var estorno = contexto.Set<NotaFiscal>().Single(n => n.ntf_chavenfe == protocolo.chNFe);
                // The new note must be authorized and typed as a return (Devolucao).
                Assert.Equal(new object[] { (int)StatusNFe.Autorizada, (int)TipoNota.Devolucao }, new object[] { estorno.ntf_status, estorno.ntf_tiponota });
                var item = contexto.Set<NotaFiscalItem>().Single(i => i.ntf_id == estorno.ntf_id);
                // The entry item's CST 0 must come back on the return's ICMS row as the text "00".
                Assert.Equal("00", contexto.Set<NfItemIcms>().Single(i => i.nfi_id == item.nfi_id).nig_cst);
            }
        }

        /// <summary>
        /// A transferência do local 9201 para o 9202, em SP, de três cadernos do ICMS <paramref name="icms"/>, com o regime dado
        /// ao remetente.
        /// </summary>
        private static JObject Transferencia(int regime = 1, int icms = 9201)
        {
            // Series 9201 gets last number 9220, so the transfer takes 9221. The product is then
            // tied to NCM 9201 and its 10% IPI.
            CadastrosDaNota(9220);
            LocalDoRegimeNormal();
            EmpresaTeste.Sql("update produto set ncm_id = 9201 where pro_id = 9201;");
            // The body is JSON text with unquoted and single-quoted names, which JObject.Parse
            // accepts. regime and icms are spliced in as numbers. The recipient is location 9202
            // with the same CNPJ, and the single item is 3 units at 10 under CFOP 5152.
            return JObject.Parse(@"{ ntf_dataemissao: '" + DateTime.Now.ToString("s") + @"', serieFiscal: { ser_id: 9201, ser_numero: 1 }, transporte: { ntf_modalidadefrete: 9 },
                dadosContribuinte: { loc_id: 9201, est_sigla: 'SP', emp_regimetributario: " + regime + @", emp_enquadramentofiscal: 1 },
                dadosDestinatario: { loc_id: { loc_id: 9202, loc_cnpj: { numero: '92019201000159' }, loc_descricao: 'PAPELARIA SE', loc_numeroestabelecimento: '100', loc_telefone: '1133334444',
                    loc_inscricaoestadual: { numeroInscricaoEstadual: '110042490114' }, loc_email: { endereco: null }, endereco: { pse_codigobacen: '1058', pse_nome: 'BRASIL', est_sigla: 'SP',
                    log_logradouro: 'PRACA DA SE', bai_nome: 'CENTRO', cid_ibge: 3550308, cid_descricao: 'SAO PAULO', cep_cep: '01009201' } } },
                listaItemNotaFiscal: [ { pro_id: 9201, icm_id: { icm_id: " + icms + @" }, ump_id: 'UN', nfi_qtde: 3, nfi_valorunitario: 10, nfi_cfop: '5152' } ] }");
        }

        [Fact]
        public void TransferenciaIncluidaNumeradaPelaSerieEAutorizada()
        {
            // The note must take 9221, one past the 9220 set by CadastrosDaNota, and be
            // authorized.
            var nota = new NotaFiscalTransferenciaAppService().Incluir(Transferencia(), Local);

            Assert.Equal(new object[] { 9221L, (int)StatusNFe.Autorizada }, new object[] { nota.ntf_numero, nota.ntf_status });
        }

        [Fact]
        public void TransferenciaDoRegimeNormalComIcmsSemRegraRecusadaPorFaltarOCst()
        {
            // Regime 3 is sent for the sender. ICMS 9202 is inserted with no icmsorigemdestino
            // row, unlike 9201, which carries the CSOSN 102 rule.
            var corpo = Transferencia(3, 9202);
            EmpresaTeste.Sql("insert into tributacaoicms (icm_id, emp_id, icm_descricao, icm_ativo) values (9202, 9201, 'SEM REGRA', true) on conflict do nothing;");

            // The inclusion must throw ArgumentException with this message instead of returning a
            // note.
            var erro = Assert.Throws<ArgumentException>(() => new NotaFiscalTransferenciaAppService().Incluir(corpo, Local));

            Assert.Equal("O CST ICMS não foi informado!", erro.Message);
        }

        /// <summary>O corpo da rota NotaFiscal/Incluir: dois cadernos a 25,00 na série 1 para a cliente 9201, sem frete, pagos em "outros".</summary>
        private static JObject CorpoDaNota()
        {
            // Two units at 25 give 50 in products. The 10% IPI set up by CadastrosDaNota adds 5,
            // which is why the payment is 55. Payment form 9202 and person 9201 also come from
            // CadastrosDaNota, so it must run first.
            return JObject.Parse(@"{ ope_id: 9201, ser_id: 9201, ntf_docfiscal: true, ntf_dataemissao: '" + DateTime.Now.ToString("s") + @"', ntf_indicadorpresenca: 1, ntf_consumidorfinal: 1,
                notaFiscalDestinatario: { pes_id: 9201, pes_fisicajuridica: 1, ntf_nomedest: 'ANA SOUZA', ntf_cnpjcpfdest: '92019201992', ntf_logradourodest: 'RUA DIREITA',
                    ntf_numeroenderecodest: '50', ntf_bairrodest: 'CENTRO', ntf_cepdest: { cep: '01009201' }, ntf_ufdest: 'SP' },
                notaFiscalTransportadora: { ntf_modalidadefrete: 9, ntf_dhsaient: '" + DateTime.Now.ToString("s") + @"' },
                notaFiscalItem: [ { pro_id: 9201, nfi_numeroitem: 1, nfi_qtde: 2, nfi_valorunitario: 25, nfi_cfop: { cfop: '5102' }, icm_id: 9201, nfi_ncm: { ncm: '48202000' } } ],
                notaFiscalFaturamento: [ { fpg_id: 9202, nfp_valor: 55 } ] }");
        }

        [Fact]
        public void NotaIncluidaPelaRotaComIpiAutorizada()
        {
            // Last number 9230, so the note must be numbered 9231.
            CadastrosDaNota(9230);

            // The JSON is bound to the API NotaFiscal DTO before IncluirNF receives it.
            var nota = new NotaFiscalAppService().IncluirNF(9201, Local, CorpoDaNota().ToObject<MelbeTro.Domain.DTO.API.NotaFiscal>());

            Assert.Equal(new object[] { 9231L, (int)StatusNFe.Autorizada }, new object[] { nota.ntf_numero, Nota(nota.ntf_id).ntf_status });
            string xml = NFeHelper.Unzip(new MongoDbRepository<XmlNfe>().BuscarPor(x => x.chaveNfe == nota.ntf_chavenfe).Single().xmlDistribuicao);
            // The IPI group must carry 50 × 10% = 5.00 under CST 50.
            Assert.Contains("<IPITrib><CST>50</CST><vBC>50.00</vBC><pIPI>10.0000</pIPI><vIPI>5.00</vIPI></IPITrib>", xml);
            // The note total must be 50 + 5 = 55, matching the payment.
            Assert.Contains("<vNF>55.00</vNF>", xml);
        }

        [Fact]
        public void NotaIncluidaEnquantoOutraNumeraASerieLevaONumeroSeguinte()
        {
            CadastrosDaNota(9260);
            using (var contexto = new MelbeTroContext())
            using (var outraNota = contexto.Database.BeginTransaction())
            {
                // Outra nota da série 1 toma o número 9261 e só faz o commit depois que esta começou a ser incluída.
                contexto.Database.ExecuteSqlCommand("update seriefiscal set ser_ultimonumemitido = 9261 where ser_id = 9201");
                // The inclusion runs on a pool thread while this transaction holds series row 9201
                // updated to 9261, not yet committed.
                var inclusao = System.Threading.Tasks.Task.Run(() => new NotaFiscalAppService().IncluirNF(9201, Local, CorpoDaNota().ToObject<MelbeTro.Domain.DTO.API.NotaFiscal>()));
                // The pause gives the inclusion time to reach the series before the commit.
                System.Threading.Thread.Sleep(2000);
                // Committing makes 9261 visible and releases the row held by this transaction.
                outraNota.Commit();

                // 9262 holds only if the inclusion's numbering waits for the other transaction's
                // 9261. Using the committed 9260 would have given 9261 a second time. Result
                // blocks until the task ends and rethrows any failure wrapped in an
                // AggregateException.
                Assert.Equal(9262L, inclusao.Result.ntf_numero);
            }
        }

        [Fact]
        public void NotaComVolumesSemTransportadorIncluidaEAutorizada()
        {
            CadastrosDaNota(9270);
            var corpo = CorpoDaNota();
            // Shipping mode 1 with two volumes, while the body names no carrier.
            corpo["notaFiscalTransportadora"]["ntf_modalidadefrete"] = 1;
            corpo["notaFiscalTransportadora"]["nvl_qtdevolumes"] = 2;

            var nota = new NotaFiscalAppService().IncluirNF(9201, Local, corpo.ToObject<MelbeTro.Domain.DTO.API.NotaFiscal>());

            Assert.Equal((int)StatusNFe.Autorizada, Nota(nota.ntf_id).ntf_status);
        }

        [Fact]
        public void NfeDoFornecedorComIcms90SemStLida()
        {
            // The 44-digit key is reused in the Id and in the protocol.
            string chave = "35261293093093000127550010000092801000092801";
            // A hand-built nfeProc addressed to this CNPJ. It has one item of 2 × 25 = 50 under
            // ICMS90 with modBC 3, base 50, 18% and tax 9, and no ST fields.
            string xml = "<nfeProc versao=\"4.00\" xmlns=\"http://www.portalfiscal.inf.br/nfe\"><NFe><infNFe versao=\"4.00\" Id=\"NFe" + chave + "\"><ide><mod>55</mod><serie>1</serie><nNF>9280</nNF>"
                + "<dhEmi>" + DateTime.Now.ToString("s") + "</dhEmi><tpNF>1</tpNF><idDest>1</idDest><tpEmis>1</tpEmis><tpAmb>2</tpAmb><finNFe>1</finNFe></ide>"
                + "<emit><CNPJ>93093093000127</CNPJ><xNome>TORREFACAO LTDA</xNome><enderEmit><cMun>3550308</cMun><UF>SP</UF><cPais>1058</cPais></enderEmit></emit>"
                + "<dest><CNPJ>" + Cnpj + "</CNPJ><xNome>PAPELARIA SE LTDA</xNome><enderDest><cMun>3550308</cMun><UF>SP</UF><cPais>1058</cPais></enderDest></dest>"
                + "<det nItem=\"1\"><prod><cProd>1</cProd><xProd>CADERNO</xProd><NCM>48202000</NCM><CFOP>5102</CFOP><uCom>UN</uCom><qCom>2</qCom><vUnCom>25</vUnCom><vProd>50</vProd></prod>"
                + "<imposto><ICMS><ICMS90><orig>0</orig><CST>90</CST><modBC>3</modBC><vBC>50</vBC><pICMS>18</pICMS><vICMS>9</vICMS></ICMS90></ICMS>"
                + "<PIS><PISNT><CST>07</CST></PISNT></PIS><COFINS><COFINSNT><CST>07</CST></COFINSNT></COFINS></imposto></det>"
                + "<total><ICMSTot><vProd>50</vProd><vNF>50</vNF></ICMSTot></total><transp><modFrete>9</modFrete></transp></infNFe></NFe>"
                + "<protNFe versao=\"4.00\"><infProt><chNFe>" + chave + "</chNFe><nProt>135260000092801</nProt><cStat>100</cStat></infProt></protNFe></nfeProc>";

            // ValidarNfe takes the XML as Base64 of its UTF-8 bytes.
            var nota = new NotaFiscalEntradaAppService().ValidarNfe(Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(xml)), Local);

            // modBC 3 must come through as nig_modalidadebc. The absent ST mode must stay null
            // rather than take a default.
            Assert.Equal(new int?[] { 3, null }, new[] { nota.ItensNf.Single().nig_modalidadebc, nota.ItensNf.Single().nig_modalidadebcst });
        }

        [Fact]
        public void XmlDaNotaExportado()
        {
            Emitir(9208);

            // The exported text must be the full nfeProc of the emitted note.
            Assert.StartsWith("<nfeProc", new NotaFiscalAppService().ExportarXml(Local, Nota(9208).ntf_chavenfe));
        }

        [Fact]
        public void NotaComCepDoDestinatarioForaDoCadastroDeCepsAbertaPorListarNotaFiscal()
        {
            // This note's recipient CEP is 01002000, which is missing from the cep table; the
            // constructor seeded only 01009201.
            NotaDoPedido(9209, "55");
            // Gives the note an exit date equal to its emission date.
            EmpresaTeste.Sql("update notafiscal set ntf_dhsaient = ntf_dataemissao where ntf_id = 9209;");

            // Listing by location and note id must still return exactly this note.
            var nota = new NotaFiscalAppService().ListarNotaFiscal(Local, 9209).Single();

            Assert.Equal("ANA SOUZA", nota.ntf_nomedest);
        }

        [Fact]
        public void TicketMedioSemDatasContaAsVendasAutorizadas()
        {
            NotaDoPedido(9210, "55");
            // Status 1 is written directly, without any emission.
            EmpresaTeste.Sql("update notafiscal set ntf_status = 1 where ntf_id = 9210;");

            // The result is JSON text. Only a non-zero transaction count is checked, because other
            // notes of location 9201 may count too.
            var ticket = JObject.Parse(new NotaFiscalAppService().RetornaTicketMedio(Local));

            Assert.NotEqual(0, (int)ticket["numeroTransacoes"]);
        }

        [Fact]
        public void ItensDaNotaDaClienteNoCrmComOValorDeCadaItem()
        {
            NotaDoPedido(9213, "55");
            EmpresaTeste.Pessoa(9201, 9201, "ANA SOUZA");
            // Links note 9213 to client 9201 and adds a second item of 1 × 10 with id 921302.
            EmpresaTeste.Sql(@"
insert into cliente (cli_id, pes_id, cli_codigo, cli_naoprotestar, cli_ativo, cli_datainclusao, cli_dataalteracao, cli_vendasomenteavista, cli_clientecontribuinteicms, cli_prospect)
  values (9201, 9201, 9201, false, true, {0}, {0}, false, false, false) on conflict do nothing;
update notafiscal set pes_id = 9201 where ntf_id = 9213;
insert into notafiscalitem (nfi_id, ntf_id, pro_id, nfi_numeroitem, nfi_ncm, nfi_cfop, nfi_unidademedida, nfi_qtde, nfi_valorunitario, nfi_compoevalornota,
  nfi_valordesconto, nfi_valoroutros, nfi_valorfrete, nfi_valorseguro) values (921302, 9213, 9201, 2, '48202000', '5102', 'UN', 1, 10, true, 0, 0, 0, 0);", DateTime.Now);

            // The range is today to today. The filter keeps only note 9213, because other notes of
            // the same client may also be listed.
            var itens = new NotaFiscalAppService().ListaItensNotasClienteCRM(Local, 9201, DateTime.Today, DateTime.Today).Where(i => i.ntf_id == 9213);

            // Ordered by nfi_id, 9213 (2 × 25 = 50) comes before 921302 (1 × 10 = 10).
            Assert.Equal(new[] { 50m, 10m }, itens.OrderBy(i => i.nfi_id).Select(i => i.nfi_valortotalitem));
        }

        [Fact]
        public void StatusDoServico()
        {
            // The reply is cast to the status-service type, and its cStat must be 107.
            var retorno = (retConsStatServ)new NfeAppService().StatusServico(Local);

            Assert.Equal(107, retorno.cStat);
        }

        [Fact]
        public void NFeDoPdvComDigitoDaChaveErradoRejeitadaENaoGuardada()
        {
            // The configuration is built by the service from location 9201's seed, so the fixture
            // signs with that certificate.
            var configuracao = new NfeAppService().ConfiguracaoServicoNFe(Local);
            // The fixture signs note 9204 with a wrong check digit in its key.
            var nfe = _sefaz.NotaAssinada(configuracao, 9204, errarDigito: true);

            // EmitirNFePdv takes the signed XML as UTF-8 bytes instead of note entities.
            var retorno = (retEnviNFe)new NfeAppService().EmitirNFePdv(Local, System.Text.Encoding.UTF8.GetBytes(nfe.ObterXmlString()));

            Assert.Equal(253, retorno.protNFe.Single().infProt.cStat);
            // The rejected note must leave no XML stored under its key.
            Assert.Empty(new MongoDbRepository<XmlNfe>().BuscarPor(x => x.chaveNfe == nfe.infNFe.Id.Substring(3)));
        }

        [Fact]
        public void FaixaInutilizadaNaSefazMarcaANotaEGuardaOProtocolo()
        {
            // Note 9241 falls inside the range 9240–9242 that is being disabled.
            NotaDoPedido(9241, "55");
            var faixa = new MelbeTro.Domain.DTO.NFe.InutilizacaoNFeDTO { ser_id = 9201, numeroInicial = 9240, numeroFinal = 9242 };

            // The call returns one result per range, so Single() takes the only one.
            var retorno = new NfeAppService().InutilizarNumeracao(Local, 9201, new List<MelbeTro.Domain.DTO.NFe.InutilizacaoNFeDTO> { faixa }).Single();

            Assert.Equal(102, retorno.infInut.cStat);
            // The seed set ntf_nroinutilizadosefaz to false, so the disabling itself must mark the
            // note.
            Assert.True(Nota(9241).ntf_nroinutilizadosefaz);
            // The protocol must be stored in InutilizacaoNfe. Single() on location 9201 needs
            // exactly one row there; the adjustment test disables its number for location 9202.
            using (var contexto = new MelbeTroContext())
                Assert.Equal(retorno.infInut.nProt, contexto.Set<InutilizacaoNfe>().Single(i => i.loc_id == Local).inn_protocoloinutilizacao);
        }
    }
}
