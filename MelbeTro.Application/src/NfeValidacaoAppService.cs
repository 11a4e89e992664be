/*
 * Checks a deserialized NF-e against a fixed list of numbered rules and returns the failures
 * grouped by category for a correction screen. validaNfe first loads the emitter's Local, its
 * Empresa and the interstate rate row into instance fields. It then calls three rule groups in a
 * fixed order, and the rules read either those fields or values passed from the note. A failing
 * rule fills a RetornoErroNfeDTO with a return code, a message and input metadata, then hands it
 * to adicionaErroNfe. That method takes motivo and solucao from the return-code table and files
 * the entry under its category. Each database lookup opens its own repository and context.
 */
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Entities.NFe;
using MelbeTro.Domain.Entities.NFe.Informacoes.Detalhe;
using MelbeTro.Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Estadual;
using MelbeTro.Domain.Entities.NFe.Informacoes.Identificacao;
using MelbeTro.Domain.Enuns;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Domain.ValueObjects;
using MelbeTro.Helpers;
using System.Collections.Generic;
using System.Linq;

namespace MelbeTro.Application
{
    /// <summary>
    /// No constructor is declared and nothing is injected. Repositories, MelbeTroContext instances
    /// and CodigoRetornoNfeAppService are all created with new where they are used. An instance
    /// needs no arguments to build, but every validaNfe call reaches the database before any rule
    /// runs, because the emitter lookup comes first. The public rule methods can also be called one
    /// at a time. Those that read empresaDados or aliquotaInterestadual then depend on an earlier
    /// validaNfe call having set those fields.
    /// </summary>
    public class  NfeValidacaoAppService : INfeValidacaoAppService
    {
        /// <summary>
        /// The four fields below hold state for one call of validaNfe and are overwritten by the
        /// next call. One instance therefore must not validate two notes at the same time, because
        /// the rule methods read these fields rather than parameters.
        /// </summary>
        Local local;
        /// <summary>
        /// Set from the Local's emp_id in validaNfe. Rules test emp_regimetributario == 3 to choose
        /// the normal-regime checks. E16a_30, N12_70, N12_80, N12a_70, N16_04, N16_20, NA09_30,
        /// NA13_10, NA15_10, NA17_10 and W04C_10 read it from this field. E16a_35, N23_10, NA01_20,
        /// NA09_10 and NA09_20 instead fetch their own Empresa by CNPJ, using the same Local match
        /// on loc_cnpj.Numero.
        /// </summary>
        Empresa empresaDados;
        /// <summary>
        /// alb_percicms is compared with an item's pICMS by exact equality, so the stored
        /// percentage and the XML value must use the same scale. For example, a stored 12 matches
        /// an item pICMS of 12 or 12.00, while a stored 0.12 never matches any of them.
        /// </summary>
        AliquotaBase aliquotaInterestadual;
        /// <summary>
        /// Rebuilt at the start of every validaNfe call. It is the only place adicionaErroNfe
        /// writes to, so errors from an earlier note never leak into the next result.
        /// </summary>
        List<RetornoErroNfeCategoriaDTO> listaCategoria;
        

        /// <summary>
        /// Entry point. The emitter's Local, its Empresa and the interstate rate row are loaded
        /// before any rule runs, because later rules read empresaDados and aliquotaInterestadual
        /// from the fields instead of receiving them. The three groups then run in a fixed order
        /// and none of them stops early, so one note can collect errors from every group.
        /// </summary>
        public List<RetornoErroNfeCategoriaDTO> validaNfe(NFe notaFiscal)
        {
            //INICIALIZA O OBJETO QUE IRÁ RETORNAR OS DADOS DE ERROS E CORREÇÕES
            listaCategoria = new List<RetornoErroNfeCategoriaDTO>();
            //EXTRAI O CNPJ DO EMIETENTE NA BASE DE DADOS DO MELBETRO
            RepositoryBase<Local> localRepository = new RepositoryBase<Local>(new MelbeTroContext());
            // The match is an exact comparison between loc_cnpj.Numero and the CNPJ text from the
            // XML. A CNPJ stored in a different format than the one in the XML is not found and
            // ends the validation.
            local = localRepository.Buscar(lc => lc.loc_cnpj.Numero == notaFiscal.infNFe.emit.CNPJ);
            // This is the only check that aborts. It throws instead of adding an error, so the
            // caller gets no partial list when the emitter is unknown.
            if (local == null)
            {
                // The message carries the CNPJ exactly as read from the XML, so it shows the very
                // text that failed the exact match. A plain System.Exception is thrown, so a
                // caller can only tell this case apart from other failures in the rules by reading
                // the message.
                throw new System.Exception("CNPJ do Emitente informado no arquivo XML (" + notaFiscal.infNFe.emit.CNPJ + ") não localizado na Base de Dados do MelbeTro.");
            }

            //EXTRAI OS DADOS DA EMPRESA DO EMITENTE DO XML
            RepositoryBase<Empresa> empresaBase = new RepositoryBase<Empresa>(new MelbeTroContext());
            // No null check follows. Rules such as N12_70, N16_04, NA09_30 and W04C_10 read
            // emp_regimetributario from this field directly, so every Local must point to an
            // existing Empresa.
            empresaDados = empresaBase.Buscar(em => em.emp_id == local.emp_id);

            //EXTRAI OS DADOS DA ALIQUOTA INTERESTADUAL DA OPERAÇÃO DO XML
            RepositoryBase<AliquotaBase> aliquotareferencia = new RepositoryBase<AliquotaBase>(new MelbeTroContext());
            // The row is keyed by the origin UF (emitter) and the destination UF (recipient). It
            // stays null when no row exists for that pair. Only N16_20 and NA09_30 read
            // alb_percicms from it, and only inside their interstate, outgoing, normal-regime
            // conditions.
            aliquotaInterestadual = aliquotareferencia.Buscar(al => al.alb_ufdestino == notaFiscal.infNFe.dest.enderDest.UF && al.alb_uforigem == notaFiscal.infNFe.emit.enderEmit.UF);
            //VALIDA OS DADOS DE ACORDO COM O MANUAL DO CONTRIBUINTE DA VERSÃO 5.08 (ATUALIZAÇÃO 2014)
            manualContribuinte_2014(notaFiscal);

            //VALIDA OS DADOS DE ACORDO COM A NOTA TÉCNICA 2015.002 DA VERSÃO 5.08 (ATUALIZAÇÃO 2015)
            notaTecnica_2015_002(notaFiscal);

            //VALIDA OS DADOS DE ACORDO COM A NOTA TÉCNICA 2015.003 DA VERSÃO 5.08 (ATUALIZAÇÃO 2015)
            notaTecnica_2015_003(notaFiscal);

            // Categories appear in the order their first error was added, not sorted by
            // ordemCategoria. Any display order based on ordemCategoria has to be applied by the
            // consumer.
            return listaCategoria;
        }

        /// <summary>
        /// Central sink for every rule. It blanks valorCampo and turns a null
        /// descricaoCampoComplementar into "" so the screen always receives strings. It then groups
        /// the error under the display description of its category enum.
        /// </summary>
        private void adicionaErroNfe(CategoriaCorrecaoNFe categoria, int ordem, RetornoErroNfeDTO erro)
        {
            // Always reset, even if a rule set it, so no rule can pre-fill the correction input.
            erro.valorCampo = "";
            // Only null is replaced here, and a value a rule had set would be kept. No rule in
            // this class sets descricaoCampoComplementar, so each entry leaves this method with an
            // empty string in it.
            if (erro.descricaoCampoComplementar == null)
            {
                erro.descricaoCampoComplementar = "";
            }
            //BUSCAR MOTIVO E SOLUÇÃO PARA O CODIGO DE RESPOSTA
            CodigoRetornoNfeAppService cr = new CodigoRetornoNfeAppService();
            // One lookup per error by crn_codigo. A note with many failing items issues one query
            // per error added.
            CodigoRetornoNfe codigoRetorno = cr.BuscarCodigoRetornoNfe(erro.crn_codigo);

            // When the code exists in the return-code table, its motivo and solucao replace
            // whatever text the rule hard-coded. The rule's own crn_motivo only shows when the
            // code is missing from the table, for example the code 0 used by CnpjEmitente.
            if (codigoRetorno != null)
            {
                erro.crn_motivo = codigoRetorno.crn_motivo;
                // crn_solucao is filled only from this table, because no rule sets a solution text
                // of its own. For a code missing from the table, such as 0, it keeps whatever
                // value the DTO was created with.
                erro.crn_solucao = codigoRetorno.crn_solucao;
            }

            //ADICIONA NA LISTA DE CATEGORIAS
            string descricaoEnum = EnumHelper.retornaDescricao(categoria);
            //VERIFICA SE JÁ EXISTE ESSA CATEGORIA NA LISTA E CASO ACHE ADICIONA NO OBJETO
            RetornoErroNfeCategoriaDTO listaCategorias = listaCategoria.Find(c => c.categoria == descricaoEnum);
            // An existing category keeps the ordem of the first error that created it. The ordem
            // passed with later errors in the same category is ignored.
            if (listaCategorias != null)
            {
                // Entries are appended in arrival order. Inside one category, errors therefore
                // follow the order in which the rules are called and, for rules that loop over
                // items, the order of the items in det.
                listaCategorias.listaErroNfe.Add(erro);
            }
            //CASO NÃO ENCONTRE A CATEGORIA NA LISTA INICIA A MESMA E ADICIONA O REGISTRO DE ERRO
            else
            {
                listaCategorias = new RetornoErroNfeCategoriaDTO();
                // The category is keyed by its description text, not by the enum value. Find
                // compares that text, so two enum members returning the same description from
                // EnumHelper would share one category entry and one ordemCategoria.
                listaCategorias.categoria = descricaoEnum;
                // Rules pass different ordem values for the same category (1 through 10). Only the
                // value from whichever rule fires first is stored.
                listaCategorias.ordemCategoria = ordem;
                // listaErroNfe is used right after construction without being assigned here, so
                // RetornoErroNfeDTO has to create that list itself, or this line throws for the
                // first error of every category.
                listaCategorias.listaErroNfe.Add(erro);
                // Appending at the end of listaCategoria is what gives the result its first-error
                // order of categories, which validaNfe returns unsorted.
                listaCategoria.Add(listaCategorias);
            }



        }

        /// <summary>
        /// The order here is the order of errors inside the ManualContribuinte and
        /// contingenciaOuErro groups. Each call reads straight from the deserialized note, so a
        /// null nested object or nullable without a value here throws before the remaining rules
        /// run.
        /// </summary>
        private void manualContribuinte_2014(NFe notaFiscal)
        {
            //VALIDAÇÃO TAG <SERIE>
            B26_10(notaFiscal.infNFe.ide.serie);

            //VALIDAÇÃO TAG <CMUNFG>
            B12_10((int)notaFiscal.infNFe.ide.cMunFG);

            //VALIDAÇÃO TAG <FINNFE>
            B25_30((int)notaFiscal.infNFe.ide.finNFe, notaFiscal.infNFe.ide.NFref);

            //VALIDAÇÃO TAG <REFNFE>
            B25_50((int)notaFiscal.infNFe.ide.finNFe, notaFiscal.infNFe.ide.NFref, notaFiscal.infNFe.emit.CNPJ);

            //VALIDAÇÃO TAG <REFLFE>
            B25_60((int)notaFiscal.infNFe.ide.finNFe, notaFiscal.infNFe.ide.NFref, notaFiscal.infNFe.emit.enderEmit.UF);

            //VALIDAÇÃO TAG <INDPRES>
            B25b_10((int)notaFiscal.infNFe.ide.indPres, (int)notaFiscal.infNFe.ide.mod);

            //VALIDAÇÃO TAG <CMUN>
            C10_20((int)notaFiscal.infNFe.emit.enderEmit.cMun, (int)notaFiscal.infNFe.ide.cUF);

            //VALIDAÇÃO TAG <IE>
            C17_10(notaFiscal.infNFe.emit.IE);

            //VALIDAÇÃO TAG <IEST>
            C18_14((int)notaFiscal.infNFe.ide.idDest, notaFiscal.infNFe.emit.enderEmit.UF, notaFiscal.infNFe.dest.enderDest.UF, notaFiscal.infNFe.emit.IEST);

            //VALIDAÇÃO TAG <IEST>
            C18_40(notaFiscal.infNFe.emit.IE, notaFiscal.infNFe.dest.IE, notaFiscal.infNFe.emit.IEST);

            //VALIDAÇÃO TAG <CPF, IDESTRANGEIRO, INDIEDEST, SUFRAMA, CMUN, UF >
            E03_10(notaFiscal.infNFe.dest.CPF);

            //VALIDAÇÃO TAG <CPAIS, IDDEST>
            E14_10((int)notaFiscal.infNFe.ide.idDest, notaFiscal.infNFe.dest.enderDest.cPais.Value, notaFiscal.infNFe.emit.enderEmit.cPais.Value);

            //VALIDAÇÃO TAG <IDDEST, IDESTRANGEIRO>
            E14_20((int)notaFiscal.infNFe.ide.idDest, notaFiscal.infNFe.dest.enderDest.cPais.Value, notaFiscal.infNFe.dest.idEstrangeiro);

            //VALIDAÇÃO TAG <INDIEDEST, IE>
            E16a_20((int)notaFiscal.infNFe.ide.idDest, (int)notaFiscal.infNFe.dest.indIEDest);

            //VALIDAÇÃO TAG <INDIEDEST, IE>
            E17_20((int)notaFiscal.infNFe.dest.indIEDest, notaFiscal.infNFe.dest.IE);

            //VALIDAÇÃO TAG <INDIEDEST, IE>
            E17_30((int)notaFiscal.infNFe.dest.indIEDest, notaFiscal.infNFe.dest.IE);

            //VALIDAÇÃO TAG <UF, IE>
            E17_40(notaFiscal.infNFe.dest.enderDest.UF, notaFiscal.infNFe.dest.IE);

            //VALIDAÇÃO TAG <SUFRAMA, UF, CMUN>
            E18_30(notaFiscal.infNFe.dest.ISUF, notaFiscal.infNFe.dest.enderDest.UF, (int)notaFiscal.infNFe.dest.enderDest.cMun);

        }

        #region MANUAL DE CONTRIBUINTE SEGUNDA 2014 

        /// <summary>
        /// Informar o número da série da Nota Fiscal, normalmente é 1
        /// </summary>
        /// <param name="serieNfe"></param>
        public void B26_10(int serieNfe)
        {
            // Series 0 through 889 pass. Any value above 889 produces return code 266.
            if (serieNfe > 889)
            {
                RetornoErroNfeDTO erro = new RetornoErroNfeDTO();
                erro.crn_codigo = 266;
                erro.crn_motivo = "Série utilizada não permitida no Web Service";
                erro.nomeEntidadeAlterar = "NotaFiscal";
                // nomeEntidadeAlterar and nomeAtributoAlterar name the entity and attribute that a
                // correction of this field is meant for, here ntf_serie on NotaFiscal. Label-type
                // entries in this class leave both unset or set them to empty strings.
                erro.nomeAtributoAlterar = "ntf_serie";
                // tipoCampo picks the kind of input the entry describes. Entries of type 'text',
                // 'select' or 'decimal' are usually paired with a label, an input name and a
                // placeholder. Entries of type 'label' carry only the code, the message and the
                // layout class.
                erro.tipoCampo = "text";
                // classeDiv holds Bootstrap grid classes that size the field's container at each
                // screen width. Here that is six of twelve columns on xs, sm and lg, and four on
                // md. Entries that show only a message use the full twelve columns.
                erro.classeDiv = "col-xs-6 col-sm-6 col-md-4 col-lg-6";
                erro.descricaoCampo = "Série da Nota Fiscal";
                erro.nomeCampo = "serieNFe";
                erro.placeHolderInput = "Informe a série da NF-e";
                // B26_10 is the first rule called. When it fires, ManualContribuinte is created
                // with ordemCategoria 1. When it passes and B12_10 is the first to fire, the same
                // category is created with 2 instead.
                adicionaErroNfe(CategoriaCorrecaoNFe.ManualContribuinte, 1, erro);
            }
        }

        /// <summary>
        /// Trata o cMunFG, verificando se o mesmo existe na base de dados do MelbeTro
        /// </summary>
        /// <param name="ibge"></param>
        private void B12_10(int ibge)
        {
            // The repository wraps a new MelbeTroContext made for this one lookup. Lookups
            // elsewhere in the class do the same, so no two queries share a context or its tracked
            // entities.
            RepositoryBase<Cidade> repositoyCidade = new RepositoryBase<Cidade>(new MelbeTroContext());
            // cMunFG is matched against cid_ibge. A code missing from the local city table is
            // reported even if it is a valid code elsewhere.
            Cidade cidade = repositoyCidade.Buscar(c => c.cid_ibge == ibge );
            // A null result from Buscar is the only failure case. Any city that is found passes,
            // and no other property of it is read.
            if (cidade == null)
            {
                RetornoErroNfeDTO erro = new RetornoErroNfeDTO();
                erro.crn_codigo = 270;
                erro.tipoCampo = "label";
                erro.classeDiv = "col-xs-12 col-sm-12 col-md-12 col-lg-12";
                erro.crn_motivo = "Código Município do Fato Gerador de ICMS inexistente";
                // ordem 2 takes effect only when B26_10 did not fire, because otherwise the
                // ManualContribuinte category already exists with ordem 1.
                adicionaErroNfe(CategoriaCorrecaoNFe.ManualContribuinte, 2, erro);
            }
        }

        /// <summary>
        /// Trata o <finNfe>, exigindo NF referenciada quando a finalidade for 2, complementar
        /// </summary>
        /// <param name="finalidade"></param>
        private void B25_30(int finalidade, List<NFref> notasReferenciadas)
        {
            // Only finNFe 2 is checked here. Other purposes skip reference validation entirely.
            if (finalidade == 2)
            {
                // The reference list must be non-null. An empty list reports code 254 once,
                // without querying the database.
                if (notasReferenciadas.Count() == 0)
                {
                    RetornoErroNfeDTO erro = new RetornoErroNfeDTO();
                    erro.crn_codigo = 254;
                    erro.tipoCampo = "label";
                    erro.classeDiv = "col-xs-12 col-sm-12 col-md-12 col-lg-12";
                    erro.crn_motivo = "NF-e complementar não possui NF referenciada";
                    adicionaErroNfe(CategoriaCorrecaoNFe.ManualContribuinte, 3, erro);
                }
                else
                {
                    // One query and at most one error per reference. Two unknown references add
                    // two entries with the same code to the category.
                    foreach (NFref item in notasReferenciadas)
                    {

                        // Built inside the loop, so a note with three references opens three
                        // contexts and runs three queries, one per NFref in notasReferenciadas.
                        RepositoryBase<NfeCteReferenciada> repositoryNfe = new RepositoryBase<NfeCteReferenciada>(new MelbeTroContext());
                        // A reference counts as found only if its refNFe key exactly matches a
                        // stored dfr_chave.
                        NfeCteReferenciada nfeCte = repositoryNfe.Buscar(r => r.dfr_chave == item.refNFe);
                        // One missing reference does not stop the loop. Later references are still
                        // looked up, and each missing one adds its own entry.
                        if (nfeCte == null)
                        {
                            RetornoErroNfeDTO erro = new RetornoErroNfeDTO();
                            erro.crn_codigo = 254;
                            erro.tipoCampo = "label";
                            erro.classeDiv = "col-xs-12 col-sm-12 col-md-12 col-lg-12";
                            erro.crn_motivo = "NF-e complementar não possui NF referenciada";
                            // This path passes ordem 4, while the empty-list path passes 3. Either
                            // value only matters if this is the first ManualContribuinte error of
                            // the note.
                            adicionaErroNfe(CategoriaCorrecaoNFe.ManualContribuinte, 4, erro);
                        }
                    }
                }
            }

        }

        /// <summary>
        /// For complementary notes (finNFe 2), compares the CNPJ embedded in each referenced key
        /// with the emitter CNPJ. It does not test the list for emptiness: an empty list runs no
        /// iterations, and a null list throws at the foreach. Each reference is looked up again
        /// here instead of reusing what B25_30 found.
        /// </summary>
        private void B25_50(int finalidade, List<NFref> notasReferenciadas, string cnpjEmitente)
        {
            if (finalidade == 2)
            {
                // Runs independently of B25_30. A reference that B25_30 reports as missing is
                // still looked up here.
                foreach (NFref item in notasReferenciadas)
                {
                    // NfeCteReferenciadaRepository is used here where B25_30 uses
                    // RepositoryBase<NfeCteReferenciada>. Both are queried through Buscar with the
                    // same match of dfr_chave against refNFe.
                    NfeCteReferenciadaRepository repositoryNfe = new NfeCteReferenciadaRepository(new MelbeTroContext());
                    // The Buscar result is dereferenced without a check, so every referenced key
                    // must exist in NfeCteReferenciada. The stored key must be at least 21
                    // characters long. The 14 characters from index 7 are compared as plain text
                    // with the emitter CNPJ.
                    string cnpjReferencia = repositoryNfe.Buscar(r => r.dfr_chave == item.refNFe).dfr_chave.Substring(7, 14);
                    // Example: a stored key whose characters at positions 7 through 20 equal
                    // emit.CNPJ passes. Any difference, including punctuation present in only one
                    // of the two values, adds code 269 once for that reference.
                    if (cnpjReferencia != cnpjEmitente)
                    {
                        RetornoErroNfeDTO erro = new RetornoErroNfeDTO();
                        erro.crn_codigo = 269;
                        erro.tipoCampo = "text";
                        erro.classeDiv = "col-xs-12 col-sm-12 col-md-12 col-lg-12";
                        erro.crn_motivo = "CNPJ Emitente da NF Complementar difere do CNPJ da NF Referenciada";
                        // ordem 5 follows the 3 and 4 used by B25_30, but it only counts if no
                        // earlier manual rule fired for this note.
                        adicionaErroNfe(CategoriaCorrecaoNFe.ManualContribuinte, 5, erro);
                    }
                }
            }
        }

        /// <summary>
        /// Runs only for finNFe 2. A reference missing from NfeCteReferenciada has already thrown
        /// in B25_50, which runs first, so this method only sees references that exist in that
        /// table. An exception anywhere in these rules leaves validaNfe without a result, and the
        /// errors collected so far are not returned.
        /// </summary>
        private void B25_60(int finalidade, List<NFref> notasReferenciadas, string ufEmitente)
        {
            if (finalidade == 2)
            {
                foreach (NFref item in notasReferenciadas)
                {
                    NfeCteReferenciadaRepository repositoryNfe = new NfeCteReferenciadaRepository(new MelbeTroContext());
                    // The stored key must be at least 3 characters long for this Substring. The
                    // value is not used by the comparison below.
                    string codigoIbgeUf = repositoryNfe.Buscar(r => r.dfr_chave == item.refNFe).dfr_chave.Substring(1, 2);
                    // The state lookup depends only on ufEmitente, which does not change inside
                    // the loop, so every iteration reads the same state row. A note with several
                    // references repeats that query once per reference.
                    EstadoRepository repositoryUF = new EstadoRepository(new MelbeTroContext());
                    // The emitter UF acronym must exist in the state table, because est_codigocno
                    // is read from the result without a null check.
                    string ufNota = repositoryUF.Buscar(e => e.est_sigla == ufEmitente).est_codigocno;
                    if (ufNota != ufEmitente)
                    {
                        RetornoErroNfeDTO erro = new RetornoErroNfeDTO();
                        erro.crn_codigo = 678;
                        erro.crn_motivo = "NF referenciada com UF diferente da NF-e complementar";
                        erro.tipoCampo = "text";
                        erro.classeDiv = "col-xs-12 col-sm-12 col-md-12 col-lg-12";
                        adicionaErroNfe(CategoriaCorrecaoNFe.ManualContribuinte, 6, erro);
                    }
                }
            }
        }

        /// <summary>
        /// indPres and mod reach here as the numeric values of their enums, cast to int in
        /// manualContribuinte_2014. The literals 4 and 55 are compared with those numbers.
        /// </summary>
        private void B25b_10(int indicadorPresenca, int modeloNfe)
        {
            // Only the pair indPres 4 with model 55 is flagged. Model 65 with indPres 4 passes.
            if (indicadorPresenca == 4 && modeloNfe == 55)
            {
                RetornoErroNfeDTO erro = new RetornoErroNfeDTO();
                erro.crn_codigo = 794;
                erro.crn_motivo = "NF-e com indicativo de NFC-e com entrega a domicílio.";
                erro.tipoCampo = "label";
                erro.classeDiv = "col-xs-12 col-sm-12 col-md-12 col-lg-12";
                adicionaErroNfe(CategoriaCorrecaoNFe.ManualContribuinte, 7, erro);
            }
        }

        private void C10_20(int codigoIBGE, int codigoUF)
        {
            // Compares the first two digits of the municipality code, as text, with cUF. Example:
            // municipality 1234567 gives "12", which must equal cUF 12. A code with fewer than two
            // digits makes Substring throw.
            if (codigoIBGE.ToString().Substring(0, 2) != codigoUF.ToString())
            {
                RetornoErroNfeDTO erro = new RetornoErroNfeDTO();
                erro.crn_codigo = 273;
                erro.tipoCampo = "label";
                erro.classeDiv = "col-xs-12 col-sm-12 col-md-12 col-lg-12";
                erro.crn_motivo = "Código Município do Emitente: difere da UF do emitente";
                // Passes ordem 1, the same as B26_10. It only sets ordemCategoria when B26_10,
                // B12_10, B25_30, B25_50, B25_60 and B25b_10 all passed for this note.
                adicionaErroNfe(CategoriaCorrecaoNFe.ManualContribuinte, 1, erro);
            }
        }

        private void C17_10(string inscricaoEstadualEmitente)
        {
            // Null and empty both count as missing. Whitespace-only text passes.
            if (string.IsNullOrEmpty(inscricaoEstadualEmitente))
            {
                RetornoErroNfeDTO erro = new RetornoErroNfeDTO();
                erro.crn_codigo = 229;
                erro.tipoCampo = "label";
                erro.classeDiv = "col-xs-12 col-sm-12 col-md-12 col-lg-12";
                erro.crn_motivo = "IE do emitente não informada";
                adicionaErroNfe(CategoriaCorrecaoNFe.ManualContribuinte, 2, erro);
            }
        }

        /// <summary>
        /// The caller passes idDest, both address UFs and emit.IEST. Example: idDest 3 with emitter
        /// and recipient both in 'SP' and IEST filled adds code 347. The same note with recipient
        /// UF 'RJ' adds nothing, and so does idDest 3 with an empty IEST.
        /// </summary>
        private void C18_14(int idDest, string ufEmitente, string ufDestinatario, string inscricaoST)
        {
            // Fires only for idDest 3 when both UFs are equal and IEST is filled. An interstate
            // operation (idDest 2) never reaches this error.
            if (idDest == 3 && ufEmitente == ufDestinatario && !string.IsNullOrEmpty(inscricaoST))
            {
                RetornoErroNfeDTO erro = new RetornoErroNfeDTO();
                erro.crn_codigo = 347;
                erro.tipoCampo = "label";
                erro.classeDiv = "col-xs-12 col-sm-12 col-md-12 col-lg-12";
                erro.crn_motivo = "Informada IE do substituto tributário em operação que não é interestadual";
                adicionaErroNfe(CategoriaCorrecaoNFe.ManualContribuinte, 3, erro);
            }
        }
        /// <summary>
        /// The caller passes emit.IE, dest.IE and emit.IEST. Example: emitter IE '123' with IEST
        /// '123' adds code 363. IEST '123' against IE '123 ' does not, because the trailing space
        /// makes the texts differ. A null recipient IE never equals a filled IEST.
        /// </summary>
        public void C18_40(string inscricaoEstadualEmitente, string inscricaoEstadualDestinatario, string inscricaoSTDestinatario)
        {
            // Plain string equality, checked only when an IEST is given, as in C18_14.
            if (!string.IsNullOrEmpty(inscricaoSTDestinatario) && (inscricaoEstadualEmitente == inscricaoSTDestinatario || inscricaoEstadualDestinatario == inscricaoSTDestinatario))
            {
                RetornoErroNfeDTO erro = new RetornoErroNfeDTO();
                erro.crn_codigo = 363;
                erro.tipoCampo = "label";
                erro.classeDiv = "col-xs-12 col-sm-12 col-md-12 col-lg-12";
                erro.crn_motivo = "IE do substituto tributário idêntica à IE do emitente ou do destinatário";
                adicionaErroNfe(CategoriaCorrecaoNFe.ManualContribuinte, 4, erro);
            }
        }

        /// <summary>
        /// Runs for every note, whatever document identifies the recipient. CnpjEmitente and E02_10
        /// follow the same try-and-catch pattern with the CNPJ type. Unlike the rules before it,
        /// this one files its failure under contingenciaOuErro.
        /// </summary>
        public void E03_10(string cpfDestinatario)
        {
            // The CPF value object is used only as a validator. Any exception from its constructor
            // is treated as an invalid CPF, whatever the cause.
            try
            {
                // Called even when the recipient is identified by CNPJ or a foreign ID. What it
                // does with a null or empty CPF depends on the CPF constructor.
                CPF cpf = new CPF(cpfDestinatario);
                //NÃO FAZ NADA, É SÓ PARA O FRAMEWORK FORÇAR O ERRO CASO O CPF SEJA INVÁLIDO
            }
            catch (System.Exception)
            {
                // The catch ignores the exception's type and message. Whatever the CPF constructor
                // throws ends up as the same code 237 entry, with the correction pointed at the
                // recipient document.
                RetornoErroNfeDTO erro = new RetornoErroNfeDTO();
                erro.crn_codigo = 237;
                erro.nomeEntidadeAlterar = "NotaFiscal";
                // ntf_cnpjcpfdest is also the attribute E02_10 points at for the recipient CNPJ.
                // Both recipient-document errors therefore target one stored field.
                erro.nomeAtributoAlterar = "ntf_cnpjcpfdest";
                erro.tipoCampo = "text";
                erro.classeDiv = "col-xs-12 col-sm-6 col-md-4 col-lg-4";
                erro.descricaoCampo = "CPF";
                erro.nomeCampo = "cpfDestinatario";
                erro.placeHolderInput = "Informe o CPF do Destinatário";
                erro.crn_motivo = "CPF do destinatário inválido";
                // E03_10 is the first rule to file under contingenciaOuErro. When it fires, that
                // category gets ordemCategoria 1, whatever ordem later rules pass for it.
                adicionaErroNfe(CategoriaCorrecaoNFe.contingenciaOuErro, 1, erro);
            }
        }
        /// <summary>
        /// The caller unwraps both country codes with .Value, so a note missing either cPais throws
        /// in manualContribuinte_2014 before this runs. Example: idDest 3 with both countries 1058
        /// adds code 510. Recipient country 200 with emitter 1058 passes, and so does any idDest
        /// other than 3.
        /// </summary>
        public void E14_10(int tipoDestinatario, int codigoPaisDestinatario, int codigoPaisEmitente)
        {
            // An operation abroad (idDest 3) whose recipient country code equals the emitter's is
            // treated as having a domestic destination.
            if (tipoDestinatario == 3 && codigoPaisDestinatario == codigoPaisEmitente)
            {
                RetornoErroNfeDTO erro = new RetornoErroNfeDTO();
                erro.crn_codigo = 510;
                erro.crn_motivo = "Operação com Exterior e Código País destinatário é 1058 (Brasil) ou não informado";
                erro.nomeEntidadeAlterar = "NotaFiscal";
                erro.nomeAtributoAlterar = "ntf_paisdest";
                erro.tipoCampo = "select";
                erro.classeDiv = "col-xs-12 col-sm-12 col-md-12 col-lg-12";
                erro.descricaoCampo = "País";
                erro.nomeCampo = "paisDestinatario";
                erro.placeHolderInput = "Informe o País do Destinatário";
                // newSelectApiDados and newSelectMetodoApi name the API and method the select
                // takes its options from. newSelectLinhasAdicionais holds the text of an empty
                // JSON array, and newSelectParametroFiltro names the filter parameter.
                erro.newSelectApiDados = "apiPais";
                erro.newSelectMetodoApi = "Listar";
                erro.newSelectCampoCodigo = "pse_id";
                erro.newSelectCampoDescricao = "pse_nome";
                erro.newSelectLinhasAdicionais = "[]";
                erro.newSelectParametroFiltro = "filtro";
                // This is the only manual rule here that offers a select bound to the country API.
                // pse_id and pse_nome are the fields that select reads.
                adicionaErroNfe(CategoriaCorrecaoNFe.contingenciaOuErro, 3, erro);
            }
        }

        /// <summary>
        /// Intentionally empty. It is kept so the call list mirrors the rule list.
        /// </summary>
        public void E14_20(int identificacaoDestinatario, int paisDestinatario, string idenficacaoEstrangeiro)
        {
            // ESTÁ VALIDAÇÃO NÃO SE APLICA REPRESENTAÇÃO DENTRO DO MELBETRO.
        }

        public void E16a_20(int identificacaoDestinatario, int indIEDestinatario)
        {
            // For an operation abroad, only indIEDest 9 is accepted. Values 1 and 2 both produce
            // code 790.
            if (identificacaoDestinatario == 3 && indIEDestinatario != 9)
            {
                // Example: idDest 3 with indIEDest 1 adds code 790. idDest 3 with indIEDest 9
                // passes, and any other idDest passes whatever indIEDest holds.
                RetornoErroNfeDTO erro = new RetornoErroNfeDTO();
                erro.crn_codigo = 790;
                erro.crn_motivo = "Operação com Exterior para destinatário Contribuinte do ICMS.";
                erro.tipoCampo = "label";
                erro.classeDiv = "col-xs-12 col-sm-12 col-md-12 col-lg-12";
                adicionaErroNfe(CategoriaCorrecaoNFe.contingenciaOuErro, 5, erro);
            }
        }

        public void E17_20(int indIEDestinatario, string inscricaoEstadualDestinatario)
        {
            // indIEDest 1 requires an IE. Null and empty are treated the same.
            if (indIEDestinatario == 1 && string.IsNullOrEmpty(inscricaoEstadualDestinatario))
            {
                // Example: indIEDest 1 with IE '   ' passes, because whitespace is neither null
                // nor empty. indIEDest 2 or 9 with no IE also passes here, since only value 1 is
                // tested.
                RetornoErroNfeDTO erro = new RetornoErroNfeDTO();
                erro.crn_codigo = 728;
                erro.crn_motivo = "NF-e sem informação da IE do destinatário";
                erro.nomeEntidadeAlterar = "NotaFiscal";
                erro.nomeAtributoAlterar = "ntf_iedest";
                erro.tipoCampo = "text";
                erro.classeDiv = "col-xs-12 col-sm-6 col-md-6 col-lg-6";
                erro.descricaoCampo = "Inscrição Estadual";
                erro.nomeCampo = "inscricaoestadual";
                erro.placeHolderInput = "Informe a inscrição estadual do destinatário";
                adicionaErroNfe(CategoriaCorrecaoNFe.contingenciaOuErro, 6, erro);
            }
        }

        /// <summary>
        /// This rule and E17_20 mirror each other: indIEDest 1 needs an IE and indIEDest 2 must not
        /// have one. indIEDest 9 is checked by neither rule. Example: indIEDest 2 with IE 'ISENTO'
        /// adds code 791, because any non-empty text counts.
        /// </summary>
        public void E17_30(int indIEDestinatario, string inscricaoEstadualDestinatario)
        {
            // indIEDest 2 must come with no IE. Any non-empty text triggers code 791.
            if (indIEDestinatario == 2 && !string.IsNullOrEmpty(inscricaoEstadualDestinatario))
            {
                RetornoErroNfeDTO erro = new RetornoErroNfeDTO();
                erro.crn_codigo = 791;
                erro.tipoCampo = "label";
                erro.classeDiv = "col-xs-12 col-sm-12 col-md-12 col-lg-12";
                erro.crn_motivo = "NF-e com indicação de destinatário isento de IE, com a informação da IE do destinatário";
                adicionaErroNfe(CategoriaCorrecaoNFe.contingenciaOuErro, 7, erro);
            }
        }

        /// <summary>
        /// Independent of indIEDest and idDest: only the recipient UF text and the IE are read.
        /// 'EX' with IE '123' therefore adds code 792 even when other rules have already flagged
        /// the same note. 'ex' in lower case does not match.
        /// </summary>
        public void E17_40(string ufDestinatario, string inscricaoEstadualDestinatario)
        {
            // "EX" is the UF used for recipients abroad. An IE together with that UF triggers code
            // 792.
            if (ufDestinatario == "EX" && !string.IsNullOrEmpty(inscricaoEstadualDestinatario))
            {
                RetornoErroNfeDTO erro = new RetornoErroNfeDTO();
                erro.crn_codigo = 792;
                erro.tipoCampo = "label";
                erro.classeDiv = "col-xs-12 col-sm-12 col-md-12 col-lg-12";
                erro.crn_motivo = "Informada a IE do destinatário para operação com destinatário no Exterior";
                adicionaErroNfe(CategoriaCorrecaoNFe.contingenciaOuErro, 8, erro);
            }
        }

        public void E18_30(string inscricaoSuframa, string ufDestinatario, int codigoIBGE)
        {
            // Only a filled SUFRAMA registration is checked. A null or empty one skips the whole
            // rule.
            if (!string.IsNullOrEmpty(inscricaoSuframa))
            {
                // Example: ISUF filled and UF 'AM' adds nothing, whatever the municipality. UF
                // 'AP' goes on to the municipality test below. UF 'SP' adds code 251 directly
                // through the else branch.
                if (ufDestinatario != "AC" && ufDestinatario != "AM" && ufDestinatario != "RO" && ufDestinatario != "RR")
                {
                    if (ufDestinatario == "AP")
                    {
                        // For AP, only these two IBGE codes are accepted, and any other AP
                        // municipality adds code 251. The code is compared as an int cast by the
                        // caller from cMun.
                        if (codigoIBGE != 1600303 && codigoIBGE != 1600600)
                        {
                            RetornoErroNfeDTO erro = new RetornoErroNfeDTO();
                            erro.crn_codigo = 251;
                            erro.crn_motivo = "UF/Município destinatário não pertence a SUFRAMA.";
                            erro.nomeEntidadeAlterar = "NotaFiscal";
                            erro.nomeAtributoAlterar = "ntf_inscsuframadest";
                            erro.tipoCampo = "select";
                            erro.classeDiv = "col-xs-12 col-sm-6 col-md-6 col-lg-6";
                            erro.descricaoCampo = "SUFRAMA";
                            erro.nomeCampo = "inscricaoSuframa";
                            erro.placeHolderInput = "Informe a descrição da SUFRAMA";
                            // Both branches pass ordem 10 under contingenciaOuErro. This error
                            // therefore only sets the category order if E03_10, E14_10, E16a_20
                            // and the E17 rules all passed.
                            adicionaErroNfe(CategoriaCorrecaoNFe.contingenciaOuErro, 10, erro);
                        }
                    }
                    else
                    {
                        RetornoErroNfeDTO erro = new RetornoErroNfeDTO();
                        erro.crn_codigo = 251;
                        erro.crn_motivo = "UF/Município destinatário não pertence a SUFRAMA.";
                        erro.nomeEntidadeAlterar = "NotaFiscal";
                        erro.nomeAtributoAlterar = "ntf_inscsuframadest";
                        erro.tipoCampo = "text";
                        erro.classeDiv = "col-xs-12 col-sm-6 col-md-6 col-lg-6";
                        erro.descricaoCampo = "SUFRAMA";
                        erro.nomeCampo = "inscricaoSuframa";
                        erro.placeHolderInput = "Informe a descrição da SUFRAMA";
                        adicionaErroNfe(CategoriaCorrecaoNFe.contingenciaOuErro, 10, erro);
                    }
                }
            }
        }


        #endregion

        #region NOTA TÉCNICA 2015.002

        /// <summary>
        /// This block writes to the contingenciaOuErro category. idDest.Value and indFinal.Value
        /// throw when the XML omits those tags, which would stop the rules after this point.
        /// </summary>
        private void notaTecnica_2015_002(NFe notaFiscal)
        {

            //EXEC CnpjEmitente
            CnpjEmitente(notaFiscal.infNFe.emit.CNPJ);

            //EXEC C10_10
            C10_10(notaFiscal.infNFe.emit.enderEmit.cMun);

            //EXEC E02_10
            E02_10(notaFiscal.infNFe.dest.CNPJ);

            //EXEC E03a_20
            E03a_20(notaFiscal.infNFe.dest.idEstrangeiro, notaFiscal.infNFe.ide.idDest.Value, (int)notaFiscal.infNFe.ide.indFinal.Value);

            //EXEC E03a_60
            E03a_60(notaFiscal.infNFe.dest.idEstrangeiro);

            //EXEC E10_10
            E10_10(notaFiscal.infNFe.dest.enderDest.UF, notaFiscal.infNFe.dest.enderDest.cMun);

            //EXEC E14_04
            E14_04(notaFiscal.infNFe.dest.enderDest.cPais);

            //EXEC E14_20
            E14_20(notaFiscal.infNFe.ide.idDest.Value, notaFiscal.infNFe.dest.enderDest.cPais.Value, notaFiscal.infNFe.dest.idEstrangeiro);
        }

        /// <summary>
        /// Code 0 is used because no return code is attached. adicionaErroNfe will find no table
        /// row, so no motivo or solucao is filled in.
        /// </summary>
        private void CnpjEmitente(string cnpjEmitente)
        {
            // By the time this runs, validaNfe has already found a Local whose loc_cnpj.Numero
            // equals this exact text. This error can therefore only appear when that stored value
            // is itself one the CNPJ type rejects.
            try
            {
                // Same pattern as E03_10: the CNPJ value object is used only to detect invalid
                // input by its exception.
                CNPJ cnpj = new CNPJ(cnpjEmitente);
            }
            catch (System.Exception)
            {
                RetornoErroNfeDTO erro = new RetornoErroNfeDTO();
                erro.crn_codigo = 0;
                // The correction targets loc_cnpj on Local, the column the emitter lookup in
                // validaNfe matches against, instead of an attribute of the note.
                erro.nomeEntidadeAlterar = "Local";
                erro.nomeAtributoAlterar = "loc_cnpj";
                erro.tipoCampo = "text";
                erro.classeDiv = "col-xs-12 col-sm-6 col-md-4 col-lg-4";
                erro.descricaoCampo = "CNPJ";
                erro.nomeCampo = "cnpjEmitente";
                erro.placeHolderInput = "Informe o CNPJ do Emitente";
                adicionaErroNfe(CategoriaCorrecaoNFe.contingenciaOuErro, 10, erro);
            }
        }

        /// <summary>
        /// Trata o <C10 - cMun>, verificando se o município do emitente existe na base de dados
        /// </summary>
        /// <param name="codigoMunicipio"></param>
        private void C10_10(long codigoMunicipio)
        {
            RepositoryBase<Cidade> repositoyCidade = new RepositoryBase<Cidade>(new MelbeTroContext());
            // Same table lookup as B12_10, but for the emitter municipality. It reports code 272
            // with this rule's own text when the city is not found.
            Cidade cidade = repositoyCidade.Buscar(c => c.cid_ibge == codigoMunicipio);
            // Unlike E10_10, this lookup has no UF exception, so it runs for every emitter. The
            // city must be present in the same Cidade table that B12_10 and E10_10 use.
            if (cidade == null)
            {
                RetornoErroNfeDTO erro = new RetornoErroNfeDTO();
                erro.crn_codigo = 272;
                erro.tipoCampo = "label";
                erro.classeDiv = "col-xs-12 col-sm-6 col-md-4 col-lg-6";
                erro.crn_motivo = "A inscrição informada deve ser o CPF do empregador, caso de empregador doméstico, ou ser um estabelecimento do empregador devidamente cadastrado no sistema no período";
                adicionaErroNfe(CategoriaCorrecaoNFe.contingenciaOuErro, 10, erro);
            }

        }

        private void E02_10(string cnpjDestinatario)
        {
            try
            {
                // Runs for every note, including notes whose recipient is identified only by CPF
                // or a foreign ID.
                CNPJ cnpj = new CNPJ(cnpjDestinatario);
            }
            catch (System.Exception)
            {
                // The catch ignores the exception's detail, so any failure of the CNPJ constructor
                // ends up as the same code 208 entry with a text input for the recipient CNPJ.
                RetornoErroNfeDTO erro = new RetornoErroNfeDTO();
                erro.crn_codigo = 208;
                erro.crn_motivo = "CNPJ do destinatário inválido";
                erro.nomeEntidadeAlterar = "NotaFiscal";
                erro.nomeAtributoAlterar = "ntf_cnpjcpfdest";
                erro.tipoCampo = "text";
                erro.classeDiv = "col-xs-12 col-sm-6 col-md-4 col-lg-4";
                erro.descricaoCampo = "CNPJ";
                erro.nomeCampo = "cnpjDestinatario";
                erro.placeHolderInput = "Informe o CNPJ do Destinatário";
                adicionaErroNfe(CategoriaCorrecaoNFe.contingenciaOuErro, 10, erro);
            }
        }

        /// <summary>
        /// Unlike most rules here, idDest arrives as the DestinoOperacao enum, unwrapped with
        /// .Value by the caller, and is compared with the doExterior member instead of a numeric
        /// literal. Example: idEstrangeiro 'X1' with indFinal 0 on an internal destination adds
        /// code 721.
        /// </summary>
        private void E03a_20(string idEstrangeiro, DestinoOperacao idDest, int indicadorFinal)
        {
            // Fires when a foreign ID is present, the note is not for a final consumer (indFinal
            // other than 1), and the destination is not abroad.
            if (!string.IsNullOrEmpty(idEstrangeiro) && indicadorFinal != 1 && DestinoOperacao.doExterior != idDest)
            {
                RetornoErroNfeDTO erro = new RetornoErroNfeDTO();
                erro.crn_codigo = 721;
                erro.tipoCampo = "label";
                erro.classeDiv = "col-xs-12 col-sm-12 col-md-12 col-lg-12";
                erro.crn_motivo = "Informado idEstrangeiro e Operação não é com consumidor final";
                adicionaErroNfe(CategoriaCorrecaoNFe.contingenciaOuErro, 10, erro);
            }
        }

        private void E03a_60(string idEstrangeiro)
        {
            // The pattern is not anchored, so IsMatch is true as soon as any one allowed character
            // appears. Example: "ab#" matches because of "a", so only a value with none of those
            // characters reaches the error.
            if (!string.IsNullOrEmpty(idEstrangeiro) && !System.Text.RegularExpressions.Regex.IsMatch(idEstrangeiro, "[A-Za-z0-9:.+-/()]"))
            {
                RetornoErroNfeDTO erro = new RetornoErroNfeDTO();
                erro.crn_codigo = 372;
                erro.crn_motivo = "Destinatário com identificação de estrangeiro com caracteres inválidos.";
                erro.nomeEntidadeAlterar = "";
                erro.nomeAtributoAlterar = "";
                erro.tipoCampo = "label";
                erro.classeDiv = "col-xs-12 col-sm-12 col-md-12 col-lg-12";
                erro.descricaoCampo = "";
                erro.nomeCampo = "";
                erro.placeHolderInput = "";
                adicionaErroNfe(CategoriaCorrecaoNFe.contingenciaOuErro, 10, erro);
            }
        }

        private void E10_10(string uf, long codigoMunicipio)
        {
            // Recipients abroad (UF "EX") have no municipality to check.
            if (uf != "EX")
            {
                RepositoryBase<Cidade> repositoyCidade = new RepositoryBase<Cidade>(new MelbeTroContext());
                Cidade cidade = repositoyCidade.Buscar(c => c.cid_ibge == codigoMunicipio);
                // Example: a recipient in 'SP' whose cMun is not a cid_ibge value adds code 274,
                // with a text input for the recipient's IBGE code. A recipient in 'EX' is never
                // looked up.
                if (cidade == null)
                {
                    RetornoErroNfeDTO erro = new RetornoErroNfeDTO();
                    erro.crn_codigo = 274;
                    erro.crn_motivo = "Código Município do Destinatário inexistente.";
                    erro.nomeEntidadeAlterar = "NotaFiscal";
                    erro.nomeAtributoAlterar = "ntf_codigoibgemundest";
                    erro.tipoCampo = "text";
                    erro.classeDiv = "col-xs-12 col-sm-12 col-md-12 col-lg-12";
                    erro.descricaoCampo = "Código IBGE do Município Destinatário";
                    erro.nomeCampo = "ibgeDestinatario";
                    erro.placeHolderInput = "Informe o Código IBGE do Município Destinatário";
                    adicionaErroNfe(CategoriaCorrecaoNFe.contingenciaOuErro, 10, erro);
                }
            }
        }

        private void E14_04(int? codigoPais)
        {
            // Nullable int ToString gives "" when there is no value, so a missing country code
            // skips the lookup instead of throwing.
            if (!string.IsNullOrEmpty(codigoPais.ToString()))
            {
                // Created only when a code is present, so a note without cPais costs no query and
                // adds nothing here.
                RepositoryBase<Pais> repositoryPais = new RepositoryBase<Pais>(new MelbeTroContext());
                // Compared as text with pse_codigobacen. A stored code with leading zeros does not
                // match the unpadded number.
                Pais pais = repositoryPais.Buscar(p => p.pse_codigobacen == codigoPais.ToString());
                if (pais == null)
                {
                    RetornoErroNfeDTO erro = new RetornoErroNfeDTO();
                    erro.crn_codigo = 377;
                    erro.crn_motivo = "Código de País do destinatário Inexistente.";
                    erro.nomeEntidadeAlterar = "NotaFiscal";
                    erro.nomeAtributoAlterar = "ntf_paisdest";
                    erro.tipoCampo = "select";
                    erro.classeDiv = "col-xs-12 col-sm-12 col-md-12 col-lg-12";
                    erro.descricaoCampo = "País";
                    erro.nomeCampo = "codigoPais";
                    erro.placeHolderInput = "Selecione o País do Destinatário";
                    erro.newSelectApiDados = "apiPais";
                    erro.newSelectMetodoApi = "Listar";
                    erro.newSelectCampoCodigo = "pse_id";
                    erro.newSelectCampoDescricao = "pse_nome";
                    erro.newSelectLinhasAdicionais = "[]";
                    erro.newSelectParametroFiltro = "filtro";
                    adicionaErroNfe(CategoriaCorrecaoNFe.contingenciaOuErro, 10, erro);
                }
            }
        }

        /// <summary>
        /// Intentionally empty. It receives values already unwrapped by the caller, so a null cPais
        /// still throws at the call site.
        /// </summary>
        private void E14_20(DestinoOperacao idDest, int? cPais, string idEstrangeiro)
        {
            //ESTA VALIDAÇÃO NÃO SE APLICA NO SISTEMA O CAMPO NÃO CONSTA NO BANCO 
        }

        #endregion

        #region NOTA TÉCNICA 2015.003

        /// <summary>
        /// Runs the rules of technical note 2015.003 in a fixed order. tpNF, idDest, indPres,
        /// indFinal, indIEDest and finNFe are cast to int here, so the rules compare numeric enum
        /// values such as tpNF 1 and idDest 2. The item list det is passed whole, and each item
        /// rule loops over it separately, so one item can appear in errors from several rules.
        /// Entries go to both contingenciaOuErro and NotaTecnica, and only W04C_10 is guarded at
        /// the call site.
        /// </summary>
        private void notaTecnica_2015_003(NFe notaFiscal)
        {
            // A missing pickup or delivery block becomes "". The UF comparisons in the E12 rules
            // below therefore compare against an empty string, not null.
            string retirada = notaFiscal.infNFe.retirada == null ? "" : notaFiscal.infNFe.retirada.UF;
            string entrega = notaFiscal.infNFe.entrega == null ? "" : notaFiscal.infNFe.entrega.UF;

            //EXEC E12_30
            E12_30((int)notaFiscal.infNFe.ide.tpNF, (int)notaFiscal.infNFe.ide.idDest, notaFiscal.infNFe.emit.enderEmit.UF, notaFiscal.infNFe.dest.enderDest.UF, entrega, retirada);

            //EXEC E12_40
            E12_40((int)notaFiscal.infNFe.ide.tpNF, (int)notaFiscal.infNFe.ide.idDest, (int)notaFiscal.infNFe.ide.indPres, notaFiscal.infNFe.emit.enderEmit.UF, notaFiscal.infNFe.dest.enderDest.UF, entrega, retirada);

            //EXEC E12_50
            E12_50((int)notaFiscal.infNFe.ide.tpNF, (int)notaFiscal.infNFe.ide.idDest, notaFiscal.infNFe.emit.enderEmit.UF, notaFiscal.infNFe.dest.enderDest.UF, entrega, retirada);

            //EXEC E12_60
            E12_60((int)notaFiscal.infNFe.ide.tpNF, (int)notaFiscal.infNFe.ide.idDest, (int)notaFiscal.infNFe.ide.indPres, notaFiscal.infNFe.emit.enderEmit.UF, notaFiscal.infNFe.dest.enderDest.UF, entrega, retirada);

            //EXEC E16a_40
            E16a_40((int)notaFiscal.infNFe.ide.idDest, (int)notaFiscal.infNFe.ide.indFinal, (int)notaFiscal.infNFe.dest.indIEDest);

            //EXEC E16a_30
            E16a_30((int)notaFiscal.infNFe.dest.indIEDest, notaFiscal.infNFe.dest.enderDest.UF, (int)notaFiscal.infNFe.ide.idDest, notaFiscal.infNFe.total.ICMSTot.vST, notaFiscal.infNFe.det, notaFiscal.infNFe.emit.CNPJ);

            //EXEC E16a_35
            E16a_35((int)notaFiscal.infNFe.dest.indIEDest, notaFiscal.infNFe.dest.enderDest.UF, (int)notaFiscal.infNFe.ide.idDest, notaFiscal.infNFe.total.ICMSTot.vST, notaFiscal.infNFe.det, notaFiscal.infNFe.emit.CNPJ);

            //EXEC N12_70
            N12_70((int)notaFiscal.infNFe.dest.indIEDest, (int)notaFiscal.infNFe.ide.tpNF, (int)notaFiscal.infNFe.ide.idDest, (int)notaFiscal.infNFe.ide.finNFe, notaFiscal.infNFe.det);

            //EXEC N12_80
            N12_80((int)notaFiscal.infNFe.dest.indIEDest, (int)notaFiscal.infNFe.ide.idDest, notaFiscal.infNFe.det);

            //EXEC N12a_70
            N12a_70((int)notaFiscal.infNFe.dest.indIEDest, notaFiscal.infNFe.det, (int)notaFiscal.infNFe.ide.tpNF);

            //EXEC N16_04
            N16_04((int)notaFiscal.infNFe.ide.idDest, (int)notaFiscal.infNFe.ide.tpNF, notaFiscal.infNFe.det, (int)notaFiscal.infNFe.ide.finNFe);

            //EXEC N16_20
            N16_20((int)notaFiscal.infNFe.ide.idDest, (int)notaFiscal.infNFe.ide.tpNF, (int)notaFiscal.infNFe.ide.finNFe, notaFiscal.infNFe.det, notaFiscal.infNFe.dest.enderDest.UF, notaFiscal.infNFe.emit.enderEmit.UF);

            //EXEC N23_10
            N23_10(notaFiscal.infNFe.det, notaFiscal.infNFe.emit.CNPJ);

            //EXEC NA01_20
            NA01_20((int)notaFiscal.infNFe.ide.idDest, (int)notaFiscal.infNFe.ide.indFinal, (int)notaFiscal.infNFe.dest.indIEDest, (int)notaFiscal.infNFe.ide.finNFe, (int)notaFiscal.infNFe.ide.tpNF, notaFiscal.infNFe.det, retirada, entrega, notaFiscal.infNFe.emit.enderEmit.UF, notaFiscal.infNFe.emit.CNPJ);

            //EXEC NA01_30
            NA01_30((int)notaFiscal.infNFe.ide.idDest, (int)notaFiscal.infNFe.ide.indFinal, (int)notaFiscal.infNFe.dest.indIEDest, (int)notaFiscal.infNFe.ide.finNFe, (int)notaFiscal.infNFe.ide.tpNF, notaFiscal.infNFe.det, retirada, entrega, notaFiscal.infNFe.emit.enderEmit.UF, notaFiscal.infNFe.emit.CNPJ);

            //EXEC NA09_10
            NA09_10(notaFiscal.infNFe.det, notaFiscal.infNFe.emit.CNPJ, (int)notaFiscal.infNFe.ide.idDest);

            //EXEC NA09_20
            NA09_20(notaFiscal.infNFe.det, notaFiscal.infNFe.emit.CNPJ, (int)notaFiscal.infNFe.ide.idDest);

            //EXEC NA09_30
            NA09_30((int)notaFiscal.infNFe.ide.tpNF, (int)notaFiscal.infNFe.ide.finNFe, notaFiscal.infNFe.det, notaFiscal.infNFe.emit.CNPJ, (int)notaFiscal.infNFe.ide.idDest);

            //EXEC NA13_10
            NA13_10(notaFiscal.infNFe.det);

            //EXEC NA15_10
            NA15_10(notaFiscal.infNFe.det);

            //EXEC NA17_10
            NA17_10(notaFiscal.infNFe.det);

            //EXEC W04C_10
            if (notaFiscal.infNFe.total.ICMSTot.vICMSUFDest > 0)
            {
                // The three totals are cast to decimal so they compare exactly with the decimal
                // sums built from the items.
                W04C_10(notaFiscal.infNFe.det, (decimal)notaFiscal.infNFe.total.ICMSTot.vFCPUFDest, (decimal)notaFiscal.infNFe.total.ICMSTot.vICMSUFDest, (decimal)notaFiscal.infNFe.total.ICMSTot.vICMSUFRemet);
            }
        }

        public void E12_30(int tipoNF, int tipoDest, string ufEmitente, string ufDestinatario, string ufEntrega, string ufRetirada)
        {
            // Outgoing (tpNF 1), interstate (idDest 2) notes whose recipient UF equals the emitter
            // UF are candidates. Delivery and pickup UFs then decide. Two empty values compare
            // equal, so a note with neither block satisfies the last alternative.
            if (tipoNF == 1 && tipoDest == 2 && ufDestinatario == ufEmitente)
            {
                // Example: emitter 'SP', recipient 'SP', delivery 'SP' and pickup 'RJ' fires
                // through the first alternative. Delivery 'MG' with pickup 'SP', the recipient UF,
                // fires through the second. Either way code 772 is added with ordem 1.
                if ((ufEntrega == ufEmitente && !string.IsNullOrEmpty(ufRetirada)) || ((!string.IsNullOrEmpty(ufEntrega) && ufRetirada == ufDestinatario) || ufEntrega == ufRetirada))
                {
                    RetornoErroNfeDTO erro = new RetornoErroNfeDTO();
                    erro.crn_codigo = 772;
                    erro.crn_motivo = "Operação Interestadual e UF de destino igual à UF de origem";
                    erro.tipoCampo = "label";
                    erro.classeDiv = "col-xs-12 col-sm-12 col-md-12 col-lg-12";
                    adicionaErroNfe(CategoriaCorrecaoNFe.contingenciaOuErro, 1, erro);
                }
            }
        }

        public void E12_40(int tipoNF, int identicadorDestino, int tipoPresenca, string ufEmitente, string ufDestinatario, string ufEntrega, string ufRetirada)
        {
            // Outgoing internal notes (idDest 1) with different UFs are candidates unless the
            // buyer is present (indPres 1).
            if (tipoNF == 1 && identicadorDestino == 1 && ufEmitente != ufDestinatario && tipoPresenca != 1)
            {
                // Example: emitter 'SP', recipient 'RJ' and neither block present leaves both
                // values as ''. No alternative holds, so no error is added. Adding only a delivery
                // UF 'RJ' makes the second alternative true, because the pickup '' differs from
                // 'RJ' and the delivery is filled, so code 773 is added.
                if ((ufEntrega != ufEmitente && !string.IsNullOrEmpty(ufRetirada)) || (ufRetirada != ufDestinatario && !string.IsNullOrEmpty(ufEntrega) || ufRetirada != ufEntrega))
                {
                    RetornoErroNfeDTO erro = new RetornoErroNfeDTO();
                    erro.crn_codigo = 773;
                    erro.crn_motivo = "Operação interna e UF de destino difere da UF de origem.";
                    erro.tipoCampo = "label";
                    erro.classeDiv = "col-xs-12 col-sm-12 col-md-12 col-lg-12";
                    adicionaErroNfe(CategoriaCorrecaoNFe.contingenciaOuErro, 2, erro);
                }
            }
        }

        public void E12_50(int tipoNF, int idDest, string ufEmitente, string ufDestinatario, string ufEntrega, string ufRetirada)
        {
            // The incoming counterpart of E12_30 (tpNF 0). Here equal recipient and emitter UFs
            // are enough on their own.
            if (tipoNF == 0 && idDest == 2)
            {
                // Example: recipient 'RJ', emitter 'SP', delivery 'RJ' and pickup 'MG' fires
                // through the second alternative. With both blocks absent, only the first
                // alternative can fire, because the other two need a filled pickup or delivery UF.
                if (ufDestinatario == ufEmitente || ((ufEntrega == ufDestinatario && !string.IsNullOrEmpty(ufRetirada)) || (ufRetirada == ufEmitente && !string.IsNullOrEmpty(ufEntrega) && ufEntrega == ufRetirada)))
                {
                    RetornoErroNfeDTO erro = new RetornoErroNfeDTO();
                    erro.crn_codigo = 772;
                    erro.crn_motivo = "Operação interestadual e UF de destino igual da UF de origem.";
                    erro.tipoCampo = "label";
                    erro.classeDiv = "col-xs-12 col-sm-12 col-md-12 col-lg-12";
                    adicionaErroNfe(CategoriaCorrecaoNFe.contingenciaOuErro, 3, erro);
                }
            }
        }

        public void E12_60(int tipoNF, int identicadorDestino, int tipoPresenca, string ufEmitente, string ufDestinatario, string ufEntrega, string ufRetirada)
        {
            // The incoming counterpart of E12_40, with the same presence exemption.
            if (tipoNF == 0 && identicadorDestino == 1 && ufEmitente != ufDestinatario && tipoPresenca != 1)
            {
                // && binds before ||, so the three alternatives group as in E12_40 even without
                // its inner parentheses. Example: emitter 'SP', recipient 'RJ', pickup 'RJ' and no
                // delivery. The first alternative holds, because '' differs from 'SP' and the
                // pickup is filled, so code 773 is added.
                if ((ufEntrega != ufEmitente && !string.IsNullOrEmpty(ufRetirada)) || ufRetirada != ufDestinatario && !string.IsNullOrEmpty(ufEntrega) || ufRetirada != ufEntrega)
                {
                    RetornoErroNfeDTO erro = new RetornoErroNfeDTO();
                    erro.crn_codigo = 773;
                    erro.crn_motivo = "Operação interna e UF de destino difere da UF de origem.";
                    erro.tipoCampo = "label";
                    erro.classeDiv = "col-xs-12 col-sm-12 col-md-12 col-lg-12";
                    adicionaErroNfe(CategoriaCorrecaoNFe.contingenciaOuErro, 4, erro);
                }
            }
        }

        public void E16a_40(int idDest, int indFinal, int indIEDestinatario)
        {
            // A non-contributor recipient (indIEDest 9) requires indFinal 1, except in operations
            // abroad.
            if (indIEDestinatario == 9 && indFinal != 1 && idDest != 3)
            {
                // Example: indIEDest 9 with indFinal 0 and idDest 2 adds code 696. The same values
                // with idDest 3 pass, and indIEDest 1 or 2 never reach this rule.
                RetornoErroNfeDTO erro = new RetornoErroNfeDTO();
                erro.crn_codigo = 696;
                erro.crn_motivo = "Operação com não contribuinte deve indicar operação com consumidor final.";
                erro.tipoCampo = "label";
                erro.classeDiv = "col-xs-12 col-sm-12 col-md-12 col-lg-12";
                adicionaErroNfe(CategoriaCorrecaoNFe.contingenciaOuErro, 5, erro);
            }
        }

        public void E16a_30(int indIEDestinatario, string ufDestinatario, int idDestinatario, decimal valorST, List<det> nota, string cnpj)
        {
            // Only interstate notes to an exempt contributor (indIEDest 2) are checked, and only
            // for the listed destination UFs. A note with any ST value skips the item loop.
            if (idDestinatario == 2 && indIEDestinatario == 2)
            {
                // Twelve recipient UFs are listed. A recipient in any other UF skips the rule,
                // whatever the items carry.
                if (ufDestinatario == "AM" || ufDestinatario == "BA" || ufDestinatario == "CE" || ufDestinatario == "GO" || ufDestinatario == "MG" || ufDestinatario == "MS" || ufDestinatario == "MT" || ufDestinatario == "PA" || ufDestinatario == "PE" || ufDestinatario == "RN" || ufDestinatario == "SE" || ufDestinatario == "SP")
                {
                    if (valorST == decimal.Zero)
                    {
                        foreach (det item in nota)
                        {
                            // ICMS40 items are skipped before the regime test. Only items of other
                            // ICMS group types reach the regime branches below.
                            if (item.imposto.ICMS.TipoICMS.GetType() != typeof(ICMS40))
                            {
                                // empresaDados does not change between items, so every item of one
                                // note takes the same regime branch.
                                if (empresaDados.emp_regimetributario == 3)
                                {
                                    ICMSBasico icms40 = new ICMS40();
                                    icms40 = item.imposto.ICMS.TipoICMS;
                                    if (icms40.CST != Csticms.Cst40 || icms40.CST != Csticms.Cst41)
                                    {
                                        RetornoErroNfeDTO erro = new RetornoErroNfeDTO();
                                        erro.crn_codigo = 805;
                                        erro.crn_motivo = "A SEFAZ do destinatário não permite Contribuinte Isento de Inscrição Estadual em operações interestaduais.";
                                        erro.tipoCampo = "label";
                                        erro.classeDiv = "col-xs-12 col-sm-12 col-md-12 col-lg-12";
                                        adicionaErroNfe(CategoriaCorrecaoNFe.contingenciaOuErro, 6, erro);
                                    }
                                }
                                else
                                {
                                    ICMSSimplesNacional icmssn102 = new ICMSSN102();
                                    icmssn102 = (ICMSSimplesNacional)item.imposto.ICMS.TipoICMS;
                                    if (icmssn102.CSOSN != Csosnicms.Csosn103 || (int)icmssn102.CSOSN != 300 || (int)icmssn102.CSOSN != 400)
                                    {
                                        RetornoErroNfeDTO erro = new RetornoErroNfeDTO();
                                        erro.crn_codigo = 805;
                                        erro.crn_motivo = "A SEFAZ do destinatário não permite Contribuinte Isento de Inscrição Estadual em operações interestaduais.";
                                        erro.tipoCampo = "label";
                                        erro.classeDiv = "col-xs-12 col-sm-12 col-md-12 col-lg-12";
                                        adicionaErroNfe(CategoriaCorrecaoNFe.contingenciaOuErro, 6, erro);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        public void E16a_35(int indIEDestinatario, string ufDestinatario, int idDestinatario, decimal valorST, List<det> nota, string cnpj)
        {
            // Looks the company up again by CNPJ instead of using empresaDados, so it adds two
            // queries. Local must exist for this CNPJ or the next line throws.
            RepositoryBase<Local> repositoryLocal = new RepositoryBase<Local>(new MelbeTroContext());
            Local local = repositoryLocal.Buscar(lc => lc.loc_cnpj.Numero == cnpj);
            RepositoryBase<Empresa> repositoryEmpresa = new RepositoryBase<Empresa>(new MelbeTroContext());
            // Empresa is read without a null check, so the Local found must point at an existing
            // company. validaNfe has the same requirement for empresaDados.
            Empresa empresa = repositoryEmpresa.Buscar(em => em.emp_id == local.emp_id);


            // Same rule as E16a_30 but for idDest 1. Regime 3 items that are not ICMS40, and
            // other-regime items that are not ICMSSN102, are reported without further checks.
            if (idDestinatario == 1 && indIEDestinatario == 2)
            {
                if (ufDestinatario == "AM" || ufDestinatario == "BA" || ufDestinatario == "CE" || ufDestinatario == "GO" || ufDestinatario == "MG" || ufDestinatario == "MS" || ufDestinatario == "MT" || ufDestinatario == "PA" || ufDestinatario == "PE" || ufDestinatario == "RN" || ufDestinatario == "SE" || ufDestinatario == "SP")
                {
                    if (valorST == decimal.Zero)
                    {
                        foreach (det item in nota)
                        {
                            // Here the regime is tested first and the item type second, the
                            // reverse of E16a_30. Every item therefore enters one of the two
                            // regime branches.
                            if (empresa.emp_regimetributario == 3)
                            {
                                if (item.imposto.ICMS.TipoICMS.GetType() == typeof(ICMS40))
                                {
                                    ICMS40 icms40 = new ICMS40();
                                    icms40 = (ICMS40)item.imposto.ICMS.TipoICMS;
                                    if (icms40.CST != Csticms.Cst40 || icms40.CST != Csticms.Cst41)
                                    {
                                        RetornoErroNfeDTO erro = new RetornoErroNfeDTO();
                                        erro.crn_codigo = 805;
                                        erro.crn_motivo = "A SEFAZ do destinatário não permite Contribuinte Isento de Inscrição Estadual em operações interestaduais.";
                                        erro.tipoCampo = "label";
                                        erro.classeDiv = "col-xs-12 col-sm-12 col-md-12 col-lg-12";
                                        adicionaErroNfe(CategoriaCorrecaoNFe.contingenciaOuErro, 6, erro);
                                    }
                                }
                                else
                                {
                                    RetornoErroNfeDTO erro = new RetornoErroNfeDTO();
                                    erro.crn_codigo = 805;
                                    erro.crn_motivo = "A SEFAZ do destinatário não permite Contribuinte Isento de Inscrição Estadual em operações interestaduais.";
                                    erro.tipoCampo = "label";
                                    erro.classeDiv = "col-xs-12 col-sm-12 col-md-12 col-lg-12";
                                    adicionaErroNfe(CategoriaCorrecaoNFe.contingenciaOuErro, 6, erro);
                                }
                            }
                            else
                            {
                                // In the branch for regimes other than 3, an ICMSSN102 item goes
                                // on to the CSOSN test, while an item of any other group type adds
                                // code 805 directly.
                                if (item.imposto.ICMS.TipoICMS.GetType() == typeof(ICMSSN102))
                                {
                                    ICMSSN102 icmssn102 = (ICMSSN102)item.imposto.ICMS.TipoICMS;
                                    if (icmssn102.CSOSN != Csosnicms.Csosn103 || (int)icmssn102.CSOSN != 300 || (int)icmssn102.CSOSN != 400)
                                    {
                                        RetornoErroNfeDTO erro = new RetornoErroNfeDTO();
                                        erro.crn_codigo = 805;
                                        erro.crn_motivo = "A SEFAZ do destinatário não permite Contribuinte Isento de Inscrição Estadual em operações interestaduais.";
                                        erro.tipoCampo = "label";
                                        erro.classeDiv = "col-xs-12 col-sm-12 col-md-12 col-lg-12";
                                        adicionaErroNfe(CategoriaCorrecaoNFe.contingenciaOuErro, 6, erro);
                                    }
                                }
                                else
                                {
                                    RetornoErroNfeDTO erro = new RetornoErroNfeDTO();
                                    erro.crn_codigo = 805;
                                    erro.crn_motivo = "A SEFAZ do destinatário não permite Contribuinte Isento de Inscrição Estadual em operações interestaduais.";
                                    erro.tipoCampo = "label";
                                    erro.classeDiv = "col-xs-12 col-sm-12 col-md-12 col-lg-12";
                                    adicionaErroNfe(CategoriaCorrecaoNFe.contingenciaOuErro, 6, erro);
                                }
                            }
                        }
                    }
                }
            }
        }

        public void N12_70(int indIEDestinatario, int tpNF, int idDest, int finNFe, List<det> nota)
        {
            // Regime 3, which the comment in N23_10 calls the normal regime, outgoing notes to
            // non-contributors (indIEDest 9).
            if (empresaDados.emp_regimetributario == 3 && indIEDestinatario == 9 && tpNF == 1)
            {
                foreach (det item in nota)
                {
                    RepositoryBase<Cfop> repositoryCfop = new RepositoryBase<Cfop>(new MelbeTroContext());
                    // One CFOP query per item, made even for items that never reach the test
                    // below. The CFOP must exist in the table when the inner condition reads
                    // cfo_retorno and cfo_remessa.
                    Cfop cfop = repositoryCfop.Buscar(c => c.cfo_cfop == item.prod.CFOP.ToString());

                    // The ICMS40 and ICMS51 tests run for every item. GetType compares exact
                    // runtime types, so one item matches at most one of them, and items of any
                    // other group type add nothing here.
                    if (item.imposto.ICMS.TipoICMS.GetType() == typeof(ICMS40))
                    {
                        ICMS40 icms40 = (ICMS40)item.imposto.ICMS.TipoICMS;
                        if (icms40.CST == Csticms.Cst50 && item.prod.CFOP != 5949 || item.prod.CFOP != 6949)
                        {
                            // Complementary purpose 4, return CFOPs and remittance CFOPs are
                            // exempt from code 508.
                            if (!(icms40.CST != Csticms.Cst50 || finNFe == 4 || cfop.cfo_retorno || cfop.cfo_remessa))
                            {
                                RetornoErroNfeDTO erro = new RetornoErroNfeDTO();
                                erro.crn_codigo = 508;
                                erro.crn_motivo = "CST incompatível em operação com Não Contribuinte.";
                                erro.nomeEntidadeAlterar = "NfItemIcms";
                                erro.nomeAtributoAlterar = "nig_cst";
                                // The select takes its CST options from apiCsticms, with cst_id as
                                // the code field and cst_descricao as the description field. The
                                // correction targets nig_cst on NfItemIcms.
                                erro.tipoCampo = "select";
                                erro.classeDiv = "col-xs-12 col-sm-12 col-md-12 col-lg-12";
                                erro.descricaoCampo = "CST";
                                erro.nomeCampo = "cstIcms";
                                erro.placeHolderInput = "Informe o CST ICMS";
                                erro.newSelectApiDados = "apiCsticms";
                                erro.newSelectMetodoApi = "Listar";
                                erro.newSelectCampoCodigo = "cst_id";
                                erro.newSelectCampoDescricao = "cst_descricao";
                                erro.newSelectLinhasAdicionais = "[]";
                                erro.newSelectParametroFiltro = "filtro";
                                // N12_70 is the first rule called that files under NotaTecnica.
                                // When it fires, that category gets ordemCategoria 1.
                                adicionaErroNfe(CategoriaCorrecaoNFe.NotaTecnica, 1, erro);
                            }
                        }
                    }

                    if (item.imposto.ICMS.TipoICMS.GetType() == typeof(ICMS51))
                    {
                        if (((ICMS51)item.imposto.ICMS.TipoICMS).CST == Csticms.Cst51 && finNFe != 4 && (item.prod.CFOP != 5123 || item.prod.CFOP != 5922 || item.prod.CFOP != 6123 || item.prod.CFOP != 6922))
                        {
                            if (idDest == 1 && item.prod.CFOP == 5906 || item.prod.CFOP == 5907)
                            {
                                RetornoErroNfeDTO erro = new RetornoErroNfeDTO();
                                erro.crn_codigo = 508;
                                erro.crn_motivo = "CST incompatível em operação com Não Contribuinte.";
                                erro.nomeEntidadeAlterar = "";
                                erro.nomeAtributoAlterar = "";
                                erro.tipoCampo = "text";
                                erro.classeDiv = "col-xs-12 col-sm-12 col-md-12 col-lg-12";
                                erro.descricaoCampo = "";
                                erro.nomeCampo = "";
                                erro.placeHolderInput = "";
                                adicionaErroNfe(CategoriaCorrecaoNFe.NotaTecnica, 1, erro);
                            }
                        }
                    }
                }
            }
        }

        public void N12_80(int indIEDestinatario, int idDest, List<det> nota)
        {
            // Normal regime with an exempt contributor recipient (indIEDest 2). Only the ICMS40
            // and ICMS51 item types are inspected.
            if (empresaDados.emp_regimetributario == 3 && indIEDestinatario == 2)
            {
                foreach (det item in nota)
                {
                    if (item.imposto.ICMS.TipoICMS.GetType() == typeof(ICMS40))
                    {
                        if ((item.prod.CFOP != 1915 || item.prod.CFOP != 1916 || item.prod.CFOP != 2915 || item.prod.CFOP != 2916 || item.prod.CFOP != 5915 ||  item.prod.CFOP != 5916 ||  item.prod.CFOP != 6915 || item.prod.CFOP != 6916 ||  item.prod.CFOP != 1912 || item.prod.CFOP != 1913 || item.prod.CFOP != 5912 ||  item.prod.CFOP != 5913))
                        {
                            // Within ICMS40 items, only CST 50 adds code 529. CST 40 or 41 items
                            // pass this branch.
                            if (((ICMS40)item.imposto.ICMS.TipoICMS).CST == Csticms.Cst50)
                            {
                                RetornoErroNfeDTO erro = new RetornoErroNfeDTO();
                                erro.crn_codigo = 529;
                                erro.crn_motivo = "CST incompatível na operação com Contribuinte Isento de Inscrição Estadual";
                                erro.tipoCampo = "text";
                                erro.classeDiv = "col-xs-12 col-sm-12 col-md-12 col-lg-12";
                                adicionaErroNfe(CategoriaCorrecaoNFe.NotaTecnica, 2, erro);
                            }
                        }
                    }

                    if (item.imposto.ICMS.TipoICMS.GetType() == typeof(ICMS51))
                    {
                        if ((item.prod.CFOP != 1915 || item.prod.CFOP != 1916 || item.prod.CFOP != 2915 || item.prod.CFOP != 2916 || item.prod.CFOP != 5915 ||  item.prod.CFOP != 5916 ||  item.prod.CFOP != 6915 || item.prod.CFOP != 6916 ||  item.prod.CFOP != 1912 || item.prod.CFOP != 1913 || item.prod.CFOP != 5912 ||  item.prod.CFOP != 5913))
                        {
                            // Within ICMS51 items, only CST 51 adds code 529. Both branches use
                            // ordem 2 under NotaTecnica, which only counts if N12_70 did not fire
                            // first.
                            if (((ICMS51)item.imposto.ICMS.TipoICMS).CST == Csticms.Cst51)
                            {
                                RetornoErroNfeDTO erro = new RetornoErroNfeDTO();
                                erro.crn_codigo = 529;
                                erro.crn_motivo = "CST incompatível na operação com contribuinte isento de inscrição estadual.";
                                erro.nomeEntidadeAlterar = "";
                                erro.nomeAtributoAlterar = "";
                                erro.tipoCampo = "text";
                                erro.classeDiv = "col-xs-12 col-sm-12 col-md-12 col-lg-12";
                                erro.descricaoCampo = "";
                                erro.nomeCampo = "";
                                erro.placeHolderInput = "";
                                adicionaErroNfe(CategoriaCorrecaoNFe.NotaTecnica, 2, erro);
                            }
                        }
                    }

                }
            }
        }

        public void N12a_70(int indIEDest, List<det> nota, int tpNF)
        {
            if (empresaDados.emp_regimetributario == 3 && empresaDados.emp_regimetributario != 3 && tpNF != 0)
            {
                foreach (det item in nota)
                {
                    if (item.imposto.ICMS.TipoICMS.GetType() == typeof(ICMSSN102))
                    {
                        ICMSSN102 icmssn102 = (ICMSSN102)item.imposto.ICMS.TipoICMS;
                        if (icmssn102.CSOSN != Csosnicms.Csosn102 || icmssn102.CSOSN != Csosnicms.Csosn103 || (int)icmssn102.CSOSN != 300 || (int)icmssn102.CSOSN != 400)
                        {
                            if (item.prod.CFOP != 5915 || item.prod.CFOP != 5916 || item.prod.CFOP != 6915 || item.prod.CFOP != 6916 || item.prod.CFOP != 5912 || item.prod.CFOP != 5913)
                            {
                                RetornoErroNfeDTO erro = new RetornoErroNfeDTO();
                                erro.crn_codigo = 600;
                                erro.crn_motivo = "CSOSN incompatível na operação com Não Contribuinte.";
                                erro.nomeEntidadeAlterar = "";
                                erro.nomeAtributoAlterar = "";
                                erro.tipoCampo = "text";
                                erro.classeDiv = "col-xs-12 col-sm-12 col-md-12 col-lg-12";
                                erro.descricaoCampo = "";
                                erro.nomeCampo = "";
                                erro.placeHolderInput = "";
                                adicionaErroNfe(CategoriaCorrecaoNFe.NotaTecnica, 3, erro);
                            }
                        }
                    }

                    if (item.imposto.ICMS.TipoICMS.GetType() == typeof(ICMSSN500))
                    {
                        ICMSSN500 icmssn500 = (ICMSSN500)item.imposto.ICMS.TipoICMS;
                        if ((int)icmssn500.CSOSN != 500)
                        {
                            if (item.prod.CFOP != 5915 || item.prod.CFOP != 5916 || item.prod.CFOP != 6915 || item.prod.CFOP != 6916 || item.prod.CFOP != 5912 || item.prod.CFOP != 5913)
                            {
                                RetornoErroNfeDTO erro = new RetornoErroNfeDTO();
                                erro.crn_codigo = 600;
                                erro.crn_motivo = "CSOSN incompatível na operação com Não Contribuinte.";
                                erro.nomeEntidadeAlterar = "";
                                erro.nomeAtributoAlterar = "";
                                erro.tipoCampo = "text";
                                erro.classeDiv = "col-xs-12 col-sm-12 col-md-12 col-lg-12";
                                erro.descricaoCampo = "";
                                erro.nomeCampo = "";
                                erro.placeHolderInput = "";
                                adicionaErroNfe(CategoriaCorrecaoNFe.NotaTecnica, 3, erro);
                            }
                        }
                    }
                }
            }
        }

        public void N16_04(int idDest, int tpNF, List<det> nota, int finNfe)
        {
            // Used only by the ICMS90 branch. The other branches compare against the literal 4, so
            // changing this value does not change them.
            int aliquotaInterna = 4;
            if (empresaDados.emp_regimetributario == 3 && empresaDados.emp_regimetributario == 3 && tpNF == 1 && idDest == 2)
            {
                if (finNfe != 4 || finNfe != 2)
                {
                    foreach (det item in nota)
                    {
                        // Every item's CFOP must exist in the table. cfo_retorno is read without a
                        // null check.
                        RepositoryBase<Cfop> repositoryCfop = new RepositoryBase<Cfop>(new MelbeTroContext());
                        Cfop cfop = repositoryCfop.Buscar(c => c.cfo_cfop == item.prod.CFOP.ToString());
                        // Return CFOPs skip every ICMS group test below. The other CFOP flags,
                        // such as cfo_remessa, are not read by this rule.
                        if (!cfop.cfo_retorno)
                        {
                            // Five group types are tested in turn: ICMS00, ICMS10, ICMS20, ICMS70
                            // and ICMS90, each with the same four imported origins. Items of any
                            // other group type, such as ICMS40 or the Simples Nacional types,
                            // never add code 663.
                            if (item.imposto.ICMS.TipoICMS.GetType() == typeof(ICMS00))
                            {
                                ICMS00 icms00 = (ICMS00)item.imposto.ICMS.TipoICMS;
                                // The four origin values checked here are the imported-goods
                                // origins that the 4 percent cap applies to.
                                if (icms00.orig == OrigemMercadoria.importacaoDireta || icms00.orig == OrigemMercadoria.estrangeiraAdquiridaImportacaoDireta || icms00.orig == OrigemMercadoria.estrangeiraAdquiridaBrasil || icms00.orig == OrigemMercadoria.nacionalConteudoIMportacaoSuperior40)
                                {
                                    // Example: an imported item at pICMS 12 exceeds 4 and reaches
                                    // the CFOP test. An item at exactly 4 passes.
                                    if (icms00.pICMS > 4)
                                    {
                                        if (item.prod.CFOP != 6107 || item.prod.CFOP != 6108 || item.prod.CFOP != 6118 || item.prod.CFOP != 6119 || item.prod.CFOP != 6122 || item.prod.CFOP != 6123)
                                        {
                                            RetornoErroNfeDTO erro = new RetornoErroNfeDTO();
                                            erro.crn_codigo = 663;
                                            erro.crn_motivo = "Alíquota do ICMS com valor superior a 4 por cento na operação de saída interestadual com produtos importados.";
                                            erro.nomeEntidadeAlterar = "";
                                            erro.nomeAtributoAlterar = "";
                                            erro.tipoCampo = "text";
                                            erro.classeDiv = "col-xs-12 col-sm-12 col-md-12 col-lg-12";
                                            erro.descricaoCampo = "";
                                            erro.nomeCampo = "";
                                            erro.placeHolderInput = "";
                                            // Every code 663 entry uses ordem 4 under NotaTecnica.
                                            // An item has one runtime group type, so it adds at
                                            // most one such entry.
                                            adicionaErroNfe(CategoriaCorrecaoNFe.NotaTecnica, 4, erro);
                                        }
                                    }
                                }
                            }

                            if (item.imposto.ICMS.TipoICMS.GetType() == typeof(ICMS10))
                            {
                                ICMS10 icms10 = (ICMS10)item.imposto.ICMS.TipoICMS;
                                if (icms10.orig == OrigemMercadoria.importacaoDireta || icms10.orig == OrigemMercadoria.estrangeiraAdquiridaImportacaoDireta || icms10.orig == OrigemMercadoria.estrangeiraAdquiridaBrasil || icms10.orig == OrigemMercadoria.nacionalConteudoIMportacaoSuperior40)
                                {
                                    if (icms10.pICMS > 4)
                                    {
                                        if (item.prod.CFOP != 6107 || item.prod.CFOP != 6108 || item.prod.CFOP != 6118 || item.prod.CFOP != 6119 || item.prod.CFOP != 6122 || item.prod.CFOP != 6123)
                                        {
                                            RetornoErroNfeDTO erro = new RetornoErroNfeDTO();
                                            erro.crn_codigo = 663;
                                            erro.crn_motivo = "Alíquota do ICMS com valor superior a 4 por cento na operação de saída interestadual com produtos importados.";
                                            erro.nomeEntidadeAlterar = "";
                                            erro.nomeAtributoAlterar = "";
                                            erro.tipoCampo = "text";
                                            erro.classeDiv = "col-xs-12 col-sm-12 col-md-12 col-lg-12";
                                            erro.descricaoCampo = "";
                                            erro.nomeCampo = "";
                                            erro.placeHolderInput = "";
                                            adicionaErroNfe(CategoriaCorrecaoNFe.NotaTecnica, 4, erro);
                                        }
                                    }
                                }
                            }

                            if (item.imposto.ICMS.TipoICMS.GetType() == typeof(ICMS20))
                            {
                                ICMS20 icms20 = (ICMS20)item.imposto.ICMS.TipoICMS;
                                if (icms20.orig == OrigemMercadoria.importacaoDireta || icms20.orig == OrigemMercadoria.estrangeiraAdquiridaImportacaoDireta || icms20.orig == OrigemMercadoria.estrangeiraAdquiridaBrasil || icms20.orig == OrigemMercadoria.nacionalConteudoIMportacaoSuperior40)
                                {
                                    if (icms20.pICMS > 4)
                                    {
                                        if (item.prod.CFOP != 6107 || item.prod.CFOP != 6108 || item.prod.CFOP != 6118 || item.prod.CFOP != 6119 || item.prod.CFOP != 6122 || item.prod.CFOP != 6123)
                                        {
                                            RetornoErroNfeDTO erro = new RetornoErroNfeDTO();
                                            erro.crn_codigo = 663;
                                            erro.crn_motivo = "Alíquota do ICMS com valor superior a 4 por cento na operação de saída interestadual com produtos importados.";
                                            erro.nomeEntidadeAlterar = "";
                                            erro.nomeAtributoAlterar = "";
                                            erro.tipoCampo = "text";
                                            erro.classeDiv = "col-xs-12 col-sm-12 col-md-12 col-lg-12";
                                            erro.descricaoCampo = "";
                                            erro.nomeCampo = "";
                                            erro.placeHolderInput = "";
                                            adicionaErroNfe(CategoriaCorrecaoNFe.NotaTecnica, 4, erro);
                                        }
                                    }
                                }
                            }



                            if (item.imposto.ICMS.TipoICMS.GetType() == typeof(ICMS70))
                            {
                                ICMS70 icms70 = (ICMS70)item.imposto.ICMS.TipoICMS;
                                if (icms70.orig == OrigemMercadoria.importacaoDireta || icms70.orig == OrigemMercadoria.estrangeiraAdquiridaImportacaoDireta || icms70.orig == OrigemMercadoria.estrangeiraAdquiridaBrasil || icms70.orig == OrigemMercadoria.nacionalConteudoIMportacaoSuperior40)
                                {
                                    if (icms70.pICMS > 4)
                                    {
                                        if (item.prod.CFOP != 6107 || item.prod.CFOP != 6108 || item.prod.CFOP != 6118 || item.prod.CFOP != 6119 || item.prod.CFOP != 6122 || item.prod.CFOP != 6123)
                                        {
                                            RetornoErroNfeDTO erro = new RetornoErroNfeDTO();
                                            erro.crn_codigo = 663;
                                            erro.crn_motivo = "Alíquota do ICMS com valor superior a 4 por cento na operação de saída interestadual com produtos importados.";
                                            erro.nomeEntidadeAlterar = "";
                                            erro.nomeAtributoAlterar = "";
                                            erro.tipoCampo = "text";
                                            erro.classeDiv = "col-xs-12 col-sm-12 col-md-12 col-lg-12";
                                            erro.descricaoCampo = "";
                                            erro.nomeCampo = "";
                                            erro.placeHolderInput = "";
                                            adicionaErroNfe(CategoriaCorrecaoNFe.NotaTecnica, 4, erro);
                                        }
                                    }
                                }
                            }

                            if (item.imposto.ICMS.TipoICMS.GetType() == typeof(ICMS90))
                            {
                                ICMS90 icms90 = (ICMS90)item.imposto.ICMS.TipoICMS;
                                if (icms90.orig == OrigemMercadoria.importacaoDireta || icms90.orig == OrigemMercadoria.estrangeiraAdquiridaImportacaoDireta || icms90.orig == OrigemMercadoria.estrangeiraAdquiridaBrasil || icms90.orig == OrigemMercadoria.nacionalConteudoIMportacaoSuperior40)
                                {
                                    // Example: an imported ICMS90 item at pICMS 4.5 exceeds
                                    // aliquotaInterna and moves on to the CFOP test. At exactly 4
                                    // it adds nothing.
                                    if (icms90.pICMS > aliquotaInterna)
                                    {
                                        if (item.prod.CFOP != 6118 || item.prod.CFOP != 6119 || item.prod.CFOP != 6122 || item.prod.CFOP != 6123)
                                        {
                                            RetornoErroNfeDTO erro = new RetornoErroNfeDTO();
                                            erro.crn_codigo = 663;
                                            erro.crn_motivo = "Alíquota do ICMS com valor superior a 4 por cento na operação de saída interestadual com produtos importados.";
                                            erro.nomeEntidadeAlterar = "";
                                            erro.nomeAtributoAlterar = "";
                                            erro.tipoCampo = "text";
                                            erro.classeDiv = "col-xs-12 col-sm-12 col-md-12 col-lg-12";
                                            erro.descricaoCampo = "";
                                            erro.nomeCampo = "";
                                            erro.placeHolderInput = "";
                                            adicionaErroNfe(CategoriaCorrecaoNFe.NotaTecnica, 4, erro);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        public void N16_20(int idDest, int tpNf, int finNFe, List<det> nota, string ufDestino, string ufOrigem)
        {
            // Despite its name, this variable holds 7. The pICMS test passes for anything above 7,
            // so an item at 12 that differs from alb_percicms is still reported.
            int aliquotaInterestadual4 = 7;
            int aliquotaInterestadual12 = 12;
            // The expected rate comes from aliquotaInterestadual, which validaNfe chose by the
            // emitter and recipient UFs. Every item of the note is therefore compared with the
            // same alb_percicms.
            if (empresaDados.emp_regimetributario == 3 && idDest == 2 && tpNf == 1 && finNFe == 1)
            {
                foreach (det item in nota)
                {
                    // cfo_anulacaovalor also exempts value-annulment CFOPs, in addition to
                    // returns.
                    RepositoryBase<Cfop> repositoryCfop = new CfopRepository(new MelbeTroContext());
                    Cfop cfop = repositoryCfop.Buscar(cf => cf.cfo_cfop == item.prod.CFOP.ToString());
                    if (!cfop.cfo_retorno && !cfop.cfo_anulacaovalor)
                    {
                        if (item.prod.CFOP != 6118 || item.prod.CFOP != 6119 || item.prod.CFOP != 6122 || item.prod.CFOP != 6123)
                        {
                            // Five group types are checked: ICMS00, ICMS10, ICMS20, ICMS70 and
                            // ICMS90. Each adds at most one code 693 per item, and other group
                            // types add nothing.
                            if (item.imposto.ICMS.TipoICMS.GetType() == typeof(ICMS00))
                            {
                                ICMS00 icms00 = (ICMS00)item.imposto.ICMS.TipoICMS;
                                if (icms00.orig != OrigemMercadoria.importacaoDireta || icms00.orig != OrigemMercadoria.estrangeiraAdquiridaImportacaoDireta || icms00.orig != OrigemMercadoria.estrangeiraAdquiridaBrasil || icms00.orig != OrigemMercadoria.nacionalConteudoIMportacaoSuperior40)
                                {
                                    if (icms00.pICMS > aliquotaInterestadual4 || icms00.pICMS > aliquotaInterestadual12)
                                    {
                                        // aliquotaInterestadual must be non-null here. Example:
                                        // with alb_percicms 12 and item pICMS 18, code 693 is
                                        // added; with pICMS 12 nothing is added.
                                        if (aliquotaInterestadual.alb_percicms != icms00.pICMS)
                                        {
                                            RetornoErroNfeDTO erro = new RetornoErroNfeDTO();
                                            erro.crn_codigo = 693;
                                            erro.crn_motivo = "Alíquota de ICMS superior a definida para a operação interestadual.";
                                            erro.nomeEntidadeAlterar = "NfItemIcms";
                                            erro.nomeAtributoAlterar = "nig_percicms";
                                            erro.tipoCampo = "decimal";
                                            erro.classeDiv = "col-xs-12 col-sm-6 col-md-4 col-lg-4";
                                            erro.descricaoCampo = "Alíquota do ICMS";
                                            erro.nomeCampo = "aliquotaIcms";
                                            erro.placeHolderInput = "Informe a alíquota do ICMS";
                                            // Code 693 entries use a decimal input bound to
                                            // nig_percicms on NfItemIcms, the same target NA09_30
                                            // uses for code 698.
                                            adicionaErroNfe(CategoriaCorrecaoNFe.NotaTecnica, 4, erro);
                                        }
                                    }
                                }
                            }

                            if (item.imposto.ICMS.TipoICMS.GetType() == typeof(ICMS10))
                            {
                                ICMS10 icms10 = (ICMS10)item.imposto.ICMS.TipoICMS;
                                if (icms10.orig != OrigemMercadoria.importacaoDireta || icms10.orig != OrigemMercadoria.estrangeiraAdquiridaImportacaoDireta || icms10.orig != OrigemMercadoria.estrangeiraAdquiridaBrasil || icms10.orig != OrigemMercadoria.nacionalConteudoIMportacaoSuperior40)
                                {
                                    if (icms10.pICMS > aliquotaInterestadual4 || icms10.pICMS > aliquotaInterestadual12)
                                    {
                                        if (aliquotaInterestadual.alb_percicms != icms10.pICMS)
                                        {
                                            RetornoErroNfeDTO erro = new RetornoErroNfeDTO();
                                            erro.crn_codigo = 693;
                                            erro.crn_motivo = "Alíquota de ICMS superior a definida para a operação interestadual.";
                                            erro.nomeEntidadeAlterar = "NfItemIcms";
                                            erro.nomeAtributoAlterar = "nig_percicms";
                                            erro.tipoCampo = "decimal";
                                            erro.classeDiv = "col-xs-12 col-sm-6 col-md-4 col-lg-4";
                                            // These two assignments are swapped compared with the
                                            // ICMS00 branch above, so this entry shows
                                            // "aliquotaIcms" as its label.
                                            erro.descricaoCampo = "aliquotaIcms";
                                            erro.nomeCampo = "Alíquota do ICMS";
                                            erro.placeHolderInput = "Informe a alíquota do ICMS";
                                            adicionaErroNfe(CategoriaCorrecaoNFe.NotaTecnica, 4, erro);
                                        }
                                    }
                                }
                            }

                            if (item.imposto.ICMS.TipoICMS.GetType() == typeof(ICMS20))
                            {
                                ICMS20 icms20 = (ICMS20)item.imposto.ICMS.TipoICMS;
                                if (icms20.orig != OrigemMercadoria.importacaoDireta || icms20.orig != OrigemMercadoria.estrangeiraAdquiridaImportacaoDireta || icms20.orig != OrigemMercadoria.estrangeiraAdquiridaBrasil || icms20.orig != OrigemMercadoria.nacionalConteudoIMportacaoSuperior40)
                                {
                                    if (icms20.pICMS > aliquotaInterestadual4 || icms20.pICMS > aliquotaInterestadual12)
                                    {
                                        if (aliquotaInterestadual.alb_percicms != icms20.pICMS)
                                        {
                                            RetornoErroNfeDTO erro = new RetornoErroNfeDTO();
                                            erro.crn_codigo = 693;
                                            erro.crn_motivo = "Alíquota de ICMS superior a definida para a operação interestadual.";
                                            erro.nomeEntidadeAlterar = "NfItemIcms";
                                            erro.nomeAtributoAlterar = "nig_percicms";
                                            erro.tipoCampo = "decimal";
                                            erro.classeDiv = "col-xs-12 col-sm-6 col-md-4 col-lg-4";
                                            erro.descricaoCampo = "aliquotaIcms";
                                            erro.nomeCampo = "Alíquota do ICMS";
                                            erro.placeHolderInput = "Informe a alíquota do ICMS";
                                            adicionaErroNfe(CategoriaCorrecaoNFe.NotaTecnica, 4, erro);
                                        }
                                    }
                                }
                            }

                            if (item.imposto.ICMS.TipoICMS.GetType() == typeof(ICMS70))
                            {
                                ICMS70 icms70 = (ICMS70)item.imposto.ICMS.TipoICMS;
                                if (icms70.orig != OrigemMercadoria.importacaoDireta || icms70.orig != OrigemMercadoria.estrangeiraAdquiridaImportacaoDireta || icms70.orig != OrigemMercadoria.estrangeiraAdquiridaBrasil || icms70.orig != OrigemMercadoria.nacionalConteudoIMportacaoSuperior40)
                                {
                                    if (icms70.pICMS > aliquotaInterestadual4 || icms70.pICMS > aliquotaInterestadual12)
                                    {
                                        if (aliquotaInterestadual.alb_percicms != icms70.pICMS)
                                        {
                                            RetornoErroNfeDTO erro = new RetornoErroNfeDTO();
                                            erro.crn_codigo = 693;
                                            erro.crn_motivo = "Alíquota de ICMS superior a definida para a operação interestadual";
                                            erro.nomeEntidadeAlterar = "NfItemIcms";
                                            erro.nomeAtributoAlterar = "nig_percicms";
                                            erro.tipoCampo = "decimal";
                                            erro.classeDiv = "col-xs-12 col-sm-6 col-md-4 col-lg-4";
                                            erro.descricaoCampo = "aliquotaIcms";
                                            erro.nomeCampo = "Alíquota do ICMS";
                                            erro.placeHolderInput = "Informe a alíquota do ICMS";
                                            adicionaErroNfe(CategoriaCorrecaoNFe.NotaTecnica, 4, erro);
                                        }
                                    }
                                }
                            }

                            if (item.imposto.ICMS.TipoICMS.GetType() == typeof(ICMS90))
                            {
                                ICMS90 icms90 = (ICMS90)item.imposto.ICMS.TipoICMS;
                                if (icms90.orig != OrigemMercadoria.importacaoDireta || icms90.orig != OrigemMercadoria.estrangeiraAdquiridaImportacaoDireta || icms90.orig != OrigemMercadoria.estrangeiraAdquiridaBrasil || icms90.orig != OrigemMercadoria.nacionalConteudoIMportacaoSuperior40)
                                {
                                    if (icms90.pICMS > aliquotaInterestadual4 || icms90.pICMS > aliquotaInterestadual12)
                                    {
                                        if (aliquotaInterestadual.alb_percicms != icms90.pICMS)
                                        {
                                            RetornoErroNfeDTO erro = new RetornoErroNfeDTO();
                                            erro.crn_codigo = 693;
                                            erro.crn_motivo = "Alíquota de ICMS superior a definida para a operação interestadual";
                                            erro.nomeEntidadeAlterar = "NfItemIcms";
                                            erro.nomeAtributoAlterar = "nig_percicms";
                                            erro.tipoCampo = "decimal";
                                            erro.classeDiv = "col-xs-12 col-sm-6 col-md-4 col-lg-4";
                                            erro.descricaoCampo = "aliquotaIcms";
                                            erro.nomeCampo = "Alíquota do ICMS";
                                            erro.placeHolderInput = "Informe a alíquota do ICMS";
                                            adicionaErroNfe(CategoriaCorrecaoNFe.NotaTecnica, 4, erro);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        public void N23_10(List<det> nota, string cnpj)
        {

            // Same repeated Local/Empresa lookup as E16a_35, with the same requirement that the
            // CNPJ exists.
            RepositoryBase<Local> repositoryLocal = new RepositoryBase<Local>(new MelbeTroContext());
            Local local = repositoryLocal.Buscar(lc => lc.loc_cnpj.Numero == cnpj);
            RepositoryBase<Empresa> repositoryEmpresa = new RepositoryBase<Empresa>(new MelbeTroContext());
            Empresa empresa = repositoryEmpresa.Buscar(em => em.emp_id == local.emp_id);
            foreach (det item in nota)
            {
                // CASO A EMPRESA ESTEJA NO REGIME TRIBUTÁRIO NORMAL, PROCURA O GRUPO MENSIONADO PARA VALIDAR O CEST
                if (empresa.emp_regimetributario == 3)
                {
                    // Each ST group is matched by its exact runtime type, and its CST is checked
                    // as well. Since an item has one group type, it adds at most one code 806.
                    if (item.imposto.ICMS.TipoICMS.GetType() == typeof(ICMS10))
                    {
                        ICMS10 icms10 = (ICMS10)item.imposto.ICMS.TipoICMS;
                        if (string.IsNullOrEmpty(item.prod.CEST) && icms10.CST == Csticms.Cst10)
                        {
                            RetornoErroNfeDTO erro = new RetornoErroNfeDTO();
                            erro.crn_codigo = 806;
                            erro.crn_motivo = "Operação com ICMS-ST sem a informação do CEST.";
                            erro.nomeEntidadeAlterar = "NotaFiscalItem";
                            erro.nomeAtributoAlterar = "cet_id";
                            erro.tipoCampo = "text";
                            erro.classeDiv = "col-xs-12 col-sm-12 col-md-12 col-lg-12";
                            erro.descricaoCampo = "CEST";
                            erro.nomeCampo = "codigoCest";
                            erro.placeHolderInput = "Informe o Código do CEST";
                            // Every code 806 entry points the correction at cet_id on
                            // NotaFiscalItem with a text input, and uses ordem 4 under
                            // NotaTecnica.
                            adicionaErroNfe(CategoriaCorrecaoNFe.NotaTecnica, 4, erro);
                        }
                    }

                    if (item.imposto.ICMS.TipoICMS.GetType() == typeof(ICMS30))
                    {
                        ICMS30 icms30 = (ICMS30)item.imposto.ICMS.TipoICMS;
                        if (string.IsNullOrEmpty(item.prod.CEST) && icms30.CST == Csticms.Cst30)
                        {
                            RetornoErroNfeDTO erro = new RetornoErroNfeDTO();
                            erro.crn_codigo = 806;
                            erro.crn_motivo = "Operação com ICMS-ST sem a informação do CEST.";
                            erro.nomeEntidadeAlterar = "NotaFiscalItem";
                            erro.nomeAtributoAlterar = "cet_id";
                            erro.tipoCampo = "text";
                            erro.classeDiv = "col-xs-12 col-sm-12 col-md-12 col-lg-12";
                            erro.descricaoCampo = "CEST";
                            erro.nomeCampo = "codigoCest";
                            erro.placeHolderInput = "Informe o Código do CEST";
                            adicionaErroNfe(CategoriaCorrecaoNFe.NotaTecnica, 4, erro);
                        }
                    }

                    if (item.imposto.ICMS.TipoICMS.GetType() == typeof(ICMS60))
                    {
                        ICMS60 icms60 = (ICMS60)item.imposto.ICMS.TipoICMS;
                        if (string.IsNullOrEmpty(item.prod.CEST) && icms60.CST == Csticms.Cst60)
                        {
                            RetornoErroNfeDTO erro = new RetornoErroNfeDTO();
                            erro.crn_codigo = 806;
                            erro.crn_motivo = "Operação com ICMS-ST sem a informação do CEST.";
                            erro.nomeEntidadeAlterar = "NotaFiscalItem";
                            erro.nomeAtributoAlterar = "cet_id";
                            erro.tipoCampo = "text";
                            erro.classeDiv = "col-xs-12 col-sm-12 col-md-12 col-lg-12";
                            erro.descricaoCampo = "CEST";
                            erro.nomeCampo = "codigoCest";
                            erro.placeHolderInput = "Informe o Código do CEST";
                            adicionaErroNfe(CategoriaCorrecaoNFe.NotaTecnica, 4, erro);
                        }
                    }

                    if (item.imposto.ICMS.TipoICMS.GetType() == typeof(ICMS70))
                    {
                        ICMS70 icms70 = (ICMS70)item.imposto.ICMS.TipoICMS;
                        if (string.IsNullOrEmpty(item.prod.CEST) && icms70.CST == Csticms.Cst70)
                        {
                            RetornoErroNfeDTO erro = new RetornoErroNfeDTO();
                            erro.crn_codigo = 806;
                            erro.crn_motivo = "Operação com ICMS-ST sem a informação do CEST.";
                            erro.nomeEntidadeAlterar = "NotaFiscalItem";
                            erro.nomeAtributoAlterar = "cet_id";
                            erro.tipoCampo = "text";
                            erro.classeDiv = "col-xs-12 col-sm-12 col-md-12 col-lg-12";
                            erro.descricaoCampo = "CEST";
                            erro.nomeCampo = "codigoCest";
                            erro.placeHolderInput = "Informe o Código do CEST";
                            adicionaErroNfe(CategoriaCorrecaoNFe.NotaTecnica, 4, erro);
                        }
                    }

                    if (item.imposto.ICMS.TipoICMS.GetType() == typeof(ICMS90))
                    {
                        ICMS90 icms90 = (ICMS90)item.imposto.ICMS.TipoICMS;
                        if (string.IsNullOrEmpty(item.prod.CEST) && icms90.CST == Csticms.Cst90)
                        {
                            // For ICMS90 and ICMSSN900 the CEST is required only when vICMSST is
                            // positive. The other ST types require it whenever CEST is empty.
                            if (icms90.vICMSST > 0)
                            {
                                RetornoErroNfeDTO erro = new RetornoErroNfeDTO();
                                erro.crn_codigo = 806;
                                erro.crn_motivo = "Operação com ICMS-ST sem a informação do CEST.";
                                erro.nomeEntidadeAlterar = "NotaFiscalItem";
                                erro.nomeAtributoAlterar = "cet_id";
                                erro.tipoCampo = "text";
                                erro.classeDiv = "col-xs-12 col-sm-12 col-md-12 col-lg-12";
                                erro.descricaoCampo = "CEST";
                                erro.nomeCampo = "codigoCest";
                                erro.placeHolderInput = "Informe o Código do CEST";
                                adicionaErroNfe(CategoriaCorrecaoNFe.NotaTecnica, 4, erro);
                            }
                        }
                    }
                }
                // CASO A EMPRESA ESTEJA NO REGIME TRIBUTÁRIO SIMPLES NACIONAL, PROCURA O GRUPO MENSIONADO PARA VALIDAR O CEST
                else
                {
                    // This branch covers every emp_regimetributario other than 3. It checks
                    // ICMSSN201, ICMSSN202, ICMSSN500 and ICMSSN900 in the same pattern as the
                    // branch above.
                    if (item.imposto.ICMS.TipoICMS.GetType() == typeof(ICMSSN201))
                    {
                        ICMSSN201 icmssn201 = (ICMSSN201)item.imposto.ICMS.TipoICMS;
                        if (string.IsNullOrEmpty(item.prod.CEST) && icmssn201.CSOSN == Csosnicms.Csosn201)
                        {
                            RetornoErroNfeDTO erro = new RetornoErroNfeDTO();
                            erro.crn_codigo = 806;
                            erro.crn_motivo = "Operação com ICMS-ST sem a informação do CEST.";
                            erro.nomeEntidadeAlterar = "NotaFiscalItem";
                            erro.nomeAtributoAlterar = "cet_id";
                            erro.tipoCampo = "text";
                            erro.classeDiv = "col-xs-12 col-sm-12 col-md-12 col-lg-12";
                            erro.descricaoCampo = "CEST";
                            erro.nomeCampo = "codigoCest";
                            erro.placeHolderInput = "Informe o Código do CEST";
                            adicionaErroNfe(CategoriaCorrecaoNFe.NotaTecnica, 4, erro);
                        }
                    }

                    if (item.imposto.ICMS.TipoICMS.GetType() == typeof(ICMSSN202))
                    {
                        ICMSSN202 icmssn202 = (ICMSSN202)item.imposto.ICMS.TipoICMS;
                        if (string.IsNullOrEmpty(item.prod.CEST) && icmssn202.CSOSN == Csosnicms.Csosn202)
                        {
                            RetornoErroNfeDTO erro = new RetornoErroNfeDTO();
                            erro.crn_codigo = 806;
                            erro.crn_motivo = "Operação com ICMS-ST sem a informação do CEST.";
                            erro.nomeEntidadeAlterar = "NotaFiscalItem";
                            erro.nomeAtributoAlterar = "cet_id";
                            erro.tipoCampo = "text";
                            erro.classeDiv = "col-xs-12 col-sm-12 col-md-12 col-lg-12";
                            erro.descricaoCampo = "CEST";
                            erro.nomeCampo = "codigoCest";
                            erro.placeHolderInput = "Informe o Código do CEST";
                            adicionaErroNfe(CategoriaCorrecaoNFe.NotaTecnica, 4, erro);
                        }
                    }

                    if (item.imposto.ICMS.TipoICMS.GetType() == typeof(ICMSSN500))
                    {
                        ICMSSN500 icmssn500 = (ICMSSN500)item.imposto.ICMS.TipoICMS;
                        // For ICMSSN500 the CEST is required whenever it is empty and the CSOSN is
                        // 500. No vICMSST value is tested, unlike ICMSSN900 below.
                        if (string.IsNullOrEmpty(item.prod.CEST) && icmssn500.CSOSN == Csosnicms.Csosn500)
                        {
                            RetornoErroNfeDTO erro = new RetornoErroNfeDTO();
                            erro.crn_codigo = 806;
                            erro.crn_motivo = "Operação com ICMS-ST sem a informação do CEST.";
                            erro.nomeEntidadeAlterar = "NotaFiscalItem";
                            erro.nomeAtributoAlterar = "cet_id";
                            erro.tipoCampo = "text";
                            erro.classeDiv = "col-xs-12 col-sm-12 col-md-12 col-lg-12";
                            erro.descricaoCampo = "CEST";
                            erro.nomeCampo = "codigoCest";
                            erro.placeHolderInput = "Informe o Código do CEST";
                            adicionaErroNfe(CategoriaCorrecaoNFe.NotaTecnica, 4, erro);
                        }
                    }

                    if (item.imposto.ICMS.TipoICMS.GetType() == typeof(ICMSSN900))
                    {
                        ICMSSN900 icmssn900 = (ICMSSN900)item.imposto.ICMS.TipoICMS;
                        if (string.IsNullOrEmpty(item.prod.CEST) && icmssn900.CSOSN == Csosnicms.Csosn900)
                        {
                            if (icmssn900.vICMSST > 0)
                            {
                                RetornoErroNfeDTO erro = new RetornoErroNfeDTO();
                                erro.crn_codigo = 806;
                                erro.crn_motivo = "Operação com ICMS-ST sem a informação do CEST.";
                                erro.nomeEntidadeAlterar = "NotaFiscalItem";
                                erro.nomeAtributoAlterar = "cet_id";
                                erro.tipoCampo = "text";
                                erro.classeDiv = "col-xs-12 col-sm-12 col-md-12 col-lg-12";
                                erro.descricaoCampo = "CEST";
                                erro.nomeCampo = "codigoCest";
                                erro.placeHolderInput = "Informe o Código do CEST";
                                adicionaErroNfe(CategoriaCorrecaoNFe.NotaTecnica, 4, erro);
                            }
                        }
                    }
                }
            }
        }

        public void NA01_20(int idDest, int indFinal, int indIEDestinatario, int finNFe, int tpNF,  List<det> nota, string ufRetirada, string ufEntrega, string ufEmitente, string cnpj)
        {
            RepositoryBase<Local> repositoryLocal = new RepositoryBase<Local>(new MelbeTroContext());
            Local local = repositoryLocal.Buscar(lc => lc.loc_cnpj.Numero == cnpj);
            RepositoryBase<Empresa> repositoryEmpresa = new RepositoryBase<Empresa>(new MelbeTroContext());
            Empresa empresa = repositoryEmpresa.Buscar(em => em.emp_id == local.emp_id);
            // Regime 3, outgoing, interstate, final consumer, non-contributor recipient. Purposes
            // 2 and 3 are excluded, and the delivery UF must differ from the emitter UF. An empty
            // delivery UF counts as different.
            if (empresa.emp_regimetributario == 3 && tpNF == 1
                && idDest == 2 && indFinal == 1 && indIEDestinatario == 9
                && finNFe != 3 && finNFe != 2 && ufEmitente != ufEntrega)
            {
                foreach (det item in nota)
                {
                    if (item.imposto.ISSQN != null)
                    {
                        ICMS40 icns40 = (ICMS40)item.imposto.ICMS.TipoICMS;
                        if (icns40.CST != Csticms.Cst40 || icns40.CST != Csticms.Cst41)
                        {
                            if (item.prod.CFOP != 6552 || item.prod.CFOP != 6922 || item.prod.CFOP != 6929)
                            {
                                // The CFOP lookup happens only for items that reached this point.
                                // Return and remittance CFOPs are exempt, and the CFOP must exist
                                // in the table because its flags are read without a null check.
                                RepositoryBase<Cfop> repositoryCfop = new RepositoryBase<Cfop>(new MelbeTroContext());
                                Cfop cfop = repositoryCfop.Buscar(c => c.cfo_cfop == item.prod.CFOP.ToString());
                                if (!cfop.cfo_retorno && !cfop.cfo_remessa)
                                {
                                    // Any one of the three percentages being zero is enough.
                                    // ICMSUFDest is read without a null check on this path.
                                    if (item.imposto.ICMSUFDest.pICMSInterPart == 0 || item.imposto.ICMSUFDest.pICMSInter == 0 || item.imposto.ICMSUFDest.pICMSUFDest == 0)
                                    {
                                        RetornoErroNfeDTO erro = new RetornoErroNfeDTO();
                                        erro.crn_codigo = 694;
                                        erro.crn_motivo = "Não informado grupo de ICMS para a UF de destino.";
                                        erro.nomeEntidadeAlterar = "";
                                        erro.nomeAtributoAlterar = "";
                                        erro.tipoCampo = "text";
                                        erro.classeDiv = "col-xs-12 col-sm-12 col-md-12 col-lg-12";
                                        erro.descricaoCampo = "";
                                        erro.nomeCampo = "";
                                        erro.placeHolderInput = "";
                                        adicionaErroNfe(CategoriaCorrecaoNFe.NotaTecnica, 4, erro);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        public void NA01_30(int idDest, int indFinal, int indIEDestinatario, int finNFe, int tpNF, List<det> nota, string ufRetirada, string ufEntrega, string ufEmitente, string cnpj)
        {
            // The inverse of NA01_20's recipient profile. Any note that is not interstate, final
            // consumer and non-contributor must not carry a positive pICMSInterPart.
            if (idDest != 2 || indFinal != 1 || indIEDestinatario != 9)
            {
                // Deliveries to the emitter's own UF skip the check. With no delivery block,
                // ufEntrega is '', which differs from a filled emitter UF, so the items are
                // checked.
                if (ufEntrega != ufEmitente)
                {
                    foreach (det item in nota)
                    {
                        // The null check comes first, so items without the group are skipped
                        // rather than throwing.
                        if (item.imposto.ICMSUFDest != null && item.imposto.ICMSUFDest.pICMSInterPart > 0)
                        {
                            RepositoryBase<Cfop> repositoryCfop = new RepositoryBase<Cfop>(new MelbeTroContext());
                            // The CFOP lookup runs only for items that carry a positive
                            // pICMSInterPart. Example: an internal note (idDest 1) whose item has
                            // pICMSInterPart 40 and a CFOP that is neither return nor remittance
                            // adds code 694.
                            Cfop cfop = repositoryCfop.Buscar(c => c.cfo_cfop == item.prod.CFOP.ToString());
                            if (!cfop.cfo_retorno && !cfop.cfo_remessa)
                            {
                                RetornoErroNfeDTO erro = new RetornoErroNfeDTO();
                                erro.crn_codigo = 694;
                                erro.crn_motivo = "Informado indevidamente o grupo de ICMS para a UF de destino.";
                                erro.tipoCampo = "label";
                                erro.classeDiv = "col-xs-12 col-sm-12 col-md-12 col-lg-12";
                                adicionaErroNfe(CategoriaCorrecaoNFe.NotaTecnica, 4, erro);
                            }
                        }
                    }
                }
            }
        }

        public void NA09_10(List<det> nota, string cnpj, int idDestinatario)
        {
            RepositoryBase<Local> repositoryLocal = new RepositoryBase<Local>(new MelbeTroContext());
            Local local = repositoryLocal.Buscar(lc => lc.loc_cnpj.Numero == cnpj);
            RepositoryBase<Empresa> repositoryEmpresa = new RepositoryBase<Empresa>(new MelbeTroContext());
            Empresa empresa = repositoryEmpresa.Buscar(em => em.emp_id == local.emp_id);
            // The company is fetched by CNPJ instead of read from empresaDados. Unlike NA09_30,
            // tpNF and finNFe are not tested, so any interstate note of a regime 3 company is
            // checked.
            if (empresa.emp_regimetributario == 3 && idDestinatario == 2)
            {
                foreach (det item in nota)
                {
                    // pICMSInter is read from ICMSUFDest, so items without that group are skipped
                    // instead of throwing.
                    if (item.imposto.ICMSUFDest != null)
                    {
                        if (item.imposto.ICMS.TipoICMS.GetType() == typeof(ICMS00))
                        {
                            ICMS00 icms00 = (ICMS00)item.imposto.ICMS.TipoICMS;
                            // The four imported origins are excluded with &&, so only other
                            // origins reach the rate test. Example: a domestic-origin ICMS00 item
                            // with pICMSInter 4 adds code 697. At 12 it passes.
                            if (icms00.orig != OrigemMercadoria.importacaoDireta && icms00.orig != OrigemMercadoria.estrangeiraAdquiridaImportacaoDireta && icms00.orig != OrigemMercadoria.estrangeiraAdquiridaBrasil && icms00.orig != OrigemMercadoria.nacionalConteudoIMportacaoSuperior40)
                            {
                                // A domestic-origin item must not use the 4 percent interstate
                                // rate reserved for imports.
                                if (item.imposto.ICMSUFDest.pICMSInter == 4)
                                {
                                    RetornoErroNfeDTO erro = new RetornoErroNfeDTO();
                                    erro.crn_codigo = 697;
                                    erro.crn_motivo = "Alíquota interestgadual do ICMS com origem diferente do previsto.";
                                    erro.tipoCampo = "label";
                                    erro.classeDiv = "col-xs-12 col-sm-12 col-md-12 col-lg-12";
                                    adicionaErroNfe(CategoriaCorrecaoNFe.NotaTecnica, 4, erro);
                                }
                            }
                        }

                        // Only ICMS00, ICMS10, ICMS20 and ICMS70 items are inspected here. Items
                        // of other group types add nothing.
                        if (item.imposto.ICMS.TipoICMS.GetType() == typeof(ICMS10))
                        {
                            ICMS10 icms10 = (ICMS10)item.imposto.ICMS.TipoICMS;
                            if (icms10.orig != OrigemMercadoria.importacaoDireta && icms10.orig != OrigemMercadoria.estrangeiraAdquiridaImportacaoDireta && icms10.orig != OrigemMercadoria.estrangeiraAdquiridaBrasil && icms10.orig != OrigemMercadoria.nacionalConteudoIMportacaoSuperior40)
                            {
                                if (item.imposto.ICMSUFDest.pICMSInter == 4)
                                {
                                    RetornoErroNfeDTO erro = new RetornoErroNfeDTO();
                                    erro.crn_codigo = 697;
                                    erro.crn_motivo = "Alíquota interestgadual do ICMS com origem diferente do previsto.";
                                    erro.tipoCampo = "label";
                                    erro.classeDiv = "col-xs-12 col-sm-12 col-md-12 col-lg-12";
                                    adicionaErroNfe(CategoriaCorrecaoNFe.NotaTecnica, 4, erro);
                                }
                            }
                        }

                        if (item.imposto.ICMS.TipoICMS.GetType() == typeof(ICMS20))
                        {
                            ICMS20 icms20 = (ICMS20)item.imposto.ICMS.TipoICMS;
                            if (icms20.orig != OrigemMercadoria.importacaoDireta && icms20.orig != OrigemMercadoria.estrangeiraAdquiridaImportacaoDireta && icms20.orig != OrigemMercadoria.estrangeiraAdquiridaBrasil && icms20.orig != OrigemMercadoria.nacionalConteudoIMportacaoSuperior40)
                            {
                                if (item.imposto.ICMSUFDest.pICMSInter == 4)
                                {
                                    RetornoErroNfeDTO erro = new RetornoErroNfeDTO();
                                    erro.crn_codigo = 697;
                                    erro.crn_motivo = "Alíquota interestgadual do ICMS com origem diferente do previsto.";
                                    erro.tipoCampo = "label";
                                    erro.classeDiv = "col-xs-12 col-sm-12 col-md-12 col-lg-12";
                                    adicionaErroNfe(CategoriaCorrecaoNFe.NotaTecnica, 4, erro);
                                }
                            }
                        }

                        if (item.imposto.ICMS.TipoICMS.GetType() == typeof(ICMS70))
                        {
                            ICMS70 icms70 = (ICMS70)item.imposto.ICMS.TipoICMS;
                            if (icms70.orig != OrigemMercadoria.importacaoDireta && icms70.orig != OrigemMercadoria.estrangeiraAdquiridaImportacaoDireta && icms70.orig != OrigemMercadoria.estrangeiraAdquiridaBrasil && icms70.orig != OrigemMercadoria.nacionalConteudoIMportacaoSuperior40)
                            {
                                if (item.imposto.ICMSUFDest.pICMSInter == 4)
                                {
                                    RetornoErroNfeDTO erro = new RetornoErroNfeDTO();
                                    erro.crn_codigo = 697;
                                    erro.crn_motivo = "Alíquota interestgadual do ICMS com origem diferente do previsto.";
                                    erro.tipoCampo = "label";
                                    erro.classeDiv = "col-xs-12 col-sm-12 col-md-12 col-lg-12";
                                    adicionaErroNfe(CategoriaCorrecaoNFe.NotaTecnica, 4, erro);
                                }
                            }
                        }
                    }
                }
            }
        }

        public void NA09_20(List<det> nota, string cnpj, int idDestinatario)
        {
            RepositoryBase<Local> repositoryLocal = new RepositoryBase<Local>(new MelbeTroContext());
            Local local = repositoryLocal.Buscar(lc => lc.loc_cnpj.Numero == cnpj);
            RepositoryBase<Empresa> repositoryEmpresa = new RepositoryBase<Empresa>(new MelbeTroContext());
            Empresa empresa = repositoryEmpresa.Buscar(em => em.emp_id == local.emp_id);
            // Same company lookup and scope as NA09_10, but for imported origins. Together the two
            // rules allow a pICMSInter of 4 only for imported origins and require it for them.
            if (empresa.emp_regimetributario == 3 && idDestinatario == 2)
            {
                foreach (det item in nota)
                {
                    if (item.imposto.ICMSUFDest != null)
                    {
                        if (item.imposto.ICMS.TipoICMS.GetType() == typeof(ICMS00))
                        {
                            ICMS00 icms00 = (ICMS00)item.imposto.ICMS.TipoICMS;
                            // Here the origins are joined with ||, so any one of the four imported
                            // origins qualifies. Example: origin importacaoDireta with pICMSInter
                            // 12 adds code 697. With 4 it passes.
                            if (icms00.orig == OrigemMercadoria.importacaoDireta || icms00.orig == OrigemMercadoria.estrangeiraAdquiridaImportacaoDireta || icms00.orig == OrigemMercadoria.estrangeiraAdquiridaBrasil || icms00.orig == OrigemMercadoria.nacionalConteudoIMportacaoSuperior40)
                            {
                                // The counterpart of NA09_10: an imported-origin item must use
                                // exactly 4.
                                if (item.imposto.ICMSUFDest.pICMSInter != 4)
                                {
                                    RetornoErroNfeDTO erro = new RetornoErroNfeDTO();
                                    erro.crn_codigo = 697;
                                    erro.crn_motivo = "Alíquota interestadual do ICMS com origem diferente do previsto.";
                                    erro.tipoCampo = "label";
                                    erro.classeDiv = "col-xs-12 col-sm-12 col-md-12 col-lg-12";
                                    adicionaErroNfe(CategoriaCorrecaoNFe.NotaTecnica, 4, erro);
                                }
                            }
                        }

                        if (item.imposto.ICMS.TipoICMS.GetType() == typeof(ICMS10))
                        {
                            ICMS10 icms10 = (ICMS10)item.imposto.ICMS.TipoICMS;
                            if (icms10.orig == OrigemMercadoria.importacaoDireta || icms10.orig == OrigemMercadoria.estrangeiraAdquiridaImportacaoDireta || icms10.orig == OrigemMercadoria.estrangeiraAdquiridaBrasil || icms10.orig == OrigemMercadoria.nacionalConteudoIMportacaoSuperior40)
                            {
                                if (item.imposto.ICMSUFDest.pICMSInter != 4)
                                {
                                    RetornoErroNfeDTO erro = new RetornoErroNfeDTO();
                                    erro.crn_codigo = 697;
                                    erro.crn_motivo = "Alíquota interestgadual do ICMS com origem diferente do previsto.";
                                    erro.tipoCampo = "label";
                                    erro.classeDiv = "col-xs-12 col-sm-12 col-md-12 col-lg-12";
                                    adicionaErroNfe(CategoriaCorrecaoNFe.NotaTecnica, 4, erro);
                                }
                            }
                        }

                        if (item.imposto.ICMS.TipoICMS.GetType() == typeof(ICMS20))
                        {
                            ICMS20 icms20 = (ICMS20)item.imposto.ICMS.TipoICMS;
                            if (icms20.orig == OrigemMercadoria.importacaoDireta || icms20.orig == OrigemMercadoria.estrangeiraAdquiridaImportacaoDireta || icms20.orig == OrigemMercadoria.estrangeiraAdquiridaBrasil || icms20.orig == OrigemMercadoria.nacionalConteudoIMportacaoSuperior40)
                            {
                                if (item.imposto.ICMSUFDest.pICMSInter != 4)
                                {
                                    RetornoErroNfeDTO erro = new RetornoErroNfeDTO();
                                    erro.crn_codigo = 697;
                                    erro.crn_motivo = "Alíquota interestgadual do ICMS com origem diferente do previsto.";
                                    erro.tipoCampo = "label";
                                    erro.classeDiv = "col-xs-12 col-sm-12 col-md-12 col-lg-12";
                                    adicionaErroNfe(CategoriaCorrecaoNFe.NotaTecnica, 4, erro);
                                }
                            }
                        }

                        if (item.imposto.ICMS.TipoICMS.GetType() == typeof(ICMS70))
                        {
                            ICMS70 icms70 = (ICMS70)item.imposto.ICMS.TipoICMS;
                            if (icms70.orig == OrigemMercadoria.importacaoDireta || icms70.orig == OrigemMercadoria.estrangeiraAdquiridaImportacaoDireta || icms70.orig == OrigemMercadoria.estrangeiraAdquiridaBrasil || icms70.orig == OrigemMercadoria.nacionalConteudoIMportacaoSuperior40)
                            {
                                if (item.imposto.ICMSUFDest.pICMSInter != 4)
                                {
                                    RetornoErroNfeDTO erro = new RetornoErroNfeDTO();
                                    erro.crn_codigo = 697;
                                    erro.crn_motivo = "Alíquota interestgadual do ICMS com origem diferente do previsto.";
                                    erro.tipoCampo = "label";
                                    erro.classeDiv = "col-xs-12 col-sm-12 col-md-12 col-lg-12";
                                    adicionaErroNfe(CategoriaCorrecaoNFe.NotaTecnica, 4, erro);
                                }
                            }
                        }
                    }
                }
            }
        }

        public void NA09_30(int tpNF, int finNFe, List<det> nota, string cnpj, int idDestinatario)
        {
            // Reads the company from empresaDados, unlike NA09_10 and NA09_20, and files its
            // errors under contingenciaOuErro instead of NotaTecnica. Only ICMS00, ICMS10, ICMS20
            // and ICMS70 items are inspected.
            if (empresaDados.emp_regimetributario == 3 && tpNF == 1 && finNFe == 1 && idDestinatario == 2)
            {
                foreach (det item in nota)
                {
                    if (item.imposto.ICMS.TipoICMS.GetType() == typeof(ICMS00))
                    {
                        ICMS00 icms00 = (ICMS00)item.imposto.ICMS.TipoICMS;
                        // Domestic-origin items must carry exactly the rate stored for the origin
                        // and destination UF pair. aliquotaInterestadual must be non-null for any
                        // regime 3, outgoing, normal-purpose, interstate note.
                        if (aliquotaInterestadual.alb_percicms != icms00.pICMS && icms00.orig != OrigemMercadoria.importacaoDireta && icms00.orig != OrigemMercadoria.estrangeiraAdquiridaImportacaoDireta && icms00.orig != OrigemMercadoria.estrangeiraAdquiridaBrasil && icms00.orig != OrigemMercadoria.nacionalConteudoIMportacaoSuperior40)
                        {
                            RetornoErroNfeDTO erro = new RetornoErroNfeDTO();
                            erro.crn_codigo = 698;
                            erro.crn_motivo = "Alíquota interestadual do ICMS incompatível com as UF envolvidas na operação.";
                            erro.nomeEntidadeAlterar = "NfItemIcms";
                            erro.nomeAtributoAlterar = "nig_percicms";
                            erro.tipoCampo = "decimal";
                            erro.classeDiv = "col-xs-12 col-sm-6 col-md-4 col-lg-4";
                            erro.descricaoCampo = "Alíquota do ICMS";
                            erro.nomeCampo = "aliquotaIcms";
                            erro.placeHolderInput = "Informe a Alíquota do ICMS";
                            adicionaErroNfe(CategoriaCorrecaoNFe.contingenciaOuErro, 6, erro);
                        }
                    }

                    if (item.imposto.ICMS.TipoICMS.GetType() == typeof(ICMS10))
                    {
                        ICMS10 icms10 = (ICMS10)item.imposto.ICMS.TipoICMS;
                        if (aliquotaInterestadual.alb_percicms != icms10.pICMS && icms10.orig != OrigemMercadoria.importacaoDireta && icms10.orig != OrigemMercadoria.estrangeiraAdquiridaImportacaoDireta && icms10.orig != OrigemMercadoria.estrangeiraAdquiridaBrasil && icms10.orig != OrigemMercadoria.nacionalConteudoIMportacaoSuperior40)
                        {
                            RetornoErroNfeDTO erro = new RetornoErroNfeDTO();
                            erro.crn_codigo = 698;
                            erro.crn_motivo = "Alíquota interestadual do ICMS incompatível com as UF envolvidas na operação.";
                            erro.nomeEntidadeAlterar = "NfItemIcms";
                            erro.nomeAtributoAlterar = "nig_percicms";
                            erro.tipoCampo = "decimal";
                            erro.classeDiv = "col-xs-12 col-sm-6 col-md-4 col-lg-4";
                            erro.descricaoCampo = "Alíquota do ICMS";
                            erro.nomeCampo = "aliquotaIcms";
                            erro.placeHolderInput = "Informe a Alíquota do ICMS";
                            adicionaErroNfe(CategoriaCorrecaoNFe.contingenciaOuErro, 6, erro);
                        }
                    }

                    if (item.imposto.ICMS.TipoICMS.GetType() == typeof(ICMS20))
                    {
                        ICMS20 icms20 = (ICMS20)item.imposto.ICMS.TipoICMS;
                        if (aliquotaInterestadual.alb_percicms != icms20.pICMS && icms20.orig != OrigemMercadoria.importacaoDireta && icms20.orig != OrigemMercadoria.estrangeiraAdquiridaImportacaoDireta && icms20.orig != OrigemMercadoria.estrangeiraAdquiridaBrasil && icms20.orig != OrigemMercadoria.nacionalConteudoIMportacaoSuperior40)
                        {
                            RetornoErroNfeDTO erro = new RetornoErroNfeDTO();
                            erro.crn_codigo = 698;
                            erro.crn_motivo = "Alíquota interestadual do ICMS incompatível com as UF envolvidas na operação.";
                            erro.nomeEntidadeAlterar = "NfItemIcms";
                            erro.nomeAtributoAlterar = "nig_percicms";
                            erro.tipoCampo = "decimal";
                            erro.classeDiv = "col-xs-12 col-sm-6 col-md-4 col-lg-4";
                            erro.descricaoCampo = "Alíquota do ICMS";
                            erro.nomeCampo = "aliquotaIcms";
                            erro.placeHolderInput = "Informe a Alíquota do ICMS";
                            adicionaErroNfe(CategoriaCorrecaoNFe.contingenciaOuErro, 6, erro);
                        }
                    }

                    if (item.imposto.ICMS.TipoICMS.GetType() == typeof(ICMS70))
                    {
                        ICMS70 icms70 = (ICMS70)item.imposto.ICMS.TipoICMS;
                        if (aliquotaInterestadual.alb_percicms != icms70.pICMS && icms70.orig != OrigemMercadoria.importacaoDireta && icms70.orig != OrigemMercadoria.estrangeiraAdquiridaImportacaoDireta && icms70.orig != OrigemMercadoria.estrangeiraAdquiridaBrasil && icms70.orig != OrigemMercadoria.nacionalConteudoIMportacaoSuperior40)
                        {
                            RetornoErroNfeDTO erro = new RetornoErroNfeDTO();
                            erro.crn_codigo = 698;
                            erro.crn_motivo = "Alíquota interestadual do ICMS incompatível com as UF envolvidas na operação.";
                            erro.nomeEntidadeAlterar = "NfItemIcms";
                            erro.nomeAtributoAlterar = "nig_percicms";
                            erro.tipoCampo = "decimal";
                            erro.classeDiv = "col-xs-12 col-sm-6 col-md-4 col-lg-4";
                            erro.descricaoCampo = "Alíquota do ICMS";
                            erro.nomeCampo = "aliquotaIcms";
                            erro.placeHolderInput = "Informe a Alíquota do ICMS";
                            adicionaErroNfe(CategoriaCorrecaoNFe.contingenciaOuErro, 6, erro);
                        }
                    }
                }
            }
        }

        public void NA13_10(List<det> nota)
        {
            if (empresaDados.emp_regimetributario == 3)
            {
                foreach (det item in nota)
                {
                    if (item.imposto.ICMSUFDest != null)
                    {
                        if (item.imposto.ICMSUFDest.pFCPUFDest != item.imposto.ICMSUFDest.vBCUFDest * item.imposto.ICMSUFDest.pFCPUFDest / 100)
                        {
                            RetornoErroNfeDTO erro = new RetornoErroNfeDTO();
                            erro.crn_codigo = 793;
                            erro.crn_motivo = "Valor do ICMS relativo ao Fundo de Combate a Pobreza na UF de destno difere do calculado.";
                            erro.tipoCampo = "label";
                            erro.classeDiv = "col-xs-12 col-sm-12 col-md-12 col-lg-12";
                            adicionaErroNfe(CategoriaCorrecaoNFe.contingenciaOuErro, 6, erro);
                        }
                    }
                }
            }
        }

        public void NA15_10(List<det> nota)
        {
            // porcentagem is used only in the ICMS90 branch. The other branches write 100
            // directly, which gives the same result.
            int porcentagem = 100;
            if (empresaDados.emp_regimetributario == 3)
            {
                foreach (det item in nota)
                {
                    // Items without ICMSUFDest are skipped. A note without that group on any item
                    // therefore never adds code 801.
                    if (item.imposto.ICMSUFDest != null)
                    {
                        // The formula is repeated per group type because vICMS is read from the
                        // group-specific type. ICMS00, ICMS10, ICMS20, ICMS70 and ICMS90 are
                        // covered, and other group types add nothing.
                        if (item.imposto.ICMS.TipoICMS.GetType() == typeof(ICMS00))
                        {
                            ICMS00 icms00 = (ICMS00)item.imposto.ICMS.TipoICMS;
                            // Exact decimal comparison, no rounding. Example: base 1000 at
                            // pICMSUFDest 18 gives 180. Minus vICMS 120 gives 60. Times
                            // pICMSInterPart 60, divided by 100, gives 36, so vICMSUFDest must be
                            // 36.00. A result like 36.005 never equals a value stored to two
                            // decimals.
                            if (item.imposto.ICMSUFDest.vICMSUFDest != (((item.imposto.ICMSUFDest.vBCUFDest * item.imposto.ICMSUFDest.pICMSUFDest) / 100) - icms00.vICMS) * item.imposto.ICMSUFDest.pICMSInterPart / 100)
                            {
                                RetornoErroNfeDTO erro = new RetornoErroNfeDTO();
                                erro.crn_codigo = 801;
                                erro.crn_motivo = "Valor do ICMS interestadual para UF de Destino difere do calculado.";
                                erro.tipoCampo = "label";
                                erro.classeDiv = "col-xs-12 col-sm-12 col-md-12 col-lg-12";
                                adicionaErroNfe(CategoriaCorrecaoNFe.contingenciaOuErro, 6, erro);
                            }
                        }

                        if (item.imposto.ICMS.TipoICMS.GetType() == typeof(ICMS10))
                        {
                            ICMS10 icms10 = (ICMS10)item.imposto.ICMS.TipoICMS;
                            if (item.imposto.ICMSUFDest.vICMSUFDest != (((item.imposto.ICMSUFDest.vBCUFDest * item.imposto.ICMSUFDest.pICMSUFDest) / 100) - icms10.vICMS) * item.imposto.ICMSUFDest.pICMSInterPart / 100)
                            {
                                RetornoErroNfeDTO erro = new RetornoErroNfeDTO();
                                erro.crn_codigo = 801;
                                erro.crn_motivo = "Valor do ICMS interestadual para UF de Destino difere do calculado.";
                                erro.tipoCampo = "label";
                                erro.classeDiv = "col-xs-12 col-sm-12 col-md-12 col-lg-12";
                                adicionaErroNfe(CategoriaCorrecaoNFe.contingenciaOuErro, 6, erro);
                            }
                        }

                        if (item.imposto.ICMS.TipoICMS.GetType() == typeof(ICMS20))
                        {
                            ICMS20 icms20 = (ICMS20)item.imposto.ICMS.TipoICMS;
                            if (item.imposto.ICMSUFDest.vICMSUFDest != (((item.imposto.ICMSUFDest.vBCUFDest * item.imposto.ICMSUFDest.pICMSUFDest) / 100) - icms20.vICMS) * item.imposto.ICMSUFDest.pICMSInterPart / 100)
                            {
                                RetornoErroNfeDTO erro = new RetornoErroNfeDTO();
                                erro.crn_codigo = 801;
                                erro.crn_motivo = "Valor do ICMS interestadual para UF de Destino difere do calculado.";
                                erro.tipoCampo = "label";
                                erro.classeDiv = "col-xs-12 col-sm-12 col-md-12 col-lg-12";
                                adicionaErroNfe(CategoriaCorrecaoNFe.contingenciaOuErro, 6, erro);
                            }
                        }

                        if (item.imposto.ICMS.TipoICMS.GetType() == typeof(ICMS70))
                        {
                            ICMS70 icms70 = (ICMS70)item.imposto.ICMS.TipoICMS;
                            if (item.imposto.ICMSUFDest.vICMSUFDest != (((item.imposto.ICMSUFDest.vBCUFDest * item.imposto.ICMSUFDest.pICMSUFDest) / 100) - icms70.vICMS) * item.imposto.ICMSUFDest.pICMSInterPart / 100)
                            {
                                RetornoErroNfeDTO erro = new RetornoErroNfeDTO();
                                erro.crn_codigo = 801;
                                erro.crn_motivo = "Valor do ICMS interestadual para UF de Destino difere do calculado.";
                                erro.tipoCampo = "label";
                                erro.classeDiv = "col-xs-12 col-sm-12 col-md-12 col-lg-12";
                                adicionaErroNfe(CategoriaCorrecaoNFe.contingenciaOuErro, 6, erro);
                            }
                        }

                        if (item.imposto.ICMS.TipoICMS.GetType() == typeof(ICMS90))
                        {
                            ICMS90 icms90 = (ICMS90)item.imposto.ICMS.TipoICMS;
                            if (item.imposto.ICMSUFDest.vICMSUFDest != (((item.imposto.ICMSUFDest.vBCUFDest * item.imposto.ICMSUFDest.pICMSUFDest) / 100) - icms90.vICMS) * item.imposto.ICMSUFDest.pICMSInterPart / porcentagem)
                            {
                                RetornoErroNfeDTO erro = new RetornoErroNfeDTO();
                                erro.crn_codigo = 801;
                                erro.crn_motivo = "Valor do ICMS interestadual para UF de Destino difere do calculado.";
                                erro.tipoCampo = "label";
                                erro.classeDiv = "col-xs-12 col-sm-12 col-md-12 col-lg-12";
                                adicionaErroNfe(CategoriaCorrecaoNFe.contingenciaOuErro, 6, erro);
                            }
                        }
                    }
                }
            }
        }

        public void NA17_10(List<det> nota)
        {
            // porcentagem is used only in the ICMS90 branch below. The other branches write 100
            // directly.
            int porcentagem = 100;
            if (empresaDados.emp_regimetributario == 3)
            {
                foreach (det item in nota)
                {
                    if (item.imposto.ICMSUFDest != null)
                    {
                        // Four group types are checked here: ICMS00, ICMS20, ICMS70 and ICMS90. An
                        // ICMS10 item adds nothing to this rule.
                        if (item.imposto.ICMS.TipoICMS.GetType() == typeof(ICMS00))
                        {
                            ICMS00 icms00 = (ICMS00)item.imposto.ICMS.TipoICMS;
                            // The remaining share goes to the origin UF. With the example above,
                            // 60 × (100 − 60) / 100 = 24, so vICMSUFRemet must be 24.
                            if (item.imposto.ICMSUFDest.vICMSUFRemet != (((item.imposto.ICMSUFDest.vBCUFDest * item.imposto.ICMSUFDest.pICMSUFDest) / 100) - icms00.vICMS) * (100 - item.imposto.ICMSUFDest.pICMSInterPart) / 100)
                            {
                                RetornoErroNfeDTO erro = new RetornoErroNfeDTO();
                                erro.crn_codigo = 802;
                                erro.crn_motivo = "Valor do ICMS interestadual para UF do Remetente difere do calculado.";
                                erro.tipoCampo = "label";
                                erro.classeDiv = "col-xs-12 col-sm-12 col-md-12 col-lg-12";
                                adicionaErroNfe(CategoriaCorrecaoNFe.contingenciaOuErro, 6, erro);
                            }
                        }

                        if (item.imposto.ICMS.TipoICMS.GetType() == typeof(ICMS20))
                        {
                            ICMS20 icms20 = (ICMS20)item.imposto.ICMS.TipoICMS;
                            if (item.imposto.ICMSUFDest.vICMSUFRemet != (((item.imposto.ICMSUFDest.vBCUFDest * item.imposto.ICMSUFDest.pICMSUFDest) / 100) - icms20.vICMS) * (100 - item.imposto.ICMSUFDest.pICMSInterPart) / 100)
                            {
                                RetornoErroNfeDTO erro = new RetornoErroNfeDTO();
                                erro.crn_codigo = 802;
                                erro.crn_motivo = "Valor do ICMS interestadual para UF do Remetente difere do calculado.";
                                erro.tipoCampo = "label";
                                erro.classeDiv = "col-xs-12 col-sm-12 col-md-12 col-lg-12";
                                adicionaErroNfe(CategoriaCorrecaoNFe.contingenciaOuErro, 6, erro);
                            }
                        }

                        if (item.imposto.ICMS.TipoICMS.GetType() == typeof(ICMS70))
                        {
                            ICMS70 icms70 = (ICMS70)item.imposto.ICMS.TipoICMS;
                            if (item.imposto.ICMSUFDest.vICMSUFRemet != (((item.imposto.ICMSUFDest.vBCUFDest * item.imposto.ICMSUFDest.pICMSUFDest) / 100) - icms70.vICMS) * (100 - item.imposto.ICMSUFDest.pICMSInterPart) / 100)
                            {
                                RetornoErroNfeDTO erro = new RetornoErroNfeDTO();
                                erro.crn_codigo = 802;
                                erro.crn_motivo = "Valor do ICMS interestadual para UF do Remetente difere do calculado.";
                                erro.tipoCampo = "label";
                                erro.classeDiv = "col-xs-12 col-sm-12 col-md-12 col-lg-12";
                                adicionaErroNfe(CategoriaCorrecaoNFe.contingenciaOuErro, 6, erro);
                            }
                        }

                        if (item.imposto.ICMS.TipoICMS.GetType() == typeof(ICMS90))
                        {
                            ICMS90 icms90 = (ICMS90)item.imposto.ICMS.TipoICMS;
                            // Same formula as the other branches, written with porcentagem (100).
                            if (item.imposto.ICMSUFDest.vICMSUFRemet != ((item.imposto.ICMSUFDest.vBCUFDest * item.imposto.ICMSUFDest.pICMSUFDest) / porcentagem - icms90.vICMS) * (porcentagem - item.imposto.ICMSUFDest.pICMSInterPart) / porcentagem)
                            {
                                RetornoErroNfeDTO erro = new RetornoErroNfeDTO();
                                erro.crn_codigo = 802;
                                erro.crn_motivo = "Valor do ICMS interestadual para UF do Remetente difere do calculado.";
                                erro.tipoCampo = "label";
                                erro.classeDiv = "col-xs-12 col-sm-12 col-md-12 col-lg-12";
                                adicionaErroNfe(CategoriaCorrecaoNFe.contingenciaOuErro, 6, erro);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Called only when the note's total vICMSUFDest is positive. A note whose items carry
        /// destination-UF values but whose total is zero never reaches these comparisons.
        /// </summary>
        public void W04C_10(List<det> nota, decimal valorFCP, decimal valorDifalDestino, decimal valorDifalOrigem)
        {
            if (empresaDados.emp_regimetributario == 3)
            {
                // Only items that carry ICMSUFDest contribute. Items without it add zero to every
                // total.
                decimal totalFCP = 0;
                decimal totalDifalDestino = 0;
                decimal totalDifalOrigem = 0;

                foreach (det item in nota)
                {
                    if (item.imposto.ICMSUFDest != null)
                    {
                        // The three item values are summed as read, with no rounding. The sums
                        // keep every decimal place the items carry.
                        totalFCP = totalFCP + item.imposto.ICMSUFDest.vFCPUFDest;
                        totalDifalDestino = totalDifalDestino + item.imposto.ICMSUFDest.vICMSUFDest;
                        totalDifalOrigem = totalDifalOrigem + item.imposto.ICMSUFDest.vICMSUFRemet;
                    }
                }

                // Exact decimal equality. Example: items with 1.10 and 2.25 sum to 3.35, and the
                // note total must be exactly 3.35.
                if (totalFCP != valorFCP)
                {
                    RetornoErroNfeDTO erro = new RetornoErroNfeDTO();
                    erro.crn_codigo = 798;
                    erro.crn_motivo = "Valor total do ICMS relativo Fundo de Combate a Pobreza da UF de destino difere do somatório dos itens.";
                    erro.tipoCampo = "label";
                    erro.classeDiv = "col-xs-12 col-sm-12 col-md-12 col-lg-12";
                    adicionaErroNfe(CategoriaCorrecaoNFe.contingenciaOuErro, 6, erro);
                }

                // Example: two items with vICMSUFDest 36.00 and 14.50 sum to 50.50. A note total
                // of 50.5 also matches, because decimal equality ignores trailing zeros.
                if (totalDifalDestino != valorDifalDestino)
                {
                    RetornoErroNfeDTO erro = new RetornoErroNfeDTO();
                    erro.crn_codigo = 799;
                    erro.crn_motivo = "Valor total do ICMS interestadual da UF de destino difere do somatório dos itens.";
                    erro.tipoCampo = "label";
                    erro.classeDiv = "col-xs-12 col-sm-12 col-md-12 col-lg-12";
                    adicionaErroNfe(CategoriaCorrecaoNFe.contingenciaOuErro, 6, erro);
                }

                // Each total is compared on its own, so one note can add codes 798, 799 and 800
                // together. All three use ordem 6 under contingenciaOuErro.
                if (totalDifalOrigem != valorDifalOrigem)
                {
                    RetornoErroNfeDTO erro = new RetornoErroNfeDTO();
                    erro.crn_codigo = 800;
                    erro.crn_motivo = "Valor total do ICMS interestadual da UF do Remetente difere do somatório dos itens.";
                    erro.tipoCampo = "label";
                    erro.classeDiv = "col-xs-12 col-sm-12 col-md-12 col-lg-12";
                    adicionaErroNfe(CategoriaCorrecaoNFe.contingenciaOuErro, 6, erro);
                }
            }
        }

        #endregion
    }
}
