/*
 * Builds the recipient (dest) and transport (transp) sections of an NF-e from a stored NotaFiscal,
 * as part of NfeAppService. Both methods create repositories over the shared _contexto to look up
 * registered people, carriers, vehicles and volumes. GetDestinatario picks the recipient's
 * identifier and taxpayer indicator from the note's own fields, and uses registered person data
 * where the note leaves the state registration empty. It then copies name, email and address.
 * GetTransporte maps the freight mode and, unless no transport is involved, fills carrier, vehicle
 * and volume from the note's stored transport record.
 */
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Entities.NFe;
using MelbeTro.Domain.Entities.NFe.Informacoes;
using MelbeTro.Domain.Entities.NFe.Informacoes.Cobranca;
using MelbeTro.Domain.Entities.NFe.Informacoes.Destinatario;
using MelbeTro.Domain.Entities.NFe.Informacoes.Transporte;
using MelbeTro.Domain.Enuns;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Domain.ValueObjects;
using MelbeTro.Helpers;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Xml.Serialization;

namespace MelbeTro.Application
{
    public partial class NfeAppService : INfeAppService
    {
        /// <summary>
        /// The identifier branch runs in order: a foreign state wins over any document, a non-empty
        /// document of 11 characters is a CPF and any other non-empty length is a CNPJ. When the
        /// state is not "EX" and the document is empty, neither an identifier nor indIEDest is set,
        /// and only name, email and address are filled.
        /// </summary>
        protected dest GetDestinatario(NotaFiscal notaFiscal)
        {
            PessoaFisicaRepository repositoryPf = new PessoaFisicaRepository(_contexto);
            PessoaJuridicaRepository repositoryPj = new PessoaJuridicaRepository(_contexto);
            PessoaFisicaInscEstadualRepository repositoryPFInscEst = new PessoaFisicaInscEstadualRepository(_contexto);

            var destinatario = new dest(_versaoServico);
            if (notaFiscal.ntf_ufdest == "EX")
            {
                destinatario.idEstrangeiro = string.IsNullOrEmpty(notaFiscal.ntf_idestrangeirodest) ? "" : notaFiscal.ntf_idestrangeirodest;
                destinatario.indIEDest = indIEDest.NaoContribuinte;
            }
            else if (string.IsNullOrEmpty(notaFiscal.ntf_cnpjcpfdest) == false)
            {
                // Only the length decides: "12345678901" goes to the CPF branch, while a 14-digit
                // CNPJ, or a document of any other length, goes to the CNPJ branch.
                if (notaFiscal.ntf_cnpjcpfdest.Length == 11)
                {
                    destinatario.CPF = notaFiscal.ntf_cnpjcpfdest;
                    destinatario.indIEDest = indIEDest.NaoContribuinte;
                    if (notaFiscal.pes_id.HasValue)
                    {
                        // A CPF recipient stays NaoContribuinte unless the registered individual
                        // is a rural producer with a state registration.
                        var pessoaFisica = repositoryPf.Buscar(pf => pf.pes_id == notaFiscal.pes_id);
                        if (pessoaFisica.pef_produtorrural)
                        {
                            // The note's own registration takes precedence. The registry is
                            // consulted only when it is empty, and if the registry has none
                            // either, the indicator stays NaoContribuinte.
                            if (string.IsNullOrEmpty(notaFiscal.ntf_iedest.NumeroInscricaoEstadual))
                            {
                                var inscrEstadual = repositoryPFInscEst.Buscar(iep => iep.pef_id == pessoaFisica.pef_id);
                                if (inscrEstadual != null && inscrEstadual.pie_inscricaoestadual != null)
                                {
                                    destinatario.indIEDest = indIEDest.ContribuinteICMS;
                                    destinatario.IE = inscrEstadual.pie_inscricaoestadual.NumeroInscricaoEstadual;
                                }
                            }
                            else
                            {
                                destinatario.indIEDest = indIEDest.ContribuinteICMS;
                                destinatario.IE = notaFiscal.ntf_iedest.NumeroInscricaoEstadual;
                            }

                        }
                    }
                }
                else
                {
                    // The registered company is looked up by the note's person id and may be null.
                    // Every later use of it is guarded by a null check.
                    var pessoaJuridica = repositoryPj.Buscar(pj => pj.pes_id == notaFiscal.pes_id);
                    if (string.IsNullOrEmpty(notaFiscal.ntf_cnpjcpfdest))
                    {
                        if (pessoaJuridica != null && pessoaJuridica.pej_cnpj.Numero != null)
                        {
                            var cnpjDest = pessoaJuridica.pej_cnpj.Numero;
                            destinatario.CNPJ = cnpjDest;
                        }
                    }
                    else
                    {
                        destinatario.CNPJ = notaFiscal.ntf_cnpjcpfdest;
                    }
                    // Only model "55" derives IE, IM and the contributor indicator. Every other
                    // model is sent as NaoContribuinte with no IE.
                    if (notaFiscal.ntf_modelo == "55")
                    {
                        // The note's registration is copied when present; otherwise the registered
                        // company's value is used, but only when it is not blank.
                        if (string.IsNullOrEmpty(notaFiscal.ntf_iedest.NumeroInscricaoEstadual))
                        {
                            if (pessoaJuridica != null && pessoaJuridica.pej_inscricaoestadual.NumeroInscricaoEstadual != null && !string.IsNullOrWhiteSpace(pessoaJuridica.pej_inscricaoestadual.NumeroInscricaoEstadual))
                            {
                                destinatario.IE = pessoaJuridica.pej_inscricaoestadual.NumeroInscricaoEstadual;
                            }
                        }
                        else
                        {
                            destinatario.IE = notaFiscal.ntf_iedest.NumeroInscricaoEstadual;
                        }
                        if (!string.IsNullOrEmpty(notaFiscal.ntf_inscmunicipaldest))
                        {
                            destinatario.IM = notaFiscal.ntf_inscmunicipaldest;
                        }
                        var pej = repositoryPj.Buscar(pj => pj.pes_id == notaFiscal.pes_id);
                        // The indicator comes from the note's registration first: "ISENTO" in any
                        // letter case gives Isento, and any other non-empty value gives
                        // ContribuinteICMS. Only when the note's value is empty does the company
                        // registry decide, with "ISENTO" giving Isento and an empty value giving
                        // NaoContribuinte.
                        if (!string.IsNullOrEmpty(notaFiscal.ntf_iedest.NumeroInscricaoEstadual))
                        {
                            if (notaFiscal.ntf_iedest.NumeroInscricaoEstadual.ToUpper() == "ISENTO")
                            {
                                destinatario.indIEDest = indIEDest.Isento;
                            }
                            else if (string.IsNullOrEmpty(notaFiscal.ntf_iedest.NumeroInscricaoEstadual))
                            {
                                destinatario.indIEDest = indIEDest.NaoContribuinte;
                            }
                            else
                            {
                                destinatario.indIEDest = indIEDest.ContribuinteICMS;
                            }
                        }
                        else if (pessoaJuridica != null && !String.IsNullOrEmpty(pessoaJuridica.pej_inscricaoestadual.NumeroInscricaoEstadual) && pessoaJuridica.pej_inscricaoestadual.NumeroInscricaoEstadual.ToUpper() == "ISENTO")
                        {
                            destinatario.indIEDest = indIEDest.Isento;
                        }
                        else if (pessoaJuridica != null && String.IsNullOrEmpty(pessoaJuridica.pej_inscricaoestadual.NumeroInscricaoEstadual))
                        {
                            destinatario.indIEDest = indIEDest.NaoContribuinte;
                        }
                        else
                        {
                            destinatario.indIEDest = indIEDest.ContribuinteICMS;
                        }
                    }
                    else
                    {
                        destinatario.indIEDest = indIEDest.NaoContribuinte;
                    }
                }
            }
            // The name is trimmed, cut to 60 characters, then trimmed again, because the cut can
            // leave a trailing space. A 65-character name keeps its first 60 characters, minus any
            // space at the end.
            destinatario.xNome = TextoHelper.RemoveEspacoInicioFinal(notaFiscal.ntf_nomedest);
            var xNome = "";
            if (destinatario.xNome.Length > 60)
            {
                xNome = destinatario.xNome.Substring(0, 60);
                destinatario.xNome = TextoHelper.RemoveEspacoInicioFinal(xNome);
            }
            // Email is sent only when the stored address is non-empty.
            if (string.IsNullOrEmpty(notaFiscal.ntf_emaildest.Endereco) == false)
                destinatario.email = notaFiscal.ntf_emaildest.Endereco;
            // A CEP of "00000000" means no address was recorded, so enderDest is left unset.
            if (notaFiscal.ntf_cepdest.CodigoCep != "00000000")
            {
                enderDest end = new enderDest();
                end.CEP = notaFiscal.ntf_cepdest.CodigoCep;
                end.cMun = notaFiscal.ntf_codigoibgemundest;
                long? fone;
                fone = null;
                // The phone is sent as a number. Any non-digit character in the stored text makes
                // long.Parse throw, so the stored value must hold digits only; an empty or null
                // phone is sent as null.
                if ((notaFiscal.ntf_telefonedest != "") && (notaFiscal.ntf_telefonedest != null))
                {
                    fone = long.Parse(notaFiscal.ntf_telefonedest);
                }
                end.fone = fone;
                // A missing street number is sent as "SN" rather than an empty string.
                end.nro = TextoHelper.RemoveEspacoInicioFinal(string.IsNullOrEmpty(notaFiscal.ntf_numeroenderecodest) ? "SN" : notaFiscal.ntf_numeroenderecodest);
                end.UF = notaFiscal.ntf_ufdest;
                end.xBairro = notaFiscal.ntf_bairrodest;
                end.xCpl = notaFiscal.ntf_complementodest;
                end.xLgr = notaFiscal.ntf_logradourodest;
                end.xMun = notaFiscal.ntf_municipiodest;
                // For the EX state the country comes from the stored country fields of the
                // foreign recipient.
                if (notaFiscal.ntf_ufdest == "EX")
                {
                    end.xPais = notaFiscal.ntf_paisdest;
                    end.cPais = notaFiscal.ntf_bacenpaisdest;
                }
                else
                {
                    end.xPais = notaFiscal.ntf_paisdest;
                    end.cPais = notaFiscal.ntf_bacenpaisdest;
                }
                destinatario.enderDest = end;
            }
            return destinatario;
        }
        /// <summary>
        /// Only modFrete is always set. The carrier, vehicle and volume parts exist only when the
        /// mode involves transport and a transport record is stored for the note, except for the
        /// own-vehicle case below.
        /// </summary>
        protected transp GetTransporte(NotaFiscal notaFiscal)
        {
            var transporteNfe = new transp();
            // The stored freight code is cast straight to the enum, so its numeric values must
            // match ModalidadeFrete.
            transporteNfe.modFrete = (ModalidadeFrete)notaFiscal.ntf_modalidadefrete;
            // With no transport occurrence, the section carries just the mode and no repository is
            // queried.
            if (transporteNfe.modFrete != ModalidadeFrete.SemOcorrenciaTransporte)
            {
                var repoNTrasporte = new NfTransporteRepository(_contexto);
                var transporte = repoNTrasporte.Buscar(nt => nt.ntf_id == notaFiscal.ntf_id);

                // For own-vehicle freight, by either sender or recipient, with no stored transport
                // record, the carrier is named "O MESMO". For other modes without a record,
                // transporta stays null.
                if ((transporteNfe.modFrete == ModalidadeFrete.ProprioPorContaDoDestinatario ||
                            transporteNfe.modFrete == ModalidadeFrete.ProprioPorContaDoEmitente) && (transporte == null))
                {
                    transporteNfe.transporta = new transporta { xNome = "O MESMO" };

                }
                else if (transporte != null)
                {
                    var transpAppService = new TransportadorAppService(_contexto);
                    var localAppService = new LocalAppService(null);
                    // Carrier details come from the company that owns the note's location, found
                    // by the carrier id in the stored transport record.
                    var infoTransportador = transpAppService.ListaTransportadorCodigo(localAppService.RetornaEmpresaId(notaFiscal.loc_id), transporte.trn_id);

                    transporteNfe.transporta = new transporta();
                    // A carrier with a CNPJ is sent as a company; otherwise its CPF is used, so
                    // only one of the two identifiers is filled.
                    if (!string.IsNullOrEmpty(infoTransportador.pej_cnpj))
                    {
                        transporteNfe.transporta.CNPJ = infoTransportador.pej_cnpj;
                    }
                    else
                    {
                        transporteNfe.transporta.CPF = infoTransportador.pef_cpf;
                    }
                    if (!string.IsNullOrEmpty(infoTransportador.pej_inscricaoestadual))
                    {
                        transporteNfe.transporta.IE = infoTransportador.pej_inscricaoestadual;
                    }
                    transporteNfe.transporta.UF = infoTransportador.est_sigla;
                    transporteNfe.transporta.xEnder = infoTransportador.log_logradouro;
                    transporteNfe.transporta.xMun = infoTransportador.cid_descricao;
                    transporteNfe.transporta.xNome = infoTransportador.pes_nome;
                    // The vehicle is added only when the transport record links one and the lookup
                    // finds it. Its state is upper-cased, and RNTC is sent only when non-empty.
                    if (transporte.trv_id.HasValue)
                    {
                        var repoVeiculo = new TransportadorVeiculoRepository(_contexto);
                        var transporteVeiculo = repoVeiculo.BuscarPorId(transporte.trv_id.Value);

                        if (transporteVeiculo != null)
                        {
                            transporteNfe.veicTransp = new veicTransp();
                            transporteNfe.veicTransp.placa = transporteVeiculo.trv_placa;
                            if (string.IsNullOrEmpty(transporteVeiculo.trv_rntc) == false)
                                transporteNfe.veicTransp.RNTC = transporteVeiculo.trv_rntc;
                            transporteNfe.veicTransp.UF = transporteVeiculo.trv_uf.ToUpper();
                        }
                    }
                    var repoVol = new NfTransporteVolumeRepository(_contexto);
                    // At most one volume record is read for the transport record, so vol is either
                    // null or a list of exactly one entry.
                    var transporteNfeVolume = repoVol.Buscar(tv => tv.nft_id == transporte.nft_id);
                    if (transporteNfeVolume != null)
                    {
                        transporteNfe.vol = new List<vol>();
                        var vol = new vol();
                        // Only the brand is trimmed. The species is sent only when non-empty, and
                        // the other volume fields are copied as stored.
                        vol.marca = TextoHelper.RemoveEspacoInicioFinal(transporteNfeVolume.nvl_marcavolume);
                        if (string.IsNullOrEmpty(transporteNfeVolume.nvl_especievolume) == false)
                            vol.esp = transporteNfeVolume.nvl_especievolume;
                        vol.nVol = transporteNfeVolume.nvl_numeracaovolume;
                        vol.pesoB = transporteNfeVolume.nvl_pesobruto;
                        vol.pesoL = transporteNfeVolume.nvl_pesoliquido;
                        vol.qVol = transporteNfeVolume.nvl_qtdevolumes;
                        transporteNfe.vol.Add(vol);
                    }
                }
            }
            return transporteNfe;
        }
    }
}
