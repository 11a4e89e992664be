/*
 * Edits a stored invoice's recipient, seller, operation, freight and additional-info fields from
 * an API invoice object, then may hand it on for electronic emission. Every repository and the
 * emission service share the context of one unit of work. Local configuration and ownership are
 * checked before anything changes, and authorised invoices are refused. Changes are saved and
 * committed before emission, so a failure during emission leaves the edits in place. The updated
 * entity is returned whether or not emission ran.
 */
using System;
using System.Collections.Generic;
using System.Data.OleDb;
using System.Dynamic;
using System.Linq;
using MelbeTro.Data.Repositories;
using MelbeTro.Data.UoW;
using MelbeTro.Domain.DTO.API;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Domain.Interfaces.Repositories;
using System.Net.Mail;
using System.Web.Script.Serialization;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.ValueObjects;
using Newtonsoft.Json;

namespace MelbeTro.Application
{
    public partial class NotaFiscalAppService : EntidadeDownloadAppService, INotaFiscalAppService
    {
        /// <summary>
        /// Returns the tracked entity after saving; items and payment methods are not taken from
        /// the incoming object, and the stored ones are what goes to emission.
        /// </summary>
        public MelbeTro.Domain.Entities.NotaFiscal EditarNF(long codigoEmpresa, long codigoLocal, MelbeTro.Domain.DTO.API.NotaFiscal notaFiscal)
        {
            // Marks whether the commit succeeded; the catch block reads it to decide whether a
            // rollback is still due.
            bool salvouNotaFiscal = false;
            using (var uow = new UnitOfWork())
            {
                try
                {
                    // These repositories are all built on the same context, so their loads and
                    // saves share one change tracker and one transaction.
                    var localConfigNFeRepository = new LocalConfigNFeRepository(uow.contexto);
                    var notaFiscalRepository = new NotaFiscalRepository(uow.contexto);
                    var contaPagarReceberRepository = new ContaPagarReceberRepository(uow.contexto);
                    var notaFiscalItemRepository = new NotaFiscalItemRepository(uow.contexto);
                    var notaFiscalFormaPgtoRepository = new NotaFiscalFormaPgtoRepository(uow.contexto);
                    //Validações
                    var configLocal = localConfigNFeRepository.Buscar(cn => cn.loc_id == codigoLocal);
                    // A local with no NFe configuration cannot edit invoices at all, even ones
                    // that are not fiscal documents.
                    if (configLocal == null)
                    {
                        throw new Exception("Sem Configurações Definidas para emissão de NFe para este Local.");
                    }

                    // This check reads the flag on the incoming object, while the emission branch
                    // below reads the flag on the stored entity.
                    if (notaFiscal.ntf_docfiscal)
                    {
                        // An expiry equal to the current moment already counts as expired.
                        if (configLocal.lcn_validadecertificado <=
                            DateTime.Now.ToLocalTime())
                        {
                            throw new Exception(
                                "Certificado Digital Vencido, é necessário fazer o upload de um novo certificado digital");
                        }
                    }
                    var notaFiscalModel = notaFiscalRepository.Buscar(n => n.ntf_id == notaFiscal.ntf_id);
                    // Items, payment methods and linked payables/receivables are loaded here so
                    // that the emission call below can read them from the entity.
                    notaFiscalRepository.carregarDadosRelacionados(notaFiscalModel, "NotasFiscaisItens");
                    notaFiscalRepository.carregarDadosRelacionados(notaFiscalModel, "NotasFiscaisFormasPgtos");
                    notaFiscalRepository.carregarDadosRelacionados(notaFiscalModel, "ContaPagarReceber");
                    if (notaFiscalModel == null) throw new Exception("Nota Fiscal não encontrada para manutenção!");
                    if (notaFiscalModel.loc_id != codigoLocal)
                        throw new Exception("Nota Fiscal não pertence ao local de acesso!");
                    // Either an authorised status or a SEFAZ status code of 100 blocks the edit.
                    if (notaFiscalModel.ntf_status == (int)Domain.Enuns.StatusNFe.Autorizada || notaFiscalModel.ntf_cstat == 100)
                        throw new Exception("Nota Fiscal já aprovada!");
                    //Ajusta dados do Destinatario
                    try
                    {
                        notaFiscal.notaFiscalDestinatario.ntf_telefonedest =
                            notaFiscal.notaFiscalDestinatario.ntf_telefonedest;
                    }
                    catch (Exception err)
                    {
                        // If reading the phone throws, an empty string is stored instead.
                        notaFiscal.notaFiscalDestinatario.ntf_telefonedest = "";
                    }

                    try
                    {
                        // The registration number is trimmed and paired with the recipient's
                        // state; if this throws, for example when ntf_iedest is null, an empty
                        // registration is used instead.
                        notaFiscal.notaFiscalDestinatario.ntf_iedest =
                            new InscricaoEstadual(notaFiscal.notaFiscalDestinatario.ntf_iedest.NumeroInscricaoEstadual.Trim(),
                                notaFiscal.notaFiscalDestinatario.ntf_ufdest);
                    }
                    catch (Exception err)
                    {
                        notaFiscal.notaFiscalDestinatario.ntf_iedest = new InscricaoEstadual("", "");
                    }

                    try
                    {
                        notaFiscal.notaFiscalDestinatario.ntf_emaildest =
                            new Email(notaFiscal.notaFiscalDestinatario.ntf_emaildest.Endereco);
                    }
                    catch (Exception err)
                    {
                        // Any failure reading or building the email falls back to an empty
                        // address, so the setter below always receives an object.
                        notaFiscal.notaFiscalDestinatario.ntf_emaildest = new Email("");
                    }
                    //Fim ajuste informações Destinatario
                    notaFiscalModel.SetPes_id(notaFiscal.notaFiscalDestinatario.pes_id);
                    notaFiscalModel.SetVen_id(notaFiscal.ven_id);
                    notaFiscalModel.SetOpe_id(notaFiscal.ope_id);
                    notaFiscalModel.SetNtf_indicadorpresenca(notaFiscal.ntf_indicadorpresenca);
                    notaFiscalModel.SetNtf_cnpjCpfDest(notaFiscal.notaFiscalDestinatario.ntf_cnpjcpfdest);
                    notaFiscalModel.SetNtf_nomedDest(notaFiscal.notaFiscalDestinatario.ntf_nomedest);
                    notaFiscalModel.SetNtf_logradouroDest(notaFiscal.notaFiscalDestinatario.ntf_logradourodest);
                    notaFiscalModel.SetNtf_numeroEnderecoDest(notaFiscal.notaFiscalDestinatario.ntf_numeroenderecodest);
                    notaFiscalModel.SetNtf_complementoDest(notaFiscal.notaFiscalDestinatario.ntf_complementodest);
                    notaFiscalModel.SetNtf_bairroDest(notaFiscal.notaFiscalDestinatario.ntf_bairrodest);
                    notaFiscalModel.SetNtf_ufDest(notaFiscal.notaFiscalDestinatario.ntf_ufdest);
                    notaFiscalModel.SetNtf_cepDest(notaFiscal.notaFiscalDestinatario.ntf_cepdest);
                    notaFiscalModel.SetNtf_telefoneDest(notaFiscal.notaFiscalDestinatario.ntf_telefonedest);
                    notaFiscalModel.SetNtf_ieDest(notaFiscal.notaFiscalDestinatario.ntf_iedest);
                    notaFiscalModel.SetNtf_emailDest(notaFiscal.notaFiscalDestinatario.ntf_emaildest);
                    notaFiscalModel.SetNtf_modalidadefrete(notaFiscal.notaFiscalTransportadora.ntf_modalidadefrete);
                    notaFiscalModel.SetNtf_infadicionalfisco(notaFiscal.ntf_infadicionafisco);
                    notaFiscalModel.SetNtf_infcomplementar(notaFiscal.ntf_infcomplementar);
                    notaFiscalModel.SetNtf_indicadorpresenca(notaFiscal.ntf_indicadorpresenca);
                    notaFiscalModel.SetNtf_consumidorfinal(notaFiscal.ntf_consumidorfinal);
                    // Editing, saving and committing happen before emission, so the recipient data
                    // is persisted even if emission later throws.
                    notaFiscalRepository.Editar(notaFiscalModel);
                    notaFiscalRepository.Salvar();
                    uow.Commit();
                    // Set only after the commit; from here on a failure skips the rollback in the
                    // catch block.
                    salvouNotaFiscal = true;
                    // No referenced NFe/CTe documents are gathered here, so emission always
                    // receives an empty list.
                    var nfeCteRefencia = new List<NfeCteReferenciada>();
                    //Emissão NFe/NFCe
                    if (notaFiscalModel.ntf_docfiscal)
                    {
                        // Emission runs when no access key exists yet or the status code is not
                        // 100.
                        if (string.IsNullOrEmpty(notaFiscalModel.ntf_chavenfe) || notaFiscalModel.ntf_cstat != 100)
                        {
                            var lstBoletas = new List<object>();
                            //Contas a pagar Boletas DDA
                            if (notaFiscalModel.ContaPagarReceber != null)
                            {
                                // Each linked payable/receivable is reloaded by id with its
                                // installments so they can be sent with the invoice as payment
                                // slips.
                                foreach (var cp in notaFiscalModel.ContaPagarReceber)
                                {

                                    var contapagarrecebermodel = contaPagarReceberRepository.BuscarPorId(cp.cpr_id);
                                    contaPagarReceberRepository.carregarDadosRelacionados(contapagarrecebermodel,
                                        "Parcelas");
                                    // Each slip entry is a dynamic object carrying only cpr_id and
                                    // the installment collection.
                                    dynamic cprdtoItem = new ExpandoObject();
                                    dynamic lstparcelas = new ExpandoObject();
                                    cprdtoItem.cpr_id = cp.cpr_id;
                                    cprdtoItem.parcelas = contapagarrecebermodel.Parcelas;
                                    lstBoletas.Add(cprdtoItem);
                                }
                            }
                            //Fim listagem de Boletos
                            var nfeApp = new NfeAppService(uow.contexto);
                            // The emission service uses the same context as the repositories
                            // above, with the stored items and payment methods, the slip list and
                            // a null final argument.
                            nfeApp.EmitirNota(notaFiscalModel, notaFiscalModel.NotasFiscaisItens.ToList(),
                                notaFiscalModel.NotasFiscaisFormasPgtos.ToList(), nfeCteRefencia, lstBoletas, null);
                        }
                    }
                    // Returned whether emission ran or was skipped.
                    return notaFiscalModel;
                }
                catch (Exception exception)
                {
                    // Rollback applies only to failures before the commit; the original exception
                    // is rethrown in both cases.
                    if (!salvouNotaFiscal) uow.Rollback();
                    throw exception;
                }
            }
        }
    }
}
