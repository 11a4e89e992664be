/*
 * Builds, saves and emits a reversal note for an existing fiscal note. Estorno loads the original
 * note, its location's NFe settings and its series, then copies the original into a new
 * NotaFiscal. The copy takes the next series number and is marked as a goods return. The new note
 * is saved first so its id exists; then the series counter advances, commissions on the original
 * are cancelled, and a reference to the original access key, the items and the payment forms are
 * attached. Everything is then passed to NfeAppService.EmitirNota. Each repository gets its own
 * new MelbeTroContext, so every Commit is a separate save.
 */
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.DTO;
using Newtonsoft.Json;
using MelbeTro.Agents;
using MelbeTro.Domain.Entities.NFe.Servicos.Autorizacao;
using System.Net.Http;
using Newtonsoft.Json.Serialization;
using System.Net.Http.Headers;
using MelbeTro.Domain.Enuns;
using MelbeTro.Domain.Entities.NFe;
using System.Data.Entity.Core.Objects;
using MelbeTro.Domain.ValueObjects;
using System.Xml.Serialization;
using System.Web.Script.Serialization;
using MelbeTro.Domain.DTO.Reports;
using System.Web.Configuration;
using MelbeTro.Helpers;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using MelbeTro.Domain.Interfaces.Application;

namespace MelbeTro.Application
{
    public partial class NotaFiscalAppService : EntidadeDownloadAppService, INotaFiscalAppService
    {

        /// <summary>
        /// The dynamic argument must expose ntf_id, pop_id and justificativa; they are bound at
        /// runtime, so a missing member fails only when its line runs. The result is whatever
        /// EmitirNota returns for the new note.
        /// </summary>
        public retEnviNFe Estorno(dynamic notaFiscal)
        {
            // Created here but used only after the reversal note and series are committed.
            ComissaoAppService comissaoApp = new ComissaoAppService(null);

            NotaFiscalRepository notaFiscalRepository = new NotaFiscalRepository(new MelbeTroContext());

            // The explicit cast is needed because ntf_id comes from a dynamic object.
            var notaFiscalEstornar = notaFiscalRepository.BuscarPorId((long)notaFiscal.ntf_id);

            LocalConfigNFeRepository localConfigNFeRepository = new LocalConfigNFeRepository(new MelbeTroContext());
            
            // Environment and emission type for the new note come from this location config, not
            // from the original note.
            var localConfigNota = localConfigNFeRepository.Buscar(cn => cn.loc_id == notaFiscalEstornar.loc_id);
            SerieFiscalRepository serieFiscalRepository = new SerieFiscalRepository(new MelbeTroContext());
            // ser_id.Value throws InvalidOperationException if the original note has no series.
            var serieFiscal  = serieFiscalRepository.BuscarPorId(notaFiscalEstornar.ser_id.Value);
            string serie = serieFiscal.ser_serie;
            // Example: if ser_ultimonumemitido is 120, the reversal gets number 121; the counter
            // itself is written back only after the note is committed.
            long ulutiimoNumeNota = serieFiscal.ser_ultimonumemitido.Value + 1;
            // Day, month and year are joined with "/" without zero padding, so single-digit days
            // and months print as one digit; this text becomes the note's additional information.
            string InfoEstorno = "Estorno da Nota Fiscal Nº "+notaFiscalEstornar.ntf_numero.ToString() + " Emitida em :"+notaFiscalEstornar.ntf_dataemissao.Day.ToString()+"/"+notaFiscalEstornar.ntf_dataemissao.Month.ToString()+"/"+notaFiscalEstornar.ntf_dataemissao.Year.ToString() +", Chave acesso: "+notaFiscalEstornar.ntf_chavenfe;
            

            // Operation type 0 maps to tnSaida and any other value to tnEntrada; the same value is
            // passed to the new note and to the item copy.
            TipoNFe ind_oper = notaFiscalEstornar.ntf_tipooperacao == 0 ? TipoNFe.tnSaida : TipoNFe.tnEntrada;

            NotaFiscal notaFiscalEstorno;

            // With no person on the original, the recipient data is rebuilt on the loaded entity
            // from the issuing location, its company and its address, so the copy below has
            // complete destination fields.
            if (notaFiscalEstornar.pes_id == null)
            {
                LocalRepository localRepository = new LocalRepository(new MelbeTroContext());
                EmpresaRepository empresaRepository = new EmpresaRepository(new MelbeTroContext());
                var local = localRepository.BuscarPorId(localConfigNota.loc_id);
                var empresa = empresaRepository.BuscarPorId(local.emp_id);
                LocalAppService localAppService = new LocalAppService(null);
                LogradouroCidadeDTO enderecoLocal = localAppService.RetornaEndereco(local.loc_id);

                // The location's CNPJ becomes the recipient document.
                notaFiscalEstornar.SetNtf_cnpjCpfDest(local.loc_cnpj.Numero);

                InscricaoEstadual inscemp = new InscricaoEstadual(
                                        local.loc_inscricaoestadual.NumeroInscricaoEstadual,
                                        enderecoLocal.est_sigla);

                notaFiscalEstornar.SetNtf_ieDest(inscemp);

                


                notaFiscalEstornar.SetNtf_nomedDest(empresa.emp_razaosocial);
                notaFiscalEstornar.SetNtf_logradouroDest(enderecoLocal.log_logradouro);
                notaFiscalEstornar.SetNtf_numeroEnderecoDest(local.loc_numeroestabelecimento);
                notaFiscalEstornar.SetNtf_complementoDest(local.loc_complemento);
                notaFiscalEstornar.SetNtf_bairroDest(enderecoLocal.bai_nome);
                // cid_ibge.Value throws if the address has no IBGE city code.
                notaFiscalEstornar.SetNtf_codigoIbgeMundest(enderecoLocal.cid_ibge.Value);
                notaFiscalEstornar.SetNtf_municipioDest(enderecoLocal.cid_descricao);
                notaFiscalEstornar.SetNtf_ufDest(enderecoLocal.est_sigla);
                notaFiscalEstornar.SetNtf_cepDest(new CEP(enderecoLocal.cep_cep));
                // The country code and the name "BRASIL" are fixed for this fallback recipient.
                notaFiscalEstornar.SetNtf_bacenPaisDest(1058);
                notaFiscalEstornar.SetNtf_paisDest("BRASIL");
            }
            // These value objects are built after the company fallback above, so the state
            // registration and CEP match the recipient fields that are copied below.
            InscricaoEstadual inscEstadual = new InscricaoEstadual(notaFiscalEstornar.ntf_iedest.NumeroInscricaoEstadual, notaFiscalEstornar.ntf_ufdest);
            // An absent e-mail stays null instead of creating an Email value object.
            Email dest_email = notaFiscalEstornar.ntf_emaildest == null ? null : new Email(notaFiscalEstornar.ntf_emaildest.Endereco);
            CEP cep  = new CEP(notaFiscalEstornar.ntf_cepdest.CodigoCep);
            // espelha nota
            notaFiscalEstorno = new NotaFiscal(notaFiscalEstornar.loc_id,
                                    notaFiscalEstornar.pes_id,
                                    notaFiscalEstornar.ven_id,
                                    null,
                                    notaFiscalEstornar.ser_id,
                                    (TipoAmbiente)localConfigNota.lcn_ambienteemissao,
                                    0,
                                    DateTime.Now,
                                    DateTime.Now,
                                    DateTime.Now,
                                    ind_oper,
                                    ulutiimoNumeNota,
                                    "",
                                    (IdentificadorDestino)notaFiscalEstornar.ntf_identificadordestino,
                                    (TipoEmissao)localConfigNota.lcn_tipoemissao,
                                    notaFiscalEstornar.ntf_cnpjcpfdest,
                                    notaFiscalEstornar.ntf_idestrangeirodest,
                                    notaFiscalEstornar.ntf_nomedest,
                                    notaFiscalEstornar.ntf_logradourodest,
                                    notaFiscalEstornar.ntf_numeroenderecodest,
                                    notaFiscalEstornar.ntf_complementodest,
                                    notaFiscalEstornar.ntf_bairrodest,
                                    notaFiscalEstornar.ntf_codigoibgemundest,
                                    notaFiscalEstornar.ntf_municipiodest,
                                    notaFiscalEstornar.ntf_ufdest,
                                    cep,
                                    notaFiscalEstornar.ntf_bacenpaisdest,
                                    notaFiscalEstornar.ntf_paisdest,
                                    notaFiscalEstornar.ntf_telefonedest,
                                    inscEstadual,
                                    notaFiscalEstornar.ntf_inscsuframadest,
                                    notaFiscalEstornar.ntf_inscmunicipaldest,
                                    dest_email,
                                    (ModalidadeFrete)notaFiscalEstornar.ntf_modalidadefrete,
                                    notaFiscalEstornar.ntf_infadicionalfisco,
                                    InfoEstorno,
                                    serieFiscal.ser_numero,
                                    "55",
                                    FinalidadeNfe.DevolucaoMercadoria,
                                    "",
                                    TipoNota.Devolucao,
                                    null,
                                    notaFiscal.pop_id,
                                    null,
                                    null);

            // Insert and commit come first so the database assigns ntf_id. The reference, items
            // and payment forms below all need that id.
            notaFiscalRepository.Inserir(notaFiscalEstorno);
            notaFiscalRepository.Commit();


            var notanumero =  notaFiscalEstorno.ntf_numero;
            // The series counter is saved only after the note commit succeeds, so a failed insert
            // does not use up a number.
            serieFiscal.SetSer_UltimoNumEmitido(ulutiimoNumeNota);
            serieFiscalRepository.Editar(serieFiscal);
            serieFiscalRepository.Commit();

            // Cancels commissions tied to the original note's id, not the reversal's.
            comissaoApp.cancelarComissao((long)notaFiscal.ntf_id);

            // Returns a one-element list. First() takes that entry's dfr_id, which the item copy
            // needs.
            var ntfref = IncluirNotaReferenciadaEstorno(notaFiscalEstornar.ntf_chavenfe, notaFiscalEstorno.ntf_id);

           var ndfref = ntfref.First().dfr_id;


        // Item copy receives both note ids, the operation type, location, new number, series text
        // and reference id.
        var listitens =   IncluirItensEstorno(notaFiscalEstornar.ntf_id, notaFiscalEstorno.ntf_id, ind_oper, notaFiscalEstorno.loc_id, notanumero, serie, ndfref);

           // Copies the original note's payment forms onto the reversal note.
           var formasPgto = IncluirFormaPagamentoEstorno(notaFiscalEstornar.ntf_id, notaFiscalEstorno.ntf_id);
        
            var notaFiscalAppService = new NfeAppService(null);
            // The caller's justification goes out as fiscal additional information, separate from
            // the InfoEstorno text already stored on the note.
            return notaFiscalAppService.EmitirNota(notaFiscalEstorno, listitens, formasPgto, ntfref, null, informacaoAdicionalFisco: (string)notaFiscal.justificativa);
            
            
        }

           /// <summary>
           /// Saves one reference row that links the reversal note to the original access key, with
           /// a fixed third argument of 1, and returns it as the only item of a new list.
           /// </summary>
           List<NfeCteReferenciada> IncluirNotaReferenciadaEstorno(string chaveNfeEstornar,  long codigoNotaFiscalEstorno  )
        {
            List<NfeCteReferenciada> nfeRef = new List<NfeCteReferenciada>();


            NfeCteReferenciada nfe = new NfeCteReferenciada(chaveNfeEstornar, codigoNotaFiscalEstorno, 1);
            NfeCteReferenciadaRepository nfeCteRefRepository = new NfeCteReferenciadaRepository(new MelbeTroContext());

            nfeCteRefRepository.Inserir(nfe);
            // Committed at once so dfr_id is set before the caller reads it.
            nfeCteRefRepository.Commit();

            nfeRef.Add(nfe);
            
            return nfeRef;

        }



    }
}
