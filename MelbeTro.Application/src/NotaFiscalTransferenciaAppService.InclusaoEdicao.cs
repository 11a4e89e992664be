/*
 * Creates and updates transfer invoices between two branches and issues them as electronic
 * invoices. Incluir saves a bare invoice header through its own context, writes the new ntf_id
 * back onto the dynamic input, and passes that input to Editar. Editar does the rest inside one
 * unit of work. It reloads the header, assigns the series and next number, derives the destination
 * type, copies the recipient branch data, and upserts the transfer link row. It then replaces the
 * items and emits the invoice when a series is given. Once the invoice is authorized it books
 * stock exits and raises a notification. Any exception rolls the unit of work back and rethrows.
 */
using MelbeTro.Agents;
using MelbeTro.Data.Repositories;
using MelbeTro.Data.UoW;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Enuns;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Domain.ValueObjects;
using System;
using System.Collections.Generic;


namespace MelbeTro.Application
{
    public partial class NotaFiscalTransferenciaAppService : INotaFiscalTransferenciaAppService
    {
        /// <summary>
        /// Saves the header of a new transfer invoice, still without series and number, and hands on to Editar with
        /// its ntf_id, which fills in the series and number, the receiving branch and the items, and issues it.
        /// </summary>
        public NotaFiscal Incluir(dynamic notaFiscalTransferencia, long codigoLocal)
        {
            // A null configuration means the branch cannot issue NFe, so the call throws before
            // any row is written.
            var configLocal = new LocalConfigNfeAppService(new Data.Context.MelbeTroContext()).RetornaConfiguracaoNfe(codigoLocal);
            if (configLocal == null)
            {
                throw new Exception("Não existe configurações para emissão de NFe para esse local");
            }
            var repNotaFiscal = new NotaFiscalRepository(new Data.Context.MelbeTroContext());
            // Only the environment and emission type come from the branch configuration; the
            // recipient fields are blank placeholders, and series and number are null until Editar
            // fills them.
            var notaFiscal = new NotaFiscal(codigoLocal, null, null, null, null, (TipoAmbiente)configLocal.lcn_ambienteemissao, 0, DateTime.Now, DateTime.Now, DateTime.Now, TipoNFe.tnSaida, 0, "",
                IdentificadorDestino.OperacaoInterna, (TipoEmissao)configLocal.lcn_tipoemissao, "", "", "", "", "", "", "", 0, "", "", new CEP(""), null, "", "", new InscricaoEstadual("", ""), "", "", new Email(""),
                ModalidadeFrete.SemOcorrenciaTransporte, "", "", 0, "55", FinalidadeNfe.NFeNormal, "", TipoNota.Transferencia, null, null, null, null);
            repNotaFiscal.Inserir(notaFiscal);
            repNotaFiscal.Salvar();
            // Editar finds the row through this id, so it must be set on the input before the
            // hand-off.
            notaFiscalTransferencia.ntf_id = notaFiscal.ntf_id;
            return Editar(notaFiscalTransferencia, codigoLocal);
        }

        /// <summary>
        /// Expects a dynamic input carrying ntf_id, ntf_dataemissao, transporte, dadosContribuinte,
        /// a recipient under dadosDestinatario.loc_id and an optional serieFiscal; a missing member
        /// or a failed cast throws and triggers the rollback below.
        /// </summary>
        public NotaFiscal Editar(dynamic notaFiscalTransferencia, long codigoLocal)
        {
            // Every repository and service below is built on unitOfWork.contexto, so the single
            // Commit or Rollback at the end covers all of their changes.
            using (UnitOfWork unitOfWork = new UnitOfWork())
            {
                try
                {
                    var repNotaFiscalTransferencia = new NotaFiscalTransferenciaRepository(unitOfWork.contexto);
                    var repSerieFiscal = new SerieFiscalRepository(unitOfWork.contexto);
                    var repNotaFiscal = new NotaFiscalRepository(unitOfWork.contexto);
                    var configLocal = new LocalConfigNfeAppService(unitOfWork.contexto).RetornaConfiguracaoNfe(codigoLocal);
                    if (configLocal == null)
                    {
                        throw new Exception("Não existe configurações para emissão de NFe para esse local");
                    }
                    long localOrigem = (long)notaFiscalTransferencia.dadosContribuinte.loc_id;

                    NotaFiscal notaFiscal = repNotaFiscal.BuscarPorId((long)notaFiscalTransferencia.ntf_id);
                    notaFiscal.SetNtf_ambiente(configLocal.lcn_ambienteemissao);
                    notaFiscal.SetNtf_tipoEmissao(configLocal.lcn_tipoemissao);
                    // Each edit resets the status to EmDigitacao before emission is attempted
                    // again.
                    notaFiscal.SetNtf_status((int)StatusNFe.EmDigitacao);
                    notaFiscal.SetNtf_dataEmissao((DateTime)notaFiscalTransferencia.ntf_dataemissao);
                    string serie = string.Empty;
                    // The number is taken only when a series is supplied and differs from the
                    // stored one, so re-editing with the same series keeps the number already
                    // given. When this block is skipped, serie stays empty, and the stock exits
                    // further down receive an empty series.
                    if (notaFiscalTransferencia.serieFiscal != null && notaFiscal.ser_id != (long)notaFiscalTransferencia.serieFiscal.ser_id)
                    {
                        notaFiscal.SetSer_id((long)notaFiscalTransferencia.serieFiscal.ser_id);
                        var serieFiscalAtual = repSerieFiscal.BuscarPorId((long)notaFiscalTransferencia.serieFiscal.ser_id);
                        // The next number is the last issued number plus one, or 1 if none was
                        // ever issued. For example, a last issued number of 41 gives the invoice
                        // number 42, and 42 is written back to the series as its new last number.
                        var ultimoNumeroEmitido = serieFiscalAtual.ser_ultimonumemitido.HasValue ? serieFiscalAtual.ser_ultimonumemitido.Value + 1 : 1;
                        serie = serieFiscalAtual.ser_serie;
                        notaFiscal.SetNtf_numero(ultimoNumeroEmitido);
                        notaFiscal.SetNtf_serie((int)notaFiscalTransferencia.serieFiscal.ser_numero);
                        notaFiscal.SetNtf_modelo(serieFiscalAtual.mdf_id);
                        serieFiscalAtual.SetSer_UltimoNumEmitido(ultimoNumeroEmitido);
                        repSerieFiscal.Editar(serieFiscalAtual);
                    }
                    int? identificadorDestino;
                    // A recipient country code of "1058" in the same state as the sender gives 1.
                    // The same code in a different state gives 2. Any other code gives 3.
                    if ((string)notaFiscalTransferencia.dadosDestinatario.loc_id.endereco.pse_codigobacen == "1058")
                    {
                        if ((string)notaFiscalTransferencia.dadosDestinatario.loc_id.endereco.est_sigla == (string)notaFiscalTransferencia.dadosContribuinte.est_sigla)
                        {
                            identificadorDestino = 1;//interno
                        }
                        else
                        {
                            identificadorDestino = 2;//interestadual                           
                        }
                    }
                    else
                    {
                        identificadorDestino = 3; //exterior

                    }
                    notaFiscal.SetNtf_identificadorDestino((int)identificadorDestino);
                    notaFiscal.SetNtf_modalidadefrete((int)notaFiscalTransferencia.transporte.ntf_modalidadefrete);
                    notaFiscal.SetNtf_cnpjCpfDest((string)notaFiscalTransferencia.dadosDestinatario.loc_id.loc_cnpj.numero);
                    notaFiscal.SetNtf_nomedDest((string)notaFiscalTransferencia.dadosDestinatario.loc_id.loc_descricao);
                    notaFiscal.SetNtf_logradouroDest((string)notaFiscalTransferencia.dadosDestinatario.loc_id.endereco.log_logradouro);
                    notaFiscal.SetNtf_numeroEnderecoDest((string)notaFiscalTransferencia.dadosDestinatario.loc_id.loc_numeroestabelecimento);
                    notaFiscal.SetNtf_complementoDest((string)notaFiscalTransferencia.dadosDestinatario.loc_id.loc_complemento);
                    notaFiscal.SetNtf_bairroDest((string)notaFiscalTransferencia.dadosDestinatario.loc_id.endereco.bai_nome);
                    notaFiscal.SetNtf_codigoIbgeMundest((int)notaFiscalTransferencia.dadosDestinatario.loc_id.endereco.cid_ibge);
                    notaFiscal.SetNtf_municipioDest((string)notaFiscalTransferencia.dadosDestinatario.loc_id.endereco.cid_descricao);
                    notaFiscal.SetNtf_ufDest((string)notaFiscalTransferencia.dadosDestinatario.loc_id.endereco.est_sigla);
                    notaFiscal.SetNtf_cepDest(new CEP((string)notaFiscalTransferencia.dadosDestinatario.loc_id.endereco.cep_cep));
                    // The country code string is parsed again here as an integer; a non-numeric
                    // value throws and rolls the whole edit back.
                    notaFiscal.SetNtf_bacenPaisDest(Convert.ToInt32((string)notaFiscalTransferencia.dadosDestinatario.loc_id.endereco.pse_codigobacen));
                    notaFiscal.SetNtf_paisDest((string)notaFiscalTransferencia.dadosDestinatario.loc_id.endereco.pse_nome);
                    notaFiscal.SetNtf_telefoneDest((string)notaFiscalTransferencia.dadosDestinatario.loc_id.loc_telefone);
                    notaFiscal.SetNtf_inscMunicipaldDest((string)notaFiscalTransferencia.dadosDestinatario.loc_id.loc_inscricaomunicipal);
                    var ie = new InscricaoEstadual((string)notaFiscalTransferencia.dadosDestinatario.loc_id.loc_inscricaoestadual.numeroInscricaoEstadual, (string)notaFiscalTransferencia.dadosDestinatario.loc_id.endereco.est_sigla);
                    notaFiscal.SetNtf_ieDest(ie);
                    // The email defaults to an empty Email and is replaced only when the recipient
                    // has a non-empty address.
                    var email = new Email("");
                    if (!string.IsNullOrEmpty((string)notaFiscalTransferencia.dadosDestinatario.loc_id.loc_email.endereco))
                    {
                        email = new Email((string)notaFiscalTransferencia.dadosDestinatario.loc_id.loc_email.endereco);
                    }
                    notaFiscal.SetNtf_emailDest(email);
                    // The invoice and the series change are saved at this point, but they still
                    // become final only at Commit.
                    repNotaFiscal.Editar(notaFiscal);
                    repNotaFiscal.Salvar();
                    repSerieFiscal.Salvar();
                    // The transfer link is upserted by ntf_id. An existing row gets the current
                    // recipient branch and status 0. A new row gets the default transfer type and
                    // a null last argument.
                    var notaFiscalTransferenciaAtual = repNotaFiscalTransferencia.Buscar(nft => nft.ntf_id == notaFiscal.ntf_id);
                    if (notaFiscalTransferenciaAtual != null)
                    {
                        notaFiscalTransferenciaAtual.SetLoc_id((long)notaFiscalTransferencia.dadosDestinatario.loc_id.loc_id);
                        notaFiscalTransferenciaAtual.SetNft_status(0);
                        repNotaFiscalTransferencia.Editar(notaFiscalTransferenciaAtual);
                    }
                    else
                    {
                        var nfTransferencia = new NotaFiscalTransferencia(notaFiscal.ntf_id, (long)notaFiscalTransferencia.dadosDestinatario.loc_id.loc_id, default(MelbeTro.Domain.Enuns.TipoNotaFiscalTransferencia), null);
                        repNotaFiscalTransferencia.Inserir(nfTransferencia);
                        // The new row is kept in this variable so the notification at the end can
                        // read its recipient branch.
                        notaFiscalTransferenciaAtual = nfTransferencia;
                    }
                    repNotaFiscalTransferencia.Salvar();
                    NotaFiscalTransferenciaAppService notaFiscalTransferenciaAppService = new NotaFiscalTransferenciaAppService(unitOfWork.contexto);
                    // The stored items are deleted first and then rebuilt from the input, so an
                    // edit replaces the item list rather than merging into it.
                    notaFiscalTransferenciaAppService.DeletarItensNotaFiscalTransferencia(notaFiscal.ntf_id);
                    List<NotaFiscalItem> itens = notaFiscalTransferenciaAppService.IncluirItensNotaFiscalTransferencia(notaFiscalTransferencia);
                    // No payment forms or referenced documents are sent for a transfer; both lists
                    // stay empty.
                    List<NotaFiscalFormaPgto> lstPagamentos = new List<NotaFiscalFormaPgto>();
                    List<NfeCteReferenciada> lstNfReferenciadas = new List<NfeCteReferenciada>();

                    // Without a series the invoice is not emitted and stays EmDigitacao with its
                    // items saved.
                    if (notaFiscalTransferencia.serieFiscal != null)
                    {
                        NfeAppService EmitirNfe = new NfeAppService(unitOfWork.contexto);
                        EmitirNfe.EmitirNota(notaFiscal, itens, lstPagamentos, lstNfReferenciadas, null, null);
                    }

                    repNotaFiscal = new NotaFiscalRepository(unitOfWork.contexto);
                    // The invoice is reloaded to read the status that EmitirNota left behind;
                    // stock moves and the notification happen only when that status is Autorizada.
                    notaFiscal = repNotaFiscal.BuscarPorId(notaFiscal.ntf_id);
                    if (notaFiscal.ntf_status == (int)StatusNFe.Autorizada)
                    {
                        var repNotaFiscalItemRepository = new NotaFiscalItemRepository(unitOfWork.contexto);
                        foreach (var item in itens)
                        {
                            EstoqueAppService estoqueAppService = new EstoqueAppService(unitOfWork.contexto);
                            ProdutoEstoque produtoEstoque = null;
                            var repEstoque = new ProdutoEstoqueRepository(unitOfWork.contexto);
  
                            // For each item, a stock exit is booked at the sender branch with the
                            // item's quantity, the invoice number and the series captured above.
                            produtoEstoque = estoqueAppService.IncluirRegistroSaida(notaFiscal.loc_id, (long)item.pro_id, item.nfi_qtde, null, null, notaFiscal.ntf_numero, serie, item.prg_id);

                            // The stock record id returned for the exit is stored on the matching
                            // invoice item and saved item by item.
                            var notaFiscalItemAtual = repNotaFiscalItemRepository.BuscarPorId((int)item.nfi_id);
                            notaFiscalItemAtual.SetPre_Id(produtoEstoque.pre_id);
                            repNotaFiscalItemRepository.Editar(notaFiscalItemAtual);
                            repNotaFiscalItemRepository.Salvar();
                        }
                        // The notification goes from the sender branch to the recipient branch
                        // held by the transfer link row.
                        notaFiscalTransferenciaAppService.GerarNotificacaoNotaTransferencia(notaFiscal.loc_id, notaFiscalTransferenciaAtual.loc_id);
                    }
                    // The single commit comes after emission and stock booking, so a failure in
                    // any earlier step leaves nothing committed by this unit of work.
                    unitOfWork.Commit();

                    return notaFiscal;
                }
                catch (Exception ex)
                {
                    // Rollback covers only this unit of work. A header inserted by Incluir was
                    // saved through a separate context and is not part of it.
                    unitOfWork.Rollback();
                    throw ex;
                }
            }
        }
    }
}
