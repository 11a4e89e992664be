/*
 * Stores invoices sent through the API in one of two ways. Incluir looks at the payload: a sale
 * that carries dadosDestinatario is stored by IncluirVendaPdv exactly as the PDV issued it. Any
 * other payload goes to IncluirNF. IncluirNF builds the note and numbers it from its series while
 * holding a row lock. It then adds items, payments and transport, closes any linked conditional
 * sale or order, commits, and afterwards hands a fiscal note without a key to NfeAppService for
 * emission. Each path runs inside its own UnitOfWork, and every repository and service it uses is
 * built on that unit's context. EditarNFContingencia later copies the status fields onto a note
 * found by its access key.
 */
using MelbeTro.Data.Repositories;
using MelbeTro.Data.UoW;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.DTO.API;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Enuns;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Domain.ValueObjects;
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using SerieFiscal = MelbeTro.Domain.Entities.SerieFiscal;
using NotaFiscalItem = MelbeTro.Domain.Entities.NotaFiscalItem;

namespace MelbeTro.Application
{
    public partial class NotaFiscalAppService : EntidadeDownloadAppService, INotaFiscalAppService
    {
        #region API

        public MelbeTro.Domain.Entities.NotaFiscal Incluir(long codigoLocal, dynamic notaFiscal)
        {
            // Payloads carrying dadosDestinatario take the PDV path with the dynamic object kept
            // as is.
            if (notaFiscal.dadosDestinatario != null)
                return IncluirVendaPdv(codigoLocal, notaFiscal);
            // The company id is read through a LocalRepository on a fresh context, outside any
            // unit of work. The payload is turned into the typed API DTO by a JSON round trip,
            // JToken.FromObject followed by ToObject.
            return IncluirNF(new LocalRepository(new Data.Context.MelbeTroContext()).BuscarPorId(codigoLocal).emp_id, codigoLocal, Newtonsoft.Json.Linq.JToken.FromObject((object)notaFiscal).ToObject<MelbeTro.Domain.DTO.API.NotaFiscal>());
        }

        public MelbeTro.Domain.Entities.NotaFiscal Editar(long codigoEmpresa, long codigoLocal, dynamic notaFiscal)
        {
            // Uses the same JSON round trip as Incluir, but the company comes from the caller and
            // there is no PDV branch, so every payload reaches EditarNF.
            return EditarNF(codigoEmpresa, codigoLocal, Newtonsoft.Json.Linq.JToken.FromObject((object)notaFiscal).ToObject<MelbeTro.Domain.DTO.API.NotaFiscal>());
        }

        /// <summary>
        /// The sale the PDV sends up its queue (entity NotaFiscal): its local note, already issued by the PDV, with
        /// dadosDestinatario.pes_id, itens and formasPagamento. Kept once per access key with the PDV's number, key, status and
        /// protocol, its goods out of stock, a credit payment's instalments receivable and the series moved on; nothing goes to
        /// SEFAZ. A note in contingency is brought up to date later by EditarNFContingencia.
        /// </summary>
        private MelbeTro.Domain.Entities.NotaFiscal IncluirVendaPdv(long codigoLocal, dynamic notaFiscal)
        {
            // Every repository and service below works on this unit's one context, and the whole
            // sale ends in a single Commit.
            using (var transaction = new UnitOfWork())
            {
                var notaRepository = new NotaFiscalRepository(transaction.contexto);
                string chave = (string)notaFiscal.ntf_chavenfe;
                // Looking up by local and access key makes a resent sale harmless: the stored note
                // comes back unchanged and nothing below runs, so stock and the series are not
                // moved twice.
                var nota = notaRepository.Buscar(n => n.loc_id == codigoLocal && n.ntf_chavenfe == chave);
                if (nota != null)
                    return nota;

                var serieRepository = new SerieFiscalRepository(transaction.contexto);
                // ser_id may be null. Then no series is read, the note's series number falls back
                // to 0, and the stock exits carry no series.
                long? serieId = (long?)notaFiscal.ser_id;
                long numero = (long)notaFiscal.ntf_numero;
                SerieFiscal serie = serieId == null ? null : serieRepository.BuscarPorId(serieId.Value);
                // Only a fiscal document moves the series. The series is set to the PDV's own
                // number rather than incremented, because the PDV already numbered the note.
                if (serie != null && (bool)notaFiscal.ntf_docfiscal)
                {
                    serie.SetSer_UltimoNumEmitido(numero);
                    serieRepository.Editar(serie);
                }

                // Fields the PDV payload lacks are filled in here. A missing CPF/CNPJ or email
                // becomes empty, a missing IBGE code becomes 0, the country is fixed as 1058
                // BRASIL and the state registration is empty. The customer comes from the nested
                // dadosDestinatario.pes_id.pes_id, and the operation is null.
                nota = new MelbeTro.Domain.Entities.NotaFiscal(codigoLocal, (long?)notaFiscal.dadosDestinatario.pes_id.pes_id, (long?)notaFiscal.ven_id, null, serieId,
                    (TipoAmbiente)(int)notaFiscal.ntf_ambiente, (int)notaFiscal.ntf_status, (DateTime)notaFiscal.ntf_dataemissao, DateTime.Now, (DateTime)notaFiscal.ntf_dataemissao,
                    TipoNFe.tnSaida, numero, chave, (IdentificadorDestino)(int)notaFiscal.ntf_identificadordestino, (TipoEmissao)(int)notaFiscal.ntf_tipoemissao,
                    (string)notaFiscal.ntf_cnpjcpfdest ?? "", (string)notaFiscal.ntf_idestrangeirodest, (string)notaFiscal.ntf_nomedest, (string)notaFiscal.ntf_logradourodest,
                    (string)notaFiscal.ntf_numeroenderecodest, null, (string)notaFiscal.ntf_bairrodest, (int?)notaFiscal.ntf_codigoibgemundest ?? 0, (string)notaFiscal.ntf_municipiodest,
                    (string)notaFiscal.ntf_ufdest, new CEP((string)notaFiscal.ntf_cepdest), 1058, "BRASIL", null, new InscricaoEstadual("", ""), null, null, new Email((string)notaFiscal.ntf_emaildest ?? ""),
                    (ModalidadeFrete)(int)notaFiscal.ntf_modalidadefrete, (string)notaFiscal.ntf_infadicionalfisco, (string)notaFiscal.ntf_infcomplementar, serie?.ser_numero ?? 0,
                    (string)notaFiscal.ntf_modelo, (FinalidadeNfe?)(int?)notaFiscal.ntf_finalidade, (string)notaFiscal.ntf_protocolonfe, (TipoNota)(int)notaFiscal.ntf_tiponota, null, null,
                    (int?)notaFiscal.ntf_cstat, (string)notaFiscal.ntf_xmotivo, false, (bool)notaFiscal.ntf_docfiscal);
                notaRepository.Inserir(nota);
                // Saved at once so nota.ntf_id exists for the items and payments that point to it.
                notaRepository.Salvar();

                var itemRepository = new NotaFiscalItemRepository(transaction.contexto);
                var estoqueAppService = new EstoqueAppService(transaction.contexto);
                // A null itens or formasPagamento throws here, before Commit, so the sale is never
                // committed.
                foreach (dynamic item in notaFiscal.itens)
                {
                    long? gradeId = (long?)item.prg_id;
                    // Each item first writes a stock exit under the PDV's number and series. The
                    // exit's pre_id, or null when no exit comes back, links the item to that stock
                    // record.
                    var saida = estoqueAppService.IncluirRegistroSaida(codigoLocal, (long)item.pro_id, (decimal)item.nfi_qtde, null, null, numero, serie?.ser_serie, gradeId);
                    // Tax ids and fiscal-table values are taken from the item as sent. The
                    // trailing constructor arguments are left null, zero or empty.
                    itemRepository.Inserir(new NotaFiscalItem(nota.ntf_id, (long?)item.pro_id, gradeId, (long?)item.icm_id, (long?)item.pis_id, saida?.pre_id, (string)item.cet_id,
                        (int)item.nfi_numeroitem, (string)item.nfi_ean, new NCM((string)item.nfi_ncm), (string)item.nfi_extipi, new CFOP((string)item.nfi_cfop), (string)item.nfi_unidademedida,
                        (decimal)item.nfi_qtde, (decimal)item.nfi_valorunitario, (decimal?)item.nfi_valorfrete, (decimal?)item.nfi_valorseguro, (decimal?)item.nfi_valordesconto,
                        (decimal?)item.nfi_valoroutros, (bool)item.nfi_compoevalornota, (string)item.nfi_numeropedidocompra, (int?)item.nfi_itempedidocompra, (string)item.nfi_fci,
                        (string)item.nfi_informacaoadicional, (decimal?)item.nfi_valoribptfederal, (decimal?)item.nfi_valoribptestadual, (decimal?)item.nfi_valoribptmunicipal,
                        (string)item.nfi_chaveibpt, null, null, null, 0m, 0m, ""));
                }

                var formaPgtoRepository = new NotaFiscalFormaPgtoRepository(transaction.contexto);
                var formaPagamentoRepository = new FormaPagamentoRepository(transaction.contexto);
                foreach (dynamic pagamento in notaFiscal.formasPagamento)
                {
                    var formaPgto = new NotaFiscalFormaPgto(nota.ntf_id, (long)pagamento.fpg_id, (long?)pagamento.cpg_id, (decimal)pagamento.nfp_valor,
                        (string)pagamento.codigoValePresente, null, null, (decimal?)pagamento.nfp_valortroco);
                    formaPgtoRepository.Inserir(formaPgto);
                    // The credit sale's instalments become the note's receivable, as NotaFiscalFormaPgtoAppService.Incluir makes them,
                    // where the note has a customer (the PDV makes none without one).
                    if (formaPagamentoRepository.BuscarPorId(formaPgto.fpg_id).fpg_tipopagamento == 5 && nota.pes_id.HasValue)
                    {
                        // Saved before the receivable is made so that formaPgto.nfp_id is set for
                        // IncluirContaReceber. The payment entry itself is converted to the
                        // NotaFiscalFaturamento DTO.
                        formaPgtoRepository.Salvar();
                        new ContasPagarReceberAppService(transaction.contexto).IncluirContaReceber(nota,
                            Newtonsoft.Json.Linq.JToken.FromObject((object)pagamento).ToObject<MelbeTro.Domain.DTO.API.NotaFiscalFaturamento>(), formaPgto.nfp_id, null);
                    }
                }
                // Saves the remaining payments. The items inserted above get no Salvar of their
                // own; they sit on the same context.
                formaPgtoRepository.Salvar();

                transaction.Commit();
                return nota;
            }
        }

        /// <summary>The web PDV's coupon: an invoice like any other, numbered from the NFC-e series it names.</summary>
        public MelbeTro.Domain.Entities.NotaFiscal IncluirCupomWeb(long codigoLocal, dynamic notaFiscal)
        {
            // Uses the same dispatch as Incluir, so a coupon carrying dadosDestinatario is stored
            // as a PDV sale and any other coupon reaches IncluirNF.
            return Incluir(codigoLocal, notaFiscal);
        }

        public MelbeTro.Domain.Entities.NotaFiscal IncluirNF(int codigoEmpresa, long codigoLocal, MelbeTro.Domain.DTO.API.NotaFiscal notaFiscal)
        {
            // Set right after Commit so the catch rolls back only work that was never committed. A
            // failure during emission leaves the saved note in place and is still rethrown.
            Boolean comitado = false;

            using (var transaction = new UnitOfWork())
            {
                try
                {
                    // Each service and repository shares the unit's context, so what they write
                    // joins this one transaction.
                    ComissaoAppService comissaoAppService = new ComissaoAppService(transaction.contexto);
                    LocalAppService localAppService = new LocalAppService(transaction.contexto);
                    OperacaoFiscalAppService operacaoFiscalAppService = new OperacaoFiscalAppService(transaction.contexto);
                    NotaFiscalItemAppService notaFiscalItemAppService = new NotaFiscalItemAppService(transaction.contexto);
                    NotaFiscalFormaPgtoAppService notaFiscalFormaPgtoAppService = new NotaFiscalFormaPgtoAppService(transaction.contexto);
                    NotaFiscalTransportadoraAppService notaFiscalTransportadoraAppService = new NotaFiscalTransportadoraAppService(transaction.contexto);
                    PedidoAppService pedidoAppService = new PedidoAppService(transaction.contexto);
                    VendaCondicionalAppService vendaCondicionalAppService = new VendaCondicionalAppService(transaction.contexto);

                    var serieRepository = new SerieFiscalRepository(transaction.contexto);
                    var notaRepository = new NotaFiscalRepository(transaction.contexto);
                    var localCfgRepository = new LocalConfigNFeRepository(transaction.contexto);
                    var pessoaRepository = new PessoaJuridicaRepository(transaction.contexto);

                    LocalConfigNFe localConfigNFe = localCfgRepository.Buscar(cn => cn.loc_id == codigoLocal);
                    // The operation is loaded before the configuration check. A local with no NFe
                    // configuration stops everything before any row is written.
                    OperacaoNotaFiscalDTO operacaoNotaFiscal = operacaoFiscalAppService.RetornaOperacaoNotaFiscal(notaFiscal.ope_id);
                    if (localConfigNFe == null)
                    {
                        throw new Exception("Sem Configurações Definidas para emissão de NFe para este Local.");
                    }

                    //Caso Documento necessita de Certificado Digital válido
                    if (notaFiscal.ntf_docfiscal == true)
                    {
                        // Applies to fiscal documents only: a certificate whose validity date is
                        // now or already past blocks the invoice.
                        if (localConfigNFe.lcn_validadecertificado <= DateTime.Now.ToLocalTime())
                        {
                            throw new Exception("Certificado Digital Vencido, é necessário fazer o upload de um novo certificado digital");
                        }
                    }

                    //Inicializa Variáveis
                    long codigoNota = 0;
                    // Default values: destination 1, no municipal registration, model "00" and
                    // series 0. For fiscal documents the model and series are replaced from the
                    // series, and the number stays 0 until numbering below.
                    string ufUf = localAppService.RetornaUfLocal(codigoLocal);
                    int idDest = 1;
                    string imunfe = "";
                    string modelonfe = "00";
                    int numeronfe = 0;

                    // The note keeps these values, with IBGE 0 and no city name, when there is no
                    // registered recipient, when the CEP is blank or all zeros, or when the state
                    // is EX.
                    CidadeDTO cidade = new CidadeDTO();
                    cidade.pse_codigobacen = "1058";
                    cidade.cid_ibge = 0;
                    cidade.pse_nome = "BRASIL";

                    // The recipient lookups and the destination choice run only for a registered
                    // person. Otherwise the destination stays 1 and imunfe stays empty.
                    if (notaFiscal.notaFiscalDestinatario.pes_id != null)
                    {
                        if (notaFiscal.notaFiscalDestinatario.pes_fisicajuridica == 2)
                        {
                            PessoaJuridica pessoa = pessoaRepository.Buscar(j => j.pes_id == notaFiscal.notaFiscalDestinatario.pes_id);
                            // Only a legal person (type 2) supplies the municipal registration,
                            // read from its PessoaJuridica row.
                            imunfe = pessoa.pej_inscricaomunicipal;
                        }
                        if (!string.IsNullOrEmpty(notaFiscal.notaFiscalDestinatario.ntf_cepdest.CodigoCep)
                            && notaFiscal.notaFiscalDestinatario.ntf_cepdest.CodigoCep != "00000000"
                            && notaFiscal.notaFiscalDestinatario.ntf_ufdest != "EX")
                        {
                            CidadeAppService serviceCidade = new CidadeAppService(transaction.contexto);
                            try
                            {
                                // The first city for the CEP is taken. A lookup error becomes a
                                // message about the CEP, and no match becomes a message about the
                                // destination city.
                                cidade = serviceCidade.buscaCidadeCep(notaFiscal.notaFiscalDestinatario.ntf_cepdest.CodigoCep).DefaultIfEmpty(null).FirstOrDefault();

                            }
                            catch (Exception ex)
                            {
                                throw new Exception("Dados da cidade do destinatário não localizados, favor verificar o cep cadastrado!");
                            }
                            if (cidade == null)
                                throw new Exception("Dados da Cidade destino não localizado.");

                            cidade.pse_codigobacen = cidade.pse_codigobacen;
                        }
                        if (!string.IsNullOrEmpty(notaFiscal.notaFiscalDestinatario.ntf_ufdest))
                        {
                            // For example, a local in SP and a recipient in MG gives 2. Type 3
                            // with state EX gives 3. The same state, or a blank state, keeps 1.
                            if (notaFiscal.notaFiscalDestinatario.pes_fisicajuridica == 3 && notaFiscal.notaFiscalDestinatario.ntf_ufdest == "EX")
                                idDest = 3;
                            else if (notaFiscal.notaFiscalDestinatario.ntf_ufdest != ufUf)
                                idDest = 2;
                        }
                    }

                    try
                    {
                        notaFiscal.notaFiscalDestinatario.ntf_telefonedest = notaFiscal.notaFiscalDestinatario.ntf_telefonedest;
                    }
                    catch (Exception ex)
                    {
                        notaFiscal.notaFiscalDestinatario.ntf_telefonedest = "";
                    }

                    try
                    {
                        // The state registration is rebuilt, trimmed, with the recipient's state.
                        // A null registration, or any error while building it, leaves an empty
                        // one.
                        notaFiscal.notaFiscalDestinatario.ntf_iedest = new InscricaoEstadual(notaFiscal.notaFiscalDestinatario.ntf_iedest.NumeroInscricaoEstadual.Trim(), notaFiscal.notaFiscalDestinatario.ntf_ufdest);
                    }
                    catch (Exception ex)
                    {
                        notaFiscal.notaFiscalDestinatario.ntf_iedest = new InscricaoEstadual("", "");
                    }

                    try
                    {
                        // A null email, or any error while building it, leaves an empty address.
                        notaFiscal.notaFiscalDestinatario.ntf_emaildest = new Email(notaFiscal.notaFiscalDestinatario.ntf_emaildest.Endereco);
                    }
                    catch (Exception ex)
                    {
                        notaFiscal.notaFiscalDestinatario.ntf_emaildest = new Email("");
                    }

                    // A recipient without CPF/CNPJ is marked as final consumer (1), overriding
                    // what was sent.
                    if (string.IsNullOrEmpty(notaFiscal.notaFiscalDestinatario.ntf_cnpjcpfdest))
                    {
                        notaFiscal.ntf_consumidorfinal = 1;
                    }

                    // The note is created with status 0, number 0, an empty key, model "00" and
                    // series 0. The environment and emission type come from the local
                    // configuration; the in/out type, purpose and note type come from the
                    // operation.
                    MelbeTro.Domain.Entities.NotaFiscal nota = new MelbeTro.Domain.Entities.NotaFiscal(
                        codigoLocal,
                        notaFiscal.notaFiscalDestinatario.pes_id,
                        notaFiscal.ven_id,
                        notaFiscal.ope_id,
                        notaFiscal.ser_id,
                        (TipoAmbiente)localConfigNFe.lcn_ambienteemissao,
                        0,
                        notaFiscal.ntf_dataemissao.ToLocalTime(),
                        DateTime.Now.ToLocalTime(),
                        notaFiscal.notaFiscalTransportadora.ntf_dhsaient,
                        (TipoNFe)operacaoNotaFiscal.tip_entradasaida,
                        codigoNota,
                        "",
                        (IdentificadorDestino)idDest,
                        (TipoEmissao)localConfigNFe.lcn_tipoemissao,
                        notaFiscal.notaFiscalDestinatario.ntf_cnpjcpfdest,
                        notaFiscal.notaFiscalDestinatario.ntf_idestrangeirodest,
                        notaFiscal.notaFiscalDestinatario.ntf_nomedest,
                        notaFiscal.notaFiscalDestinatario.ntf_logradourodest,
                        notaFiscal.notaFiscalDestinatario.ntf_numeroenderecodest,
                        notaFiscal.notaFiscalDestinatario.ntf_complementodest,
                        notaFiscal.notaFiscalDestinatario.ntf_bairrodest,
                        cidade.cid_ibge.Value,
                        cidade.cid_descricao,
                        notaFiscal.notaFiscalDestinatario.ntf_ufdest,
                        notaFiscal.notaFiscalDestinatario.ntf_cepdest,
                        Convert.ToInt32(cidade.pse_codigobacen),
                        cidade.pse_nome,
                        notaFiscal.notaFiscalDestinatario.ntf_telefonedest,
                        notaFiscal.notaFiscalDestinatario.ntf_iedest,
                        "",
                        imunfe,
                        notaFiscal.notaFiscalDestinatario.ntf_emaildest,
                        (ModalidadeFrete)notaFiscal.notaFiscalTransportadora.ntf_modalidadefrete,
                        notaFiscal.ntf_infadicionafisco,
                        notaFiscal.ntf_infcomplementar,
                        numeronfe,
                        modelonfe,
                        operacaoNotaFiscal.tip_finalidadenfe,
                        "",
                        operacaoNotaFiscal.ntf_tiponota,
                        null,
                        null,
                        null,
                        null,
                        false,
                        notaFiscal.ntf_docfiscal,
                        null,
                        null,
                        null,
                        (IndicadorPresenca)notaFiscal.ntf_indicadorpresenca,
                        (ConsumidorFinal)notaFiscal.ntf_consumidorfinal);

                    notaRepository.Inserir(nota);
                    // Saved first so ntf_id exists. The non-fiscal branch uses it as the number,
                    // and every child record points to it.
                    notaRepository.Salvar();

                    if (notaFiscal.ntf_docfiscal == true)
                    {
                        // The series row stays locked until this invoice commits, so an invoice of the same series
                        // made meanwhile waits here and then reads the number this one took.
                        serieRepository.ExecutarSql("SELECT ser_id FROM SerieFiscal WHERE ser_id = {0} FOR NO KEY UPDATE", new List<object> { notaFiscal.ser_id });
                        SerieFiscal serie = serieRepository.BuscarPorId((long)notaFiscal.ser_id);
                        // For example, if the last number issued is 41, this note gets 42, and 42
                        // is written back to the series before the note takes it.
                        codigoNota = ((long)serie.ser_ultimonumemitido) + 1;
                        modelonfe = serie.mdf_id;
                        numeronfe = serie.ser_numero;

                        // Model 65 needs both the token and the token ID for its environment: 1
                        // checks the prod fields, 2 checks the hom fields, and any other value
                        // checks neither. A throw here reaches the catch, which rolls back the
                        // note row and the lock.
                        if(serie.mdf_id == "65")
                        {
                            if(localConfigNFe.lcn_ambienteemissao == 1)
                            {
                                if (string.IsNullOrEmpty(localConfigNFe.lcn_idtokennfceprod) || string.IsNullOrEmpty(localConfigNFe.lcn_tokennfceprod))
                                {
                                    throw new Exception("Não foi informado o ID do token E/OU token para aprovação da NFC-e");
                                }
                            }
                            else if(localConfigNFe.lcn_ambienteemissao == 2)
                            {
                                if (string.IsNullOrEmpty(localConfigNFe.lcn_tokennfcehom) || string.IsNullOrEmpty(localConfigNFe.lcn_idtokennfcehom))
                                {
                                    throw new Exception("Não foi informado o ID do token E/OU token para aprovação da NFC-e");
                                }
                            }
                        }

                        serie.SetSer_UltimoNumEmitido(codigoNota);
                        serieRepository.Editar(serie);
                        serieRepository.Salvar();

                        nota.SetNtf_numero(codigoNota);
                        nota.SetNtf_serie(numeronfe);
                        nota.SetNtf_modelo(modelonfe);
                        notaRepository.Editar(nota);
                        notaRepository.Salvar();
                    }
                    else
                    {
                        // A non-fiscal document is not sent anywhere. It is marked authorised at
                        // once and numbered with its own ntf_id.
                        nota.SetNtf_status((int)StatusNFe.Autorizada);
                        nota.SetNtf_numero(nota.ntf_id);

                        // The key is 44 characters: "99" followed by the number zero-padded to 42.
                        // For example, id 1234 gives "99", then 38 zeros, then "1234". This
                        // non-empty key also keeps the emission step below from running.
                        var chaveAcesso = "99" + nota.ntf_numero.ToString().PadLeft(42, '0');
                        nota.SetNtf_chaveNfe(chaveAcesso);
                        notaRepository.Editar(nota);
                        notaRepository.Salvar();

                    }

                    List<NotaFiscalItem> itensNota = new List<NotaFiscalItem>();
                    List<NotaFiscalFormaPgto> formaPgto = new List<NotaFiscalFormaPgto>();

                    // Operation type 1 takes the outgoing item and payment handling, and only a
                    // note of type 0 on that path generates commission. Any other type goes
                    // through the entry versions instead.
                    if (nota.ntf_tipooperacao == 1)
                    {
                        itensNota = notaFiscalItemAppService.Incluir(codigoEmpresa, nota, notaFiscal);
                        formaPgto = notaFiscalFormaPgtoAppService.Incluir(nota, notaFiscal);

                        if (nota.ntf_tiponota == 0)
                        {
                            comissaoAppService.gerarComissao(nota.ntf_id);
                        }
                    }
                    else
                    {
                        itensNota = notaFiscalItemAppService.IncluirItemEntrada(codigoEmpresa, nota, notaFiscal);
                        formaPgto = notaFiscalFormaPgtoAppService.IncluirEntrada(nota, notaFiscal);
                    }


                    // Transport data is stored for every note, whichever path was taken.
                    notaFiscalTransportadoraAppService.Incluir(nota.ntf_id, notaFiscal.notaFiscalTransportadora);

                    //Baixa Venda Condicional se digitado
                    if (notaFiscal.vnc_id != null)
                    {
                        // A linked conditional sale is closed as Concluida within the same
                        // transaction.
                        vendaCondicionalAppService.EditarStatusCondicional(codigoLocal, (long)notaFiscal.vnc_id, SituacaoVendaCondicional.Concluida);
                    }

                    //Baixa pedido se digitado
                    if (notaFiscal.ped_id != null)
                    {
                        // A linked order is updated through the same context, so it commits or
                        // rolls back with the note.
                        pedidoAppService.EditarSituacaoPedidoAposEmissaoNfe(codigoEmpresa, codigoLocal, (long)notaFiscal.ped_id);
                    }

                    transaction.Commit();
                    comitado = true;

                    List<NfeCteReferenciada> notasReferenciadas = new List<NfeCteReferenciada>();
                    var detalhamentoPagamentoCrediario = new List<dynamic>();

                    // Emission runs after Commit, and only for a fiscal note still without a key.
                    // The crediário details pair each receivable's cpr_id with its Parcelas, and
                    // an empty list of referenced notes is passed.
                    if (nota.ntf_docfiscal == true && string.IsNullOrEmpty(nota.ntf_chavenfe))
                    {
                        if (nota.ContaPagarReceber != null)
                        {
                            foreach (var contaPagarOuReceber in nota.ContaPagarReceber)
                            {
                                dynamic objeto = new System.Dynamic.ExpandoObject();

                                objeto.cpr_id = contaPagarOuReceber.cpr_id;
                                objeto.parcelas = contaPagarOuReceber.Parcelas;

                                detalhamentoPagamentoCrediario.Add(objeto);
                            }
                        }

                        NfeAppService nfeAppService = new NfeAppService(transaction.contexto);
                        // This reuses the committed unit's context. An exception here skips the
                        // return, and the catch rethrows it without a rollback.
                        nfeAppService.EmitirNota(nota, itensNota, formaPgto, notasReferenciadas, detalhamentoPagamentoCrediario, null);
                    }

                    return nota;
                }
                catch (Exception ex)
                {
                    // After Commit no rollback is attempted, so only failures before it undo the
                    // note, the series number and the children.
                    if (comitado == false)
                    {
                        transaction.Rollback();
                    }

                    throw ex;
                }
            }
        }

        public MelbeTro.Domain.Entities.NotaFiscal EditarNFContingencia(long codigoEmpresa, long codigoLocal, NotaFiscalContingencia notaFiscal)
        {
            using (var transaction = new UnitOfWork())
            {
                var notaRepository = new NotaFiscalRepository(transaction.contexto);

                // The note is found by access key alone, across all locals; codigoEmpresa and
                // codigoLocal are not used.
                var notaF = notaRepository.Buscar(n => n.ntf_chavenfe == notaFiscal.ntf_chavenfe);
                if (notaF == null)
                {
                    throw new Exception("Nota com chave de acesso " + notaFiscal.ntf_chavenfe + " não encontrada na base de dados do Gestor!");
                }
                // Only cstat, protocol, status and reason are copied. Everything else on the note
                // stays as it was first stored.
                notaF.SetNtf_cstat(notaFiscal.ntf_cstat);
                notaF.SetNtf_protocolonfe(notaFiscal.ntf_protocolonfe);
                notaF.SetNtf_status(notaFiscal.ntf_status);
                notaF.SetNtf_xmotivo(notaFiscal.ntf_xmotivo);

                notaRepository.Editar(notaF);
                notaRepository.Salvar();
                transaction.Commit();

                return notaF;
            }
        }



        #endregion



    }
}
