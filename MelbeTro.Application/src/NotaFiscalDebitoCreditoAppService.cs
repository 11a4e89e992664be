/*
 * Saves a debit/credit adjustment invoice (NotaFiscal) from a NotaFiscalDebitoCredito request and
 * can send it on for electronic emission, all inside one UnitOfWork whose context every repository
 * shares. The CFOP decides the operation type and where the recipient data comes from: the issuing
 * location itself or the registered person with their main address, phone and email. A new invoice
 * takes the next number of its series and advances that series, while an existing one is reloaded
 * and every field is overwritten. Then exactly one placeholder item is written, plus at most one
 * tax row chosen by tax regime and tax kind. Emission runs only when requested, and the invoice is
 * reloaded before the final commit so the caller gets its stored state.
 */
using Microsoft.SqlServer.Server;
using MelbeTro.Data.Repositories;
using MelbeTro.Data.UoW;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.DTO.API;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Enuns;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Domain.ValueObjects;
using System;
using System.Collections.Generic;
using SerieFiscal = MelbeTro.Domain.Entities.SerieFiscal;
using PessoaTelefone = MelbeTro.Domain.Entities.PessoaTelefone;
using PessoaEndereco = MelbeTro.Domain.Entities.PessoaEndereco;
using PessoaEmail = MelbeTro.Domain.Entities.PessoaEmail;
using OrigemMercadoria = MelbeTro.Domain.Enuns.OrigemMercadoria;
using NotaFiscalItem = MelbeTro.Domain.Entities.NotaFiscalItem;
using Local = MelbeTro.Domain.Entities.Local;
using NotaFiscal = MelbeTro.Domain.Entities.NotaFiscal;

namespace MelbeTro.Application
{
    /// <summary>
    /// Application service with no fields; each call to Incluir opens its own UnitOfWork, so
    /// nothing is kept between calls.
    /// </summary>
    public class NotaFiscalDebitoCreditoAppService : INotaFiscalDebitoCreditoAppService
    {
        /// <summary>
        /// Inserts the invoice when notaFiscal.ntf_id is null and otherwise updates it, then always
        /// adds a fresh item and tax row and returns the invoice reloaded from the repository. Any
        /// exception rolls back the unit of work and is thrown again.
        /// </summary>
        public NotaFiscal Incluir(NotaFiscalDebitoCredito notaFiscal)
        {

            // All repositories below get unitOfWork.contexto, so their individual Commit calls and
            // the final unitOfWork.Commit/Rollback act on the same context.
            using (UnitOfWork unitOfWork = new UnitOfWork())
            {
                try
                {
                    // Created up front because both the insert and update paths and the later
                    // reloads use it.
                    NotaFiscalRepository repNotaFiscal = new NotaFiscalRepository(unitOfWork.contexto);
                    long codigoLocal = notaFiscal.dadosContribuinte.loc_id;
                    LocalConfigNFeRepository repLocalConfigNFe = new LocalConfigNFeRepository(unitOfWork.contexto);
                    // The location's NF-e configuration supplies the environment and emission
                    // type; if no row matches, later uses of localConfig throw and the catch rolls
                    // back.
                    LocalConfigNFe localConfig = repLocalConfigNFe.Buscar(cn => cn.loc_id == codigoLocal);
                    long codigoNfe;
                    // Stays empty here; the access key is not computed in this method and is saved
                    // as empty on insert and update.
                    string chaveNfe = "";
                    int destinatario;
                    string cnpj, razaoSocial, logradouro, endNro, endCompl, bairro, cidade, ufdestinatario, PaisDestinatario;
                    int ibge, codigoPais;
                    // Phone and email start empty so a person without a main phone or main email
                    // still gets blank values instead of unassigned ones.
                    string cepDestinatario = "";
                    string telefone = "";
                    Email email = new Email("");
                    // Stays null when the recipient is the issuing location, since that path has
                    // no person id.
                    long? pesId = null;
                    InscricaoEstadual ieDestinatario;
                    string inscSuframaDest = "";
                    string inscMunicipalDest = "";
                    int tipoOperacao;
                    // A CFOP that is not numeric makes long.Parse throw and the whole call rolls
                    // back. Example: "5949" gives 5949 > 5000, so tipoOperacao = 1; "1949" gives
                    // 0.
                    if (long.Parse(notaFiscal.operacao.cfo_cfop) > 5000)
                    {
                        tipoOperacao = 1;
                    }
                    else
                    {
                        tipoOperacao = 0;
                    }

                    // Below 5000 the recipient is the issuing location itself. CFOP exactly 5000
                    // gets tipoOperacao 0 above but still takes the person-recipient branch below.
                    if (long.Parse(notaFiscal.operacao.cfo_cfop) < 5000)
                    {
                        // The own location is always treated as same-state, so the destination
                        // identifier is 1 without comparing states.
                        destinatario = 1;

                        LocalRepository repLocais = new LocalRepository(unitOfWork.contexto);
                        long locId = notaFiscal.dadosContribuinte.loc_id;
                        Local local = repLocais.BuscarPorId(locId);

                        cnpj = local.loc_cnpj.Numero;
                        razaoSocial = local.loc_descricao;
                        endNro = local.loc_numeroestabelecimento;
                        endCompl = local.loc_complemento;
                        telefone = local.loc_telefone;
                        email = local.loc_email;
                        ieDestinatario = local.loc_inscricaoestadual;
                        // Street, district, city, IBGE code, state, ZIP and country all come from
                        // one address lookup keyed by the location's lcd_id.
                        LogradouroCidadeAppService repLogradouroCidade = new LogradouroCidadeAppService(null);
                        LogradouroCidadeDTO logradouroCidade = repLogradouroCidade.BuscarLogradouroCidade(local.lcd_id, 0);
                        logradouro = logradouroCidade.log_logradouro;
                        bairro = logradouroCidade.bai_nome;
                        cidade = logradouroCidade.cid_descricao;
                        // The cast assumes cid_ibge is present; a missing value throws here.
                        ibge = (int)logradouroCidade.cid_ibge;
                        ufdestinatario = logradouroCidade.est_sigla;
                        cepDestinatario = logradouroCidade.cep_cep;
                        PaisDestinatario = logradouroCidade.pse_nome;
                        // The country code is stored as text and must parse as an int, otherwise
                        // int.Parse throws.
                        codigoPais = int.Parse(logradouroCidade.pse_codigobacen);

                    }
                    else
                    {
                        pesId = notaFiscal.dadosDestinatario.pes_id;
                        cnpj = notaFiscal.dadosDestinatario.pej_cnpj;
                        razaoSocial = notaFiscal.dadosDestinatario.pes_nome;
                        inscSuframaDest = notaFiscal.dadosDestinatario.ntf_inscsuframadest;
                        inscMunicipalDest = notaFiscal.dadosDestinatario.ntf_inscmunicipaldest;
                        PessoaEnderecoRepository repPessoaEndereco = new PessoaEnderecoRepository(unitOfWork.contexto);
                        // Only the person's main address is used; if there is none, endereco is
                        // null and the next line throws.
                        PessoaEndereco endereco = repPessoaEndereco.Buscar(p => p.pes_id == pesId && p.pee_enderecoprincipal == true);
                        endNro = endereco.pee_numero;
                        endCompl = endereco.pee_complemento;
                        PessoaTelefoneRepository repPessoaTelefone = new PessoaTelefoneRepository(unitOfWork.contexto);
                        PessoaTelefone telefoneEntity = repPessoaTelefone.Buscar(pt => pt.pes_id == pesId && pt.psc_principal == true);

                        // Phone and email are optional: without a main record the empty defaults
                        // set above are kept.
                        if (telefoneEntity != null)
                        {
                            telefone = telefoneEntity.psc_numero;
                        }

                        PessoaEmailRepository repPessoaEmail = new PessoaEmailRepository(unitOfWork.contexto);
                        PessoaEmail emailEntity = repPessoaEmail.Buscar(e => e.pes_id == pesId && e.pem_emailprincipal == true);

                        if (emailEntity != null)
                        {
                            email = emailEntity.pem_email;
                        }
                        LogradouroCidadeAppService repLogradouroCidade = new LogradouroCidadeAppService(null);
                        // Same address lookup as the own-location branch, but keyed by the
                        // person's main address.
                        LogradouroCidadeDTO logradouroCidade = repLogradouroCidade.BuscarLogradouroCidade(endereco.lcd_id, 0);
                        logradouro = logradouroCidade.log_logradouro;
                        bairro = logradouroCidade.bai_nome;
                        cidade = logradouroCidade.cid_descricao;
                        ibge = (int)logradouroCidade.cid_ibge;
                        ufdestinatario = logradouroCidade.est_sigla;
                        cepDestinatario = logradouroCidade.cep_cep;
                        PaisDestinatario = logradouroCidade.pse_nome;
                        codigoPais = int.Parse(logradouroCidade.pse_codigobacen);
                        // A recipient whose state differs from the issuer's gets identifier 2,
                        // otherwise 1. Example: issuer in SP and recipient in RJ gives 2; both in
                        // SP gives 1.
                        if (ufdestinatario != notaFiscal.dadosContribuinte.est_sigla)
                        {
                            destinatario = 2;
                        }
                        else
                        {
                            destinatario = 1;
                        }
                        // A null registration makes the first test true and the second false, so
                        // both null and "" end up in the else branch.
                        if(notaFiscal.dadosDestinatario.pej_inscricaoestadual!="" && notaFiscal.dadosDestinatario.pej_inscricaoestadual != null){
                            // The state registration is tied to the recipient state found above.
                            ieDestinatario = new InscricaoEstadual(notaFiscal.dadosDestinatario.pej_inscricaoestadual, ufdestinatario);
                        }
                        else
                        {
                            ieDestinatario = new InscricaoEstadual("", "");
                        }

                    }
                    NotaFiscal nf = null;
                    // The ZIP is wrapped once and used by both the insert and update paths.
                    CEP cep = new CEP(cepDestinatario);
                    //VERIFICA SE EXISTE NA TABELA DE SERIE
                    SerieFiscalRepository repSerieFiscal = new SerieFiscalRepository(unitOfWork.contexto);
                    long serieId = notaFiscal.serieFiscal.ser_id;
                    // The series must belong to the same location as the contributor; a series id
                    // from another location finds nothing and serieFiscal is null.
                    SerieFiscal serieFiscal = repSerieFiscal.Buscar(se => se.loc_id == codigoLocal && se.ser_id == serieId);

                    //INSERE SE É NOVO
                    if (notaFiscal.ntf_id == null)
                    {
                        // The new number is the series' last emitted number plus one. Example:
                        // last emitted 120 gives 121. A null serieFiscal makes this throw.
                        long notaFiscalSerie = (long)serieFiscal.ser_ultimonumemitido + 1;
                        // Fixed choices: status 0, no freight, adjustment purpose, debit/credit
                        // note type, not applicable presence, final consumer; the emission date is
                        // also used for the departure/entry date.
                        nf = new NotaFiscal(notaFiscal.dadosContribuinte.loc_id, pesId, null, null, notaFiscal.serieFiscal.ser_id, (TipoAmbiente)localConfig.lcn_ambienteemissao, 0, notaFiscal.ntf_dataemissao, DateTime.Today, notaFiscal.ntf_dataemissao, (TipoNFe)tipoOperacao, notaFiscalSerie, chaveNfe, (IdentificadorDestino)destinatario, (TipoEmissao)localConfig.lcn_tipoemissao, cnpj, null, razaoSocial, logradouro, endNro, endCompl, bairro, ibge, cidade, ufdestinatario, cep, codigoPais, PaisDestinatario, telefone, ieDestinatario, inscSuframaDest, inscMunicipalDest, email, ModalidadeFrete.SemOcorrenciaTransporte, notaFiscal.ntf_infadicionalfisco, notaFiscal.informacao, notaFiscal.serieFiscal.ser_numero, serieFiscal.mdf_id, FinalidadeNfe.NFeAjuste, notaFiscal.ntf_protocolonfe, TipoNota.DebitoCredito, notaFiscal.operacao.odc_id, null, null, null, false, true, null, null, null, IndicadorPresenca.NaoAplica, ConsumidorFinal.cfConsumidorFinal);


                        repNotaFiscal.Inserir(nf);
                        // The invoice is committed first so nf.ntf_id holds the generated id
                        // before it is read into codigoNfe.
                        repNotaFiscal.Commit();
                        codigoNfe = nf.ntf_id;

                        //VERIFICA O ULTIMO NUMERO DE NOTA EMITADA DA SERIE E ATUALIZA
                        serieFiscal.SetSer_UltimoNumEmitido(notaFiscalSerie);
                        repSerieFiscal.Editar(serieFiscal);
                        repSerieFiscal.Commit();

                    }
                    else
                    {
                        // Update path: the stored invoice is loaded and every field is
                        // overwritten, so values from an earlier save are not kept.
                        long ntfId = notaFiscal.ntf_id.Value;
                        nf = repNotaFiscal.BuscarPorId(ntfId);
                        nf.SetLoc_id(notaFiscal.dadosContribuinte.loc_id);
                        // The own-location recipient has no person id, so none is stored, as on
                        // insert.
                        nf.SetPes_id(pesId);
                        nf.SetVen_id(null);
                        nf.SetOpe_id(null);
                        nf.SetSer_id(notaFiscal.serieFiscal.ser_id);
                        nf.SetNtf_ambiente(localConfig.lcn_ambienteemissao);
                        nf.SetNtf_status(0);
                        nf.SetNtf_dataEmissao(notaFiscal.ntf_dataemissao);
                        nf.SetNtf_dataInclusao(DateTime.Today);
                        nf.SetNtf_dhsaient(notaFiscal.ntf_dataemissao);
                        nf.SetNtf_tipoOperacao(tipoOperacao);
                        // On update the number comes from the request, not from the series, and
                        // the series counter is left unchanged.
                        nf.SetNtf_numero((long)notaFiscal.ntf_numero);
                        nf.SetNtf_chaveNfe(chaveNfe);
                        nf.SetNtf_identificadorDestino(destinatario);
                        nf.SetNtf_tipoEmissao(localConfig.lcn_tipoemissao);
                        nf.SetNtf_cnpjCpfDest(cnpj);
                        nf.SetNtf_idEstrangeiroDest(null);
                        nf.SetNtf_nomedDest(razaoSocial);
                        nf.SetNtf_logradouroDest(logradouro);
                        nf.SetNtf_numeroEnderecoDest(endNro);
                        nf.SetNtf_complementoDest(endCompl);
                        nf.SetNtf_bairroDest(bairro);
                        nf.SetNtf_codigoIbgeMundest(ibge);
                        nf.SetNtf_municipioDest(cidade);
                        nf.SetNtf_ufDest(ufdestinatario);
                        nf.SetNtf_cepDest(cep);
                        nf.SetNtf_bacenPaisDest(codigoPais);
                        nf.SetNtf_paisDest(PaisDestinatario);
                        nf.SetNtf_telefoneDest(telefone);
                        nf.SetNtf_ieDest(ieDestinatario);
                        nf.SetNtf_inscSuframaDest(notaFiscal.dadosDestinatario.ntf_inscsuframadest);
                        nf.SetNtf_inscMunicipaldDest(notaFiscal.dadosDestinatario.ntf_inscmunicipaldest);
                        nf.SetNtf_emailDest(email);
                        nf.SetNtf_modalidadefrete((int)ModalidadeFrete.SemOcorrenciaTransporte);
                        nf.SetNtf_infadicionalfisco(notaFiscal.ntf_infadicionalfisco);
                        nf.SetNtf_infcomplementar(notaFiscal.informacao);
                        nf.SetNtf_serie(notaFiscal.serieFiscal.ser_numero);
                        nf.SetNtf_modelo(serieFiscal.mdf_id);
                        nf.SetOdc_Id(notaFiscal.operacao.odc_id);
                        nf.SetNtf_finalidade((int)FinalidadeNfe.NFeAjuste);
                        nf.SetNtf_protocolonfe(notaFiscal.ntf_protocolonfe);
                        nf.SetNtf_tiponota((int)TipoNota.DebitoCredito);
                        nf.SetNtf_docFiscal(true);
                        nf.SetNtf_nroinutilizadosefaz(false);
                        nf.SetNtf_precoutilizado(null);
                        nf.SetLtp_id(null);
                        nf.SetPop_Id(null);
                        // Clearing cstat and xmotivo removes any earlier emission result saved on
                        // the invoice.
                        nf.SetNtf_cstat(null);
                        nf.SetNtf_xmotivo(null);
                        repNotaFiscal.Editar(nf);
                        repNotaFiscal.Commit();

                        codigoNfe = nf.ntf_id;

                    }


                    List<NotaFiscalItem> itens = new List<NotaFiscalItem>();

                    // Reloaded so the same entity is used for the item and for emission on both
                    // paths.
                    nf = repNotaFiscal.BuscarPorId(nf.ntf_id);
                    bool tipoNota = false;
                    // tiponota 1 gives false and every other value gives true; the flag is passed
                    // into the item constructor.
                    if (notaFiscal.tiponota == 1)
                    {
                        tipoNota = false;
                    }
                    else
                    {
                        tipoNota = true;
                    }

                    NCM ncm = new NCM("00000000");
                    // The item's CFOP is the one from the chosen operation, the same value that
                    // picked the direction above.
                    CFOP cfop = new CFOP(Convert.ToString(notaFiscal.operacao.cfo_cfop));
                    //inseri NFE Itens

                    NotaFiscalItem item = null;
                    long nf_id;

                    nf_id = codigoNfe;

                    // One item is built from the invoice id and the literal arguments shown; it is
                    // committed before the tax rows so item.nfi_id can be used as their key.
                    item = new NotaFiscalItem(nf_id, null, null, null, null, null, null, 1, null, ncm, null, cfop, "UN", 1, 0, 0, 0, 0, 0, tipoNota, null, 0, null, null, null, null, null, null, null, null, null, 0, 0, "", null, null);
                    NotaFiscalItemRepository repItem = new NotaFiscalItemRepository(unitOfWork.contexto);
                    repItem.Inserir(item);
                    repItem.Commit();
                    // The list is filled but not read again in this method.
                    itens.Add(item);

                    /// insere dados dos tipos de impostos


                    if (notaFiscal.dadosContribuinte.emp_regimetributario == 3)
                    {
                        // Types 1 and 2 both write an NfItemIcms row with CST "90" but put
                        // baseCalculo and valorDebitoCredito in different constructor positions.
                        if (notaFiscal.operacao.odc_tipoImposto == 1) // Insere em NfItemICMS
                        {
                            //Inserir itens da nota partindo da origem de mercadoria
                            NfItemIcms nfItem = new NfItemIcms(item.nfi_id, OrigemMercadoria.Nacional, "90", null, notaFiscal.baseCalculo, 0, notaFiscal.valorDebitoCredito, null, 0, 0, 0, 0, 0, 0, 0, null, 0, 0, 0, 0, 0, null, null);

                            NfItemIcmsRepository repIcms = new NfItemIcmsRepository(unitOfWork.contexto);
                            repIcms.Inserir(nfItem);
                            repIcms.Commit();

                        }
                        else if (notaFiscal.operacao.odc_tipoImposto == 2)
                        {
                            //Inserir itens da nota partindo da origem de mercadoria
                            NfItemIcms nfItem = new NfItemIcms(item.nfi_id, OrigemMercadoria.Nacional, "90", null, 0, 0, 0, null, 0, 0, notaFiscal.baseCalculo, 0, notaFiscal.valorDebitoCredito, 0, 0, null, 0, 0, 0, 0, 0, null, null);

                            NfItemIcmsRepository repIcms = new NfItemIcmsRepository(unitOfWork.contexto);
                            repIcms.Inserir(nfItem);
                            repIcms.Commit();
                        }
                        else if (notaFiscal.operacao.odc_tipoImposto == 3) // Insere em NfItemIpi
                        {
                            string cst;

                            // The IPI CST depends on direction: "49" when tipoOperacao is 0 and
                            // "99" when it is 1.
                            if (tipoOperacao == 0)
                            {
                                cst = "49";
                            }
                            else
                            {
                                cst = "99";
                            }
                            CNPJ cnpjProd = new CNPJ("");
                            //Inserir itens da nota partindo da origem de mercadoria
                            NfItemIpi nfItem = new NfItemIpi(item.nfi_id, null, cnpjProd, null, null, cst, notaFiscal.baseCalculo, null, null, null, notaFiscal.valorDebitoCredito, "999", null);

                            NfItemIpiRepository repIPI = new NfItemIpiRepository(unitOfWork.contexto);
                            repIPI.Inserir(nfItem);
                            repIPI.Commit();
                        }
                    }
                    else //Insere em NfItemICMSSimples
                    {
                        // In this branch only tax types 1 and 3 write a row with CSOSN "900"; any
                        // other type leaves the item with no tax row.
                        if (notaFiscal.operacao.odc_tipoImposto == 1) //ICMS
                        {

                            //insere dados item
                            NfItemIcmsSimples icms = new NfItemIcmsSimples(item.nfi_id, OrigemMercadoria.Nacional, "900", 0, notaFiscal.valorDebitoCredito, ModalidadeBaseCalculoST.MargemValorAgregado, 0, 0, 0, 0, 0, 0, 0, ModalidadeBaseCalculo.ValorOperacao, notaFiscal.baseCalculo, 0, 0, notaFiscal.valorDebitoCredito, null, null);
                            NfItemIcmsSimplesRepository repIcms = new NfItemIcmsSimplesRepository(unitOfWork.contexto);
                            repIcms.Inserir(icms);
                            repIcms.Commit();
                        }
                        else if (notaFiscal.operacao.odc_tipoImposto == 3) //ICMSST
                        {
                            //insere dados item
                            NfItemIcmsSimples icms = new NfItemIcmsSimples(item.nfi_id, OrigemMercadoria.Nacional, "900", 0, notaFiscal.valorDebitoCredito, ModalidadeBaseCalculoST.MargemValorAgregado, 0, 0, notaFiscal.baseCalculo, 0, notaFiscal.valorDebitoCredito, 0, 0, ModalidadeBaseCalculo.ValorOperacao, 0, 0, 0, 0, null, null);
                            NfItemIcmsSimplesRepository repIcms = new NfItemIcmsSimplesRepository(unitOfWork.contexto);
                            repIcms.Inserir(icms);
                            repIcms.Commit();
                        }
                    }

                    // Emission is optional; it gets the reloaded invoice and the single item and
                    // shares the same context.
                    if(notaFiscal.emitirNfe == true)
                    {
                        NfeAppService appService = new NfeAppService(unitOfWork.contexto);
                        appService.EmitirNotaDebitoCredito(nf,item);
                    }
                    // A new repository on the same context reloads the invoice so the returned
                    // object shows the state after emission.
                    repNotaFiscal = new NotaFiscalRepository(unitOfWork.contexto);
                    nf = repNotaFiscal.BuscarPorId(nf.ntf_id);
                    // The final commit of the unit of work comes after all per-repository commits.
                    unitOfWork.Commit();
                    return nf;

                }
                catch (Exception ex)
                {
                    // Any failure, including parse errors and null lookups above, rolls back the
                    // unit of work before the exception is thrown again.
                    unitOfWork.Rollback();
                    throw ex;
                }
            }
        }
    }
}
