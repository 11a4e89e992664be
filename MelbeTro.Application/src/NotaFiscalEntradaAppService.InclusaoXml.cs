/*
 * Imports an incoming NF-e (entry invoice) from its XML and stores it with its items and payments.
 * The XML arrives either Base64-encoded or as plain text. It is parsed into an nfeProc and must
 * carry the same access key as the accompanying note data. The method then resolves the local,
 * supplier and person, and finds or creates a model 55 series. It builds an authorised entry
 * NotaFiscal and saves it, then has item and payment services add their rows. Every repository and
 * service shares one UnitOfWork context, so everything is committed at the end or rolled back
 * together on any exception.
 */
using MelbeTro.Data.Repositories;
using MelbeTro.Data.UoW;
using MelbeTro.Domain.DTO.API;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Entities.NFe;
using MelbeTro.Domain.Enuns;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Domain.Services;
using MelbeTro.Domain.ValueObjects;
using MelbeTro.Helpers;
using System;
using System.Diagnostics;
using System.Text;
using System.Web;
using NotaFiscal = MelbeTro.Domain.Entities.NotaFiscal;
using Local = MelbeTro.Domain.Entities.Local;
using Fornecedor = MelbeTro.Domain.Entities.Fornecedor;

namespace MelbeTro.Application
{
    public partial class NotaFiscalEntradaAppService : INotaFiscalEntradaAppService
    {
        /// <summary>
        /// Returns the stored NotaFiscal. It throws ArgumentException when the XML is missing,
        /// cannot be parsed, or carries a different access key from ntf_chavenfe, and any exception
        /// rolls the unit back before it is rethrown.
        /// </summary>
        public NotaFiscal IncluirNotaEntrada(int codigoEmpresa, long codigoLocal, NotaFiscalEntradaXML notaEntrada)
        {
            // The unit's context is handed to every service and repository below, so all of their
            // writes belong to the single Commit or Rollback of this unit.
            using (var unit = new UnitOfWork())
            {
                try
                {
                    nfeProc documentoXml = null;
                    string xmlNota = "";

                    if (string.IsNullOrEmpty(notaEntrada.xml))
                        throw new ArgumentException("XML não enviado com os dados da nota contate o suporte!");

                    // Base64 is tried first. Plain XML such as "<nfeProc ...>" contains characters
                    // that are not valid Base64, so FromBase64String throws, and the catch keeps
                    // the raw text as it was sent.
                    try
                    {
                        // Verifica se desificra o XML na linha abaixo Base64
                        byte[] data = System.Convert.FromBase64String(notaEntrada.xml);
                        xmlNota = System.Text.Encoding.UTF8.GetString(data);
                    }
                    catch (Exception)
                    {
                        xmlNota = notaEntrada.xml;
                    }
                    
                    try
                    {
                        // Cleaning and deserialising share one catch, so any failure in either
                        // step surfaces only as "XML Inválido!" and the underlying exception
                        // detail is dropped.
                        xmlNota = TextoHelper.removerCaractereBoomXML(xmlNota);
                        documentoXml = xmlNota.XmlStringParaClasse<nfeProc>();
                    }
                    catch (Exception)
                    {
                        throw new ArgumentException("XML Inválido!");
                    }

                    // The infNFe Id attribute, after TextoHelper.RetornaNumeros, is compared to
                    // ntf_chavenfe as an exact string. The key in the request must therefore be in
                    // the same form for the import to continue.
                    if (TextoHelper.RetornaNumeros(documentoXml.NFe.infNFe.Id) != notaEntrada.ntf_chavenfe)
                        throw new ArgumentException("XML não é o mesmo dos dados da nota!");


                    // These services are created on the shared context rather than their own,
                    // which keeps their inserts inside this transaction.
                    FornecedorAppService fornecedorAppService = new FornecedorAppService(unit.contexto);
                    NfeDestinadaAppService nfeDestinadaAppService = new NfeDestinadaAppService(unit.contexto);
                    SerieFiscalAppService serieFiscalAppService = new SerieFiscalAppService(unit.contexto);
                    NotaFiscalItemAppService notaFiscalItemAppService = new NotaFiscalItemAppService(unit.contexto);
                    NotaFiscalFormaPgtoAppService notaFormaPgtoAppService = new NotaFiscalFormaPgtoAppService(unit.contexto);
                    NotaFiscalTransportadoraAppService notaFiscalTransportadoraAppService = new NotaFiscalTransportadoraAppService(unit.contexto);

                    LocalRepository localRepository = new LocalRepository(unit.contexto);
                    PessoaRepository pessoaRepository = new PessoaRepository(unit.contexto);

                    // The supplier lookup below uses the company of this local (emp_id), not the
                    // codigoEmpresa parameter. That parameter is only passed on to the item
                    // import.
                    Local localOrigemNota = localRepository.BuscarPorId(codigoLocal);

                    // The supplier is looked up by the sender's CNPJ/CPF within that company. Its
                    // pes_id becomes the note's person and is used to load the Pessoa for the
                    // foreign id.
                    Fornecedor fornecedor = fornecedorAppService.consultaFornecedorCadastrado(localOrigemNota.emp_id, notaEntrada.dadosRemetente.cnpjcpf);

                    Pessoa pessoaFornecedor = pessoaRepository.BuscarPorId(fornecedor.pes_id);

                    // Matches a series of this local with ser_emitentedocumento 1 and model "55".
                    Domain.Entities.SerieFiscal serieSaida = new SerieFiscalRepository(unit.contexto).Buscar(s => s.loc_id == codigoLocal && s.ser_emitentedocumento == 1 && s.mdf_id.Equals("55"));

                    // When no such series exists, a default series "NEE" with zeroed counters is
                    // created. Later imports for the same local then find it with the query above
                    // and reuse it.
                    if (serieSaida == null)
                    {
                        //Inclui serie padrão
                        Domain.DTO.API.SerieFiscal serieFiscal = new Domain.DTO.API.SerieFiscal()
                        {
                            loc_id = codigoLocal,
                            mdf_id = "55",
                            ser_emitentedocumento = new Domain.DTO.API.EmitenteDocumento() { key = 1},
                            ser_serie = "NEE",
                            ser_ultimonumemitido = 0,
                            ser_numero = 0,

                        };
                        serieSaida = serieFiscalAppService.Incluir(codigoLocal, serieFiscal);
                    }

                    CEP cep = new CEP(notaEntrada.dadosRemetente.cep_cep);
                    // Environment, destination indicator, emission type, municipality (cMunFG) and
                    // the emitter's country code come from the parsed XML. The remaining address
                    // and identity fields come from dadosRemetente in the request.
                    TipoAmbiente ambiente = documentoXml.NFe.infNFe.ide.tpAmb;
                    IdentificadorDestino destino = (IdentificadorDestino)documentoXml.NFe.infNFe.ide.idDest;
                    TipoEmissao tipoEmissao = documentoXml.NFe.infNFe.ide.tpEmis;
                    long cidadeDestino = documentoXml.NFe.infNFe.ide.cMunFG;
                    int? codPaisDestino = documentoXml.NFe.infNFe.emit.enderEmit.cPais;
                    // The regular and cancellation protocol strings stay empty. The nProt of
                    // protNFe is carried in protocoloDenegados and passed in that slot of the
                    // constructor.
                    string protocolo = "";
                    string protocoloCanc = "";
                    string protocoloDenegados = documentoXml.protNFe.infProt.nProt;
                    string dataProtocoloCancelado = "";
                    string dataProtocoloDenegados = "";
                    long? nsuCartaCorrecao = null;

                    // E-mail and state registration are created empty because the request data
                    // does not supply them.
                    Email email = new Email("");
                    InscricaoEstadual inscricaoEstadual = new InscricaoEstadual("", "");

                    DateTime Envio = DateTime.Now;

                    // The note is created already as Autorizada, type tnEntrada, purpose NFeNormal
                    // and TipoNota.Compra. ntf_datainclusao fills both date slots after the issue
                    // date, and the municipality code is narrowed to int.
                    var notaFiscal = new NotaFiscal(codigoLocal,
                                                    fornecedor.pes_id,
                                                    null,
                                                    notaEntrada.ope_id,
                                                    serieSaida.ser_id,
                                                    ambiente,
                                                    (int)StatusNFe.Autorizada,
                                                    notaEntrada.ntf_dataemissao,
                                                    notaEntrada.ntf_datainclusao,
                                                    notaEntrada.ntf_datainclusao,
                                                    TipoNFe.tnEntrada,
                                                    notaEntrada.ntf_numero,
                                                    notaEntrada.ntf_chavenfe,
                                                    destino,
                                                    tipoEmissao,
                                                    notaEntrada.dadosRemetente.cnpjcpf,
                                                    pessoaFornecedor.pes_idestrangeiro,
                                                    notaEntrada.dadosRemetente.pes_nome,
                                                    notaEntrada.dadosRemetente.log_logradouro,
                                                    notaEntrada.dadosRemetente.pee_numero,
                                                    notaEntrada.dadosRemetente.pee_complemento,
                                                    notaEntrada.dadosRemetente.bai_bairro,
                                                    (int)cidadeDestino,
                                                    notaEntrada.dadosRemetente.cid_descricao,
                                                    notaEntrada.dadosRemetente.est_sigla,
                                                    cep,
                                                    codPaisDestino,
                                                    notaEntrada.dadosRemetente.pse_nome,
                                                    notaEntrada.dadosRemetente.psc_numero,
                                                    inscricaoEstadual,
                                                    dataProtocoloDenegados,
                                                    dataProtocoloCancelado,
                                                    email,
                                                    (ModalidadeFrete)notaEntrada.ntf_modalidadefrete,
                                                    protocolo,
                                                    protocoloCanc,
                                                    notaEntrada.ser_numero,
                                                    notaEntrada.mdf_id,
                                                    FinalidadeNfe.NFeNormal,
                                                    protocoloDenegados,
                                                    TipoNota.Compra,
                                                    nsuCartaCorrecao,
                                                    null,
                                                    null,
                                                    null,
                                                    indicadorPresenca: IndicadorPresenca.OperacaoPresencial,
                                                    consumidorfinal: Domain.Enuns.ConsumidorFinal.cfConsumidorFinal);

                    // The header is inserted and saved before the items and payments. Commit still
                    // happens only after those later steps, so a failure in them reaches the
                    // Rollback below.
                    NotaFiscalRepository notaFiscalRepository = new NotaFiscalRepository(unit.contexto);
                    notaFiscalRepository.Inserir(notaFiscal);
                    notaFiscalRepository.Salvar();

                    // Only the item import is timed. The elapsed time is written to the log
                    // together with the note number and ntf_id.
                    var stopwatch = new Stopwatch();
                    stopwatch.Start();

                    notaFiscalItemAppService.IncluirItensNotaEntradaXML(codigoEmpresa, notaFiscal, fornecedor, notaEntrada, documentoXml);

                    // Stop the stopwatch
                    stopwatch.Stop();
                    TimeSpan time = stopwatch.Elapsed;
                    // Time is formatted as hours:minutes:seconds:milliseconds with two-digit
                    // minimum width. For example, 1 min 5 s 42 ms gives "00:01:05:42", while 142
                    // ms prints all three digits, as in "00:01:05:142".
                    GerarLog.Escreverlog("Tempo para gravar  TODOS  os Itens da nota Numero " + notaFiscal.ntf_numero + "  =>" + string.Format("  {0:00}:{1:00}:{2:00}:{3:00}",
                     time.Hours, time.Minutes, time.Seconds, time.Milliseconds), notaFiscal.ntf_id);

                    // Payment forms are built from the request's dadosFaturamento and are not read
                    // from the XML.
                    notaFormaPgtoAppService.IncluirFormaPgtoImportacaoXML(notaFiscal, notaEntrada.dadosFaturamento);

                    // Commit runs only after the header, items and payments have all been added
                    // without an exception.
                    unit.Commit();

                    return notaFiscal;


                }
                catch (Exception ex)
                {
                    // Any failure, including the ArgumentExceptions above, undoes the unit's work
                    // before the exception propagates to the caller.
                    unit.Rollback();
                    throw ex;
                }
            }
        }
    }
}
