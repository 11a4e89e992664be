/*
 * Reads, lists and deletes fiscal notes (NotaFiscal) and their linked records. Stored note XML
 * lives in a MongoDB collection of XmlNfe, keyed by chaveNfe. ExportarXml fills a gap in that
 * collection before NfeRetornaXmlPDV reads from it. The other queries and deletions work on the
 * relational database through repositories, each built on its own new MelbeTroContext, so their
 * changes are not shared by one context. Deletions run as raw SQL that removes child rows before
 * their parent rows. Cancellation (ExcluirNF) undoes the effects of the note in the linked areas
 * inside a UnitOfWork that is rolled back on any failure.
 */
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Data.UoW;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.DTO.NFe;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Transactions;
using System.Web.Configuration;
using System.Xml;
using System.Xml.Serialization;
using System.Reflection;
using MelbeTro.Domain.Interfaces.Repositories;
using MelbeTro.Domain.DTO.ProdutoCRM;
using System.Dynamic;
using NotaFiscalDTO = MelbeTro.Domain.DTO.ProdutoCRM.NotaFiscalDTO;


namespace MelbeTro.Application
{
    public partial class NotaFiscalAppService : EntidadeDownloadAppService, INotaFiscalAppService
    {
        /// <summary>
        /// Returns the note XML as a string. When no XmlNfe document has the key, it calls
        /// DownloadNFe for the location and key, then queries MongoDB again. The text is then read
        /// through NfeRetornaXmlPDV.
        /// </summary>
        public String ExportarXml(Int64 codigoLocal, String chaveNfe)
        {
            // DefaultIfEmpty(null) followed by FirstOrDefault gives null when nothing matches,
            // which sends control into the download branch.
            var buscaMongo = new MongoDbRepository<XmlNfe>().BuscarPor(x => x.chaveNfe == chaveNfe).DefaultIfEmpty(null).FirstOrDefault();
            if (buscaMongo == null)
            {
                NfeAppService nfeAppService = new NfeAppService();
                nfeAppService.DownloadNFe(codigoLocal, chaveNfe);

                buscaMongo = new MongoDbRepository<XmlNfe>().BuscarPor(x => x.chaveNfe == chaveNfe).DefaultIfEmpty(null).FirstOrDefault();

            }

            // Loading the text into an XmlDocument makes malformed content fail here with an
            // XmlException. The empty string that NfeRetornaXmlPDV returns for a missing record
            // fails the same way, so the caller never gets an empty string from this method.
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(NfeRetornaXmlPDV(chaveNfe));
            return doc.InnerXml;
        }

        /// <summary>
        /// ExpandoObject members are dictionary entries, not CLR properties, so reflection cannot
        /// see them. Casting to IDictionary and checking the key is the only way to find them. For
        /// other objects, reflection looks up a public property with exactly that name.
        /// </summary>
        public bool IsPropertyExist(dynamic settings, string name)
        {
            if (settings is ExpandoObject)
                return ((IDictionary<string, object>)settings).ContainsKey(name);

            return settings.GetType().GetProperty(name) != null;
        }

        /// <summary>
        /// Same check as IsPropertyExist, but static. It matches the exact runtime type
        /// ExpandoObject instead of using an "is" test.
        /// </summary>
        public static bool HasProperty(dynamic obj, string name)
        {
            Type objType = obj.GetType();

            if (objType == typeof(ExpandoObject))
            {
                return ((IDictionary<string, object>)obj).ContainsKey(name);
            }

            return objType.GetProperty(name) != null;
        }

        /// <summary>
        /// Has no ExpandoObject branch, so it returns false for members added to an ExpandoObject
        /// at run time. Names are compared case-sensitively across all public properties, so two
        /// properties with the same name do not make it throw.
        /// </summary>
        public bool doesPropertyExist(dynamic obj, string property)
        {
            Type type = obj.GetType();
            return type.GetProperties().Any(p => p.Name.Equals(property));
        }

        /// <summary>
        /// Returns an empty string when no record has the key. When the compressed field
        /// xmlDistribuicao is present, it is passed through NFeHelper.Unzip and wins. Otherwise the
        /// plain xmlDistribuicaoNfe is returned as stored, which may itself be null.
        /// </summary>
        public string NfeRetornaXmlPDV(string chaveNfe)
        {
            var bsucaXmlMongo = new MongoDbRepository<XmlNfe>().BuscarPor(nt => nt.chaveNfe == chaveNfe).FirstOrDefault();
            if (bsucaXmlMongo == null)
            {
                return string.Empty;
            }
            else
            {
                if (bsucaXmlMongo.xmlDistribuicao != null)
                {
                    return NFeHelper.Unzip(bsucaXmlMongo.xmlDistribuicao);
                }
                else
                {
                    return bsucaXmlMongo.xmlDistribuicaoNfe;
                }
            }
        }



        /// <summary>
        /// Always returns a DTO, never null. When the note is not found for that id and location,
        /// or has no ven_id, ven_id and pes_nome keep their default values. The seller name is read
        /// from the Pessoa linked to the Vendedor through pes_id.
        /// </summary>
        public VendedorDTO RetornaVendedorNota(long idNota, long idLocal)
        {
            var vendedorDTO = new VendedorDTO();

            // The note must match both the id and the location, so an id from another location
            // yields the empty DTO.
            NotaFiscal nota = (new NotaFiscalRepository(new MelbeTroContext())).Buscar(nf => nf.ntf_id == idNota && nf.loc_id == idLocal);

            if (nota != null)
            {
                VendedorRepository vendedorRepository = new VendedorRepository(new MelbeTroContext());

                if(nota.ven_id != null)
                {
                    Vendedor vendedor = vendedorRepository.BuscarPorId((long)nota.ven_id);
                    PessoaRepository pessoaRepository = new PessoaRepository(new MelbeTroContext());
                    Pessoa pessoa = pessoaRepository.BuscarPorId(vendedor.pes_id);
                    vendedorDTO.ven_id = (long)nota.ven_id;
                    vendedorDTO.pes_nome = pessoa.pes_nome;
                }

                
            }

            return vendedorDTO;

        }

        /// <summary>
        /// Lists notes of the given type and location that contain the product, newest inclusion
        /// first. Each row's valorTotal is the sum of quantity times unit price over only that
        /// product's items in the note.
        /// </summary>
        public List<NotaFiscalDTO> RetornaDadosCompraVendaCRMProduto(int codigoEmpresa, long codigoLocal, long codigoProduto, int tiponota, DateTime? dataInicial = null, DateTime? dataFinal = null)
        {
            var repBase = new RepositoryBase<NotaFiscalDTO>(new MelbeTroContext());
            List<object> listaParametros = new List<object>();
            listaParametros.Add(codigoProduto);
            // Parameter positions map to the placeholders: {0} product, {1} start date, {2} end
            // date, {3} location. With no start date, the default DateTime converted to local time
            // is used, so there is no lower limit in practice. With no end date, the current
            // moment is used.
            listaParametros.Add(dataInicial ?? new DateTime().ToLocalTime());
            listaParametros.Add(dataFinal ?? DateTime.Now);
            listaParametros.Add(codigoLocal);

            // The outer join to NotaFiscalItem repeats a note once per item. DISTINCT collapses
            // these repeats into one row per note. The inclusion date is cast to DATE before
            // BETWEEN, so any time on the last day still falls inside the range.
            var _sql = " SELECT DISTINCT\r\n" +
                            "notaPai.ntf_id as codigoNota,\r\n " +
                            "notaPai.ntf_numero as numeroNota,\r\n " +
                            "Pessoa.pes_nome as pessoaNome,\r\n " +
                            "notaPai.ntf_dataemissao as dataEmissao,\r\n " +
                            "notaPai.ntf_datainclusao as dataInclusao,\r\n " +
                            "(\r\n " +
                            "    SELECT SUM(NotaFiscalItem.nfi_qtde * NotaFiscalItem.nfi_valorunitario)\r\n" +
                            "    FROM NotaFiscal notaFilha\r\n" +
                            "    JOIN NotaFiscalItem ON (NotaFiscalItem.ntf_id = notaFilha.ntf_id)\r\n" +
                            "    WHERE EXISTS (\r\n" +
                            "    SELECT 1\r\n " +
                            "    FROM produto\r\n " +
                            "    WHERE NotaFiscalItem.pro_id = produto.pro_id) AND \r\n" +
                            "    notaPai.ntf_id = notaFilha.ntf_id AND NotaFiscalItem.pro_id = {0}\r\n" +
                            ") AS valorTotal\r\n\r\n" +
                            "FROM NotaFiscal notaPai\r\n" +
                            "JOIN NotaFiscalItem ON (notaPai.ntf_id = NotaFiscalItem.ntf_id)\r\n" +
                            "join Pessoa on (notaPai.pes_id = Pessoa.pes_id)\r\n" +
                            "WHERE EXISTS (\r\n" +
                            "SELECT 1\r\n" +
                            "FROM produto\r\n" +
                            "WHERE NotaFiscalItem.pro_id = produto.pro_id \r\n" +
                            "AND NotaFiscalItem.pro_id = {0} and notaPai.ntf_tiponota = " + tiponota + " AND notaPai.loc_id = {3} AND CAST(notaPai.ntf_datainclusao AS DATE) BETWEEN {1} AND {2}) order by notaPai.ntf_datainclusao desc";

            return repBase.ComandoSql(_sql, listaParametros).ToList();

        }


        /// <summary>
        /// Deletes only notes still in EmDigitacao status and returns true. Any other status leaves
        /// the note untouched and returns false.
        /// </summary>
        public bool Excluir(Int64 codigoLocal, Int64 notaFiscalId)
        {
            var repSerieFiscal = new RepositoryBase<SerieFiscal>(new MelbeTroContext());
            var repNotaFiscal = new RepositoryBase<NotaFiscal>(new MelbeTroContext());


            NotaFiscal notaExcluir = repNotaFiscal.BuscarPorId(notaFiscalId);

            // Before deleting, it checks for a later authorized note in the same series and
            // location. If none exists, the deleted number was the last one used, so the series
            // counter is decreased to allow the number to be reused. Example: ser_ultimonumemitido
            // 120 becomes 119.
            if (notaExcluir.ntf_status == (int)Domain.Enuns.StatusNFe.EmDigitacao)
            {
                var notaMaior = repNotaFiscal
                            .ListarTodos()
                            .DefaultIfEmpty(null)
                            .Where(c => c.ntf_dataemissao > notaExcluir.ntf_dataemissao
                                            && c.ntf_status == (int)Domain.Enuns.StatusNFe.Autorizada
                                            && c.ser_id == notaExcluir.ser_id
                                            && c.loc_id == codigoLocal)
                            .FirstOrDefault();

                if (notaMaior == null)
                {
                    // Reaching the counter update without a series is an error. A note with a
                    // later authorized note in its series skips this check.
                    if (notaExcluir.ser_id == null)
                        throw new Exception("Nota sem Serie Fiscal");

                    SerieFiscal serieFiscal = repSerieFiscal.BuscarPorId(notaExcluir.ser_id.Value);
                    serieFiscal.SetSer_UltimoNumEmitido(serieFiscal.ser_ultimonumemitido - 1);
                    repSerieFiscal.Editar(serieFiscal);
                    // The series change is committed on its own context before the delete SQL
                    // below runs.
                    repSerieFiscal.Commit();
                }
                
                List<object> listaParametros = new List<object>();
                listaParametros.Add(notaFiscalId);

                // Payment forms and items are removed before the note itself so no child row is
                // left pointing at a missing NotaFiscal.
                string _sql = " delete from NotaFiscalFormaPgto where ntf_id = {0};" +
                                           "delete from NotaFiscalItem where ntf_id = {0};" +
                                           "delete from NotaFiscal where ntf_id = {0}";
                repNotaFiscal.ExecutarSql(_sql, listaParametros);

                return true;

            }
            else
            {
                return false;
            }


        }

        /// <summary>
        /// Cancels a note and undoes its effects. The cancellation step depends on the note type.
        /// Stock, commission, card receipts, advance movements, the linked payable or receivable,
        /// and the current-account entry are then reversed. Returns true, or rolls back the
        /// UnitOfWork and rethrows on any exception.
        /// </summary>
        public bool ExcluirNF(Int64 codigoLocal, Int64 notaFiscalId, Int64 usuarioLogadoId, string justificativa)
        {
            using (var uow = new UnitOfWork())
            {
                try
                {
                    var repNotaFiscal = new RepositoryBase<NotaFiscal>(new MelbeTroContext());
                    var notaFiscal = repNotaFiscal.BuscarPorId(notaFiscalId);
                    if (notaFiscal == null)
                        throw new Exception("Nota Fiscal não encontrada na base de dados para realizar o cancelamento!");

                    var comissaoAppService = new ComissaoAppService();
                    var recebimentoCartaoAppService = new RecebimentoCartaoAppService();
                    var antecipacaoMovimentoAppService = new AntecipacaoMovimentoAppService();
                    var contasPagarReceberAppService = new ContasPagarReceberAppService();
                    var movimentoContaCorrenteAppService = new MovimentoContaCorrenteAppService();
                    var estoqueAppService = new EstoqueAppService();

                    var repContaPagarReceber = new ContaPagarReceberRepository(new MelbeTroContext());

                    var repMovimentoContaCorrente = new MovimentoContaCorrenteRepository(new MelbeTroContext());

                    // Both linked records are looked up before anything changes. Each one's
                    // reversal is skipped later when the lookup found nothing.
                    var contasPagarReceber = repContaPagarReceber.Buscar(c => c.ntf_id == notaFiscal.ntf_id);

                    var movimentacaoContaCorrente = repMovimentoContaCorrente.Buscar(m => m.ntf_id == notaFiscal.ntf_id);

                    

                    var nfeAppService = new NfeAppService();
                    //Inutilizando numerações
                    List<InutilizacaoNFeDTO> listaInutilizar = new List<InutilizacaoNFeDTO>();

                    // The range to void holds one number: the note's own number is both start and
                    // end. A missing series becomes 0 through GetValueOrDefault.
                    InutilizacaoNFeDTO inutilizar = new InutilizacaoNFeDTO
                    {
                        ser_id = notaFiscal.ser_id.GetValueOrDefault(),
                        numeroInicial = (int)notaFiscal.ntf_numero,
                        numeroFinal = (int)notaFiscal.ntf_numero,
                        justificativa = justificativa
                    };

                    listaInutilizar.Add(inutilizar);

                    //Cancelando a nf-e
                    if (notaFiscal.ntf_docfiscal && (notaFiscal.ntf_modelo == "55" || notaFiscal.ntf_modelo == "65"))
                    {
                        nfeAppService.InutilizarNumeracao(codigoLocal, usuarioLogadoId, listaInutilizar);
                        notaFiscal.SetNtf_status((int)Domain.Enuns.StatusNFe.Cancelada);
                        notaFiscal.SetNtf_nroinutilizadosefaz(true);
                        repNotaFiscal.Editar(notaFiscal);
                        repNotaFiscal.Commit();
                    }
                    else
                    {
                        nfeAppService.CancelarNfLS(notaFiscal.loc_id, notaFiscal.ntf_id);
                    }

                    // These reversals run after the note's status has changed. A failure in any of
                    // them reaches the catch block below.
                    estoqueAppService.CancelarEstoqueNota(notaFiscal.ntf_id);
                    comissaoAppService.cancelarComissao(notaFiscal.ntf_id);
                    recebimentoCartaoAppService.ExcluirPorNota(notaFiscal.ntf_id);
                    antecipacaoMovimentoAppService.EstornaMoEstornarMovimentoAntecipacao(notaFiscal.ntf_id);

                    if(contasPagarReceber != null)
                    {
                        contasPagarReceberAppService.EstornarParcelaContaPagarReceber(contasPagarReceber.cpr_id, false);
                    }

                    if(movimentacaoContaCorrente != null)
                    {
                        movimentoContaCorrenteAppService.EstornarLancamento(movimentacaoContaCorrente.mcc_id);
                    }
                    
                    

                    return true;
                }
                catch (Exception erro)
                {
                    uow.Rollback();

                    throw erro;
                }
            }

        }

        /// <summary>
        /// Deletes an imported note and everything tied to it, with no status check, and always
        /// returns true. Parcels come first, then each item's tax and detail rows, then note-level
        /// rows, and finally the nfedestinada entry with the same key.
        /// </summary>
        public bool ExcluirNfImportada(Int64 codigoLocal, Int64 notaFiscalId)
        {
            var repParcela = new RepositoryBase<Parcela>(new MelbeTroContext());
            var RepSerieFiscal = new RepositoryBase<SerieFiscal>(new MelbeTroContext());
            var repNotaFiscal = new RepositoryBase<NotaFiscal>(new MelbeTroContext());
            var repContaPagarReceber = new RepositoryBase<ContaPagarReceber>(new MelbeTroContext());

            NotaFiscal notaExcluir = repNotaFiscal.BuscarPorId(notaFiscalId);
            // The payable or receivable is found through the note's id. Its parcels are deleted
            // here by cpr_id, before the ContaPagarReceber row itself is deleted in the final SQL.
            ContaPagarReceber contaExcluir = repContaPagarReceber.Buscar(cpr => cpr.ntf_id == notaExcluir.ntf_id);

            
            if(contaExcluir != null)
            {
                List<object> listaParametrosFinal = new List<object>();
                listaParametrosFinal.Add(contaExcluir.cpr_id);
                string comSql = " delete from Parcela where cpr_id = {0}";
                repParcela.ExecutarSql(comSql, listaParametrosFinal);
            }

            var notaMaior = repNotaFiscal
                            .ListarTodos()
                            .DefaultIfEmpty(null)
                            .Where(c => c.ntf_dataemissao > notaExcluir.ntf_dataemissao
                                            && c.ntf_status == (int)Domain.Enuns.StatusNFe.Autorizada
                                            && c.ser_id == notaExcluir.ser_id
                                            && c.loc_id == codigoLocal)
                            .FirstOrDefault();
            
            var repItens = new RepositoryBase<NotaFiscalItem>(new MelbeTroContext());
            // ToList loads the items into memory before the loop, so the SQL deletes inside the
            // loop do not run against a live query.
            var listaItens = repItens.Consultar(nfi => nfi.ntf_id == notaFiscalId).ToList();
            foreach (var item in listaItens)
            {
                long _nfi_id = item.nfi_id;

                List<object> listaParametros = new List<object>();
                listaParametros.Add(_nfi_id);
                // {1} is the item's pre_id, used to remove the ProdutoEstoque row tied to that
                // item. Every tax table row is deleted before the NotaFiscalItem row it refers to.
                listaParametros.Add(item.pre_id);
                var _sqlItem = " delete from NfItemCofins where nfi_id = {0};                                    " +
                            " delete from NfItemCofinsST where nfi_id = {0};" +
                            " delete from NfItemComissao where nfi_id = {0};" +
                            " delete from NfItemDifal where nfi_id = {0};" +
                            " delete from NfItemExportacao where nfi_id = {0};" +
                            " delete from NfItemFcp where nfi_id = {0};" +
                            " delete from NfItemIcms where nfi_id = {0};" +
                            " delete from NfItemIcmsPartilha where nfi_id = {0};" +
                            " delete from NfItemIcmsSimples where nfi_id = {0};" +
                            " delete from NfItemImportacao where nfi_id = {0};" +
                            " delete from NfItemImpostoImportacao where nfi_id = {0};" +
                            " delete from NfItemIpi where nfi_id = {0};" +
                            " delete from NfItemIssqn where nfi_id = {0};" +
                            " delete from NfItemLote where nfi_id = {0};" +
                            " delete from NfItemPis where nfi_id = {0};" +
                            " delete from NfItemPisST where nfi_id = {0};" +
                            " delete from NfItemRepasseIcmsSTRetido where nfi_id = {0};" +
                            " delete from NfItemRetencaoTributo where nfi_id = {0};" +
                            " delete from NotaFiscalItem where nfi_id = {0};" +
                            " delete from ProdutoEstoque where pre_id = {1};";
                repNotaFiscal.ExecutarSql(_sqlItem, listaParametros);
            }



            List<object> listaParametrosFinalNota = new List<object>();
            listaParametrosFinalNota.Add(notaFiscalId);
            // {1} carries the note's access key, which is the only link used to remove the
            // nfedestinada row.
            listaParametrosFinalNota.Add(notaExcluir.ntf_chavenfe);

            // ContaPagarReceber is deleted only after its parcels were removed above. Items were
            // already removed one by one, so the NotaFiscalItem delete here catches any that
            // remain before the note row goes.
            string _sql = "  delete from ContaPagarReceber where ntf_id = {0};  " +
                                    " delete from MovimentoContaCorrente where ntf_id = {0};    " +
                                    " delete from NotaFiscalFormaPgto where ntf_id = {0};" +
                                    " delete from NotaFiscalItem where ntf_id = {0};" +
                                    " delete from NotaFiscal where ntf_id = {0};" +
                                    " delete from nfedestinada where nfd_chavenfe ={1}";
            repNotaFiscal.ExecutarSql(_sql, listaParametrosFinalNota);

            return true;

        }

    }
}
