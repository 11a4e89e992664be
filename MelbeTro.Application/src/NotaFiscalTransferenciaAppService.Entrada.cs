/*
 * Creates and saves an inbound transfer invoice that mirrors an existing outbound one, then builds
 * its items from the outbound items. The outbound invoice is loaded first, and its local and
 * address supply the emitter data, destination identifier, series and copied tax fields for the
 * new NotaFiscal. That invoice is inserted and committed before the matching transfer row is
 * updated, because both that row and the items need the new ntf_id. The items travel as a nested
 * ExpandoObject to IncluirItensNotaFiscalTransferenciaEntrada, and a transfer notification is
 * removed at the end. Three repositories share one MelbeTroContext, while the series and CFOP
 * lookups each use their own context.
 */
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Enuns;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Domain.ValueObjects;
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq.Expressions;
using Newtonsoft.Json.Linq;

namespace MelbeTro.Application
{
    public partial class NotaFiscalTransferenciaAppService : INotaFiscalTransferenciaAppService
    {
        /// <summary>
        /// codigoNotaFiscal is the outbound invoice's id, and codigoLocal is the local stored on
        /// the new invoice. Each lookup result is dereferenced without a null check, so a missing
        /// row throws on first member access.
        /// </summary>
        public NotaFiscal IncluirEntrada(long codigoLocal, long codigoNotaFiscal, long? codigoSerie = null)
        {
            // These three repositories share this context, so the insert, the transfer-row edit
            // and the item query all go through it.
            var _context = new MelbeTroContext();
            var _notaFiscalRepository = new NotaFiscalRepository(_context);
            var _notaFiscalItemRepository = new NotaFiscalItemRepository(_context);
            var _notaFiscalTransferenciaRepository = new NotaFiscalTransferenciaRepository(_context);

            var _notaFiscalSaida = _notaFiscalRepository.BuscarPorId(codigoNotaFiscal);

            var _localAppService = new LocalAppService(null);
            // local is the outbound invoice's local, not codigoLocal, and it fills the emitter
            // fields of the new invoice.
            var local = _localAppService.BuscarLocal(_notaFiscalSaida.loc_id);

            var _logradouroCidadeAppService = new LogradouroCidadeAppService(null);
            var logradouroCidade = _logradouroCidadeAppService.BuscarLogradouroCidade(local.lcd_id, 0);

            // This repository gets its own MelbeTroContext rather than _context, so its reads are
            // outside the unit of work that inserts the invoice.
            CorrelacaoCFOPRepository correlacaoCFOPRepository = new CorrelacaoCFOPRepository(new MelbeTroContext());

            int identificadorDestino;

            // Compared as a string. When the code is "1058", the result is 1 if the address state
            // equals the outbound ntf_ufdest and 2 if not. Any other code gives 3.
            if (logradouroCidade.pse_codigobacen == "1058")
            {
                if (logradouroCidade.est_sigla != _notaFiscalSaida.ntf_ufdest)
                {
                    identificadorDestino = 2;
                }
                else
                {
                    identificadorDestino = 1;
                }
            }
            else
                identificadorDestino = 3;

            long notaFiscalSerie;
            string serieNf = "";
            int numeracaoSerie = 0;


            // With a series id, the series string comes from the outbound invoice and
            // numeracaoSerie from the loaded SerieFiscal. Without one, serieNf is "55" and
            // numeracaoSerie stays 0. The invoice number is the outbound ntf_numero either way.
            if (codigoSerie != null)
            {
                var idSerie = Convert.ToInt64(codigoSerie ?? 0);
                SerieFiscalRepository serieFiscalRepository = new SerieFiscalRepository(new MelbeTroContext());
                // A missing series makes the member reads that follow throw.
                SerieFiscal serieFiscal = serieFiscalRepository.BuscarPorId(idSerie);
                serieNf = _notaFiscalSaida.ntf_serie.ToString();
                var serieEletronica = serieFiscal.ser_serie;
                notaFiscalSerie = _notaFiscalSaida.ntf_numero;
                numeracaoSerie = serieFiscal.ser_numero;

            }
            else
            {
                serieNf = "55";
                notaFiscalSerie = _notaFiscalSaida.ntf_numero;
            }

            // The state registration is paired with the sender address's state, not with the
            // receiving local's state.
            var inscricaoEstadualEmpresa = new InscricaoEstadual(local.loc_inscricaoestadual.NumeroInscricaoEstadual, logradouroCidade.est_sigla);
            var emailEmpresa = new Email(local.loc_email.Endereco);
            var cepEmpresa = new CEP(logradouroCidade.cep_cep);

            // Arguments are positional, so their order must match the constructor. All three
            // timestamps are the current time, and the access key, protocol, environment and
            // emission type are copied from the outbound invoice. cid_ibge.Value throws if the
            // city has no IBGE code, and Convert.ToInt32 throws if the country code is not
            // numeric.
            var novaNotaFiscal = new NotaFiscal(codigoLocal,
                                                null,
                                                null,
                                                null,
                                                codigoSerie,
                                                (TipoAmbiente)_notaFiscalSaida.ntf_ambiente,
                                                1,
                                                System.DateTime.Now,
                                                System.DateTime.Now,
                                                System.DateTime.Now,
                                                TipoNFe.tnEntrada,
                                                notaFiscalSerie,
                                                _notaFiscalSaida.ntf_chavenfe,
                                                 (IdentificadorDestino)identificadorDestino,
                                                 (TipoEmissao)_notaFiscalSaida.ntf_tipoemissao,
                                                 local.loc_cnpj.Numero,
                                                 "",
                                                 local.loc_descricao,
                                                 logradouroCidade.log_logradouro,
                                                 local.loc_numeroestabelecimento,
                                                 local.loc_complemento,
                                                 logradouroCidade.bai_nome,
                                                 logradouroCidade.cid_ibge.Value,
                                                 logradouroCidade.cid_descricao,
                                                 logradouroCidade.est_sigla,
                                                 cepEmpresa,
                                                 Convert.ToInt32(logradouroCidade.pse_codigobacen),
                                                 logradouroCidade.pse_nome,
                                                 local.loc_telefone,
                                                 inscricaoEstadualEmpresa,
                                                 "",
                                                 local.loc_inscricaomunicipal,
                                                 emailEmpresa,
                                                 (ModalidadeFrete)_notaFiscalSaida.ntf_modalidadefrete,
                                                 _notaFiscalSaida.ntf_infcomplementar,
                                                 "", //mandar em branco mesmo.
                                                 numeracaoSerie,
                                                 "55",
                                                 FinalidadeNfe.NFeNormal,
                                                 _notaFiscalSaida.ntf_protocolonfe,
                                                 TipoNota.Transferencia,
                                                 null,
                                                 null,
                                                 null,
                                                 null,
                                                 false,
                                                 _notaFiscalSaida.ntf_docfiscal,
                                                 _notaFiscalSaida.ntf_precoutilizado,
                                                 null,
                                                 null,
                                                 IndicadorPresenca.NaoAplica,
                                                 ConsumidorFinal.cfConsumidorFinal
                                                );

            // Committing here gives the transfer link and the item header the new ntf_id they
            // read.
            _notaFiscalRepository.Inserir(novaNotaFiscal);
            _notaFiscalRepository.Commit();

            // The transfer row is found by the outbound invoice id, set to status 1 and linked to
            // the new invoice. If no row matches, the call throws after the new invoice is already
            // committed.
            var notaFiscalTransferencia = _notaFiscalTransferenciaRepository.Buscar(nft => nft.ntf_id == codigoNotaFiscal);
            notaFiscalTransferencia.SetNft_status(1);
            notaFiscalTransferencia.SetNft_entrada(novaNotaFiscal.ntf_id);
            _notaFiscalTransferenciaRepository.Editar(notaFiscalTransferencia);
            _notaFiscalTransferenciaRepository.Commit();

            ///ITENS NOTA FISCAL/////////////

            dynamic dynNotaFiscal = new ExpandoObject();
            // This dynamic header is what IncluirItensNotaFiscalTransferenciaEntrada receives, so
            // its property names are the contract with that method.
            dynNotaFiscal.ntf_id = novaNotaFiscal.ntf_id;
            dynNotaFiscal.loc_id = codigoLocal;
            dynNotaFiscal.ntf_numero = notaFiscalSerie;
            dynNotaFiscal.ntf_serie = serieNf;

            var listaItemNotaFiscal = new List<dynamic>();

            // One dynamic entry is built per outbound item. nfi_idSaida keeps the outbound item
            // id, while quantities, prices and charges are copied unchanged.
            foreach (var item in _notaFiscalItemRepository.Consultar(nfi => nfi.ntf_id == codigoNotaFiscal))
            {
                dynamic listaItem = new ExpandoObject();

                listaItem.nfi_idSaida = item.nfi_id;
                listaItem.pro_id = item.pro_id;
                listaItem.nfi_numeroitem = item.nfi_numeroitem;
                listaItem.nfi_qtde = item.nfi_qtde;
                listaItem.nfi_valorunitario = item.nfi_valorunitario;
                // Each outbound CFOP is mapped to its inbound CFOP through a correlation row with
                // crr_tiponota 1, one query per item. If no row matches, reading cfop_entrada
                // throws.
                var correlacaoCFOP = correlacaoCFOPRepository.Buscar(co => co.crr_tiponota == 1 && co.cfop_saida == item.nfi_cfop.CodigoCfop);
                listaItem.nfi_cfop = correlacaoCFOP.cfop_entrada;
                listaItem.prg_id = item.prg_id;
                listaItem.ump_id = item.nfi_unidademedida;
                listaItem.pro_ean = item.nfi_ean;
                listaItem.nfi_valordesconto = item.nfi_valordesconto;
                listaItem.nfi_valorfrete = item.nfi_valorfrete;
                listaItem.nfi_valoroutros = item.nfi_valoroutros;
                listaItem.nfi_valorseguro = item.nfi_valorseguro;
                listaItem.nfi_itempedidocompra = item.nfi_itempedidocompra;
                listaItem.nfi_informacaoadicional = item.nfi_informacaoadicional;

                // The ICMS id is nested, so the consumer reads it as icm_id.icm_id.
                dynamic itemIcms = new ExpandoObject();
                itemIcms.icm_id = item.icm_id;
                listaItem.icm_id = itemIcms;

                listaItemNotaFiscal.Add(listaItem);
            }

            dynNotaFiscal.listaItemNotaFiscal = listaItemNotaFiscal;

            dynamic localNotaFiscal = new ExpandoObject();

            // The tax regime and fiscal classification come from the company that owns the sending
            // local.
            EmpresaAppService _empresaAppService = new EmpresaAppService(null);
            var empresa = _empresaAppService.BuscarEmpresa(local.emp_id);
            localNotaFiscal.emp_regimetributario = empresa.emp_regimetributario;
            localNotaFiscal.emp_enquadramentofiscal = empresa.emp_enquadramentofiscal;

            // localRecebedor is the receiving branch (codigoLocal). Its address gives the destination
            // state, while the contributor state stays the sender's.
            var localRecebedor = _localAppService.BuscarLocal(codigoLocal);
            localNotaFiscal.est_sigla = logradouroCidade.est_sigla;

            dynNotaFiscal.dadosContribuinte = localNotaFiscal;

            dynamic localDestino = new ExpandoObject();
            dynamic destino = new ExpandoObject();
            // The recipient id is the sending local's id, nested as loc_id.loc_id. Only the
            // recipient's state comes from the receiving local's address.
            destino.loc_id = local.loc_id;

            dynamic enderecoDestino = new ExpandoObject();
            // The receiving local's address is looked up the same way as the sender's, and only
            // its state is used.
            var logradouroDestino = _logradouroCidadeAppService.BuscarLogradouroCidade(localRecebedor.lcd_id, 0);

            enderecoDestino.est_sigla = logradouroDestino.est_sigla;

            destino.endereco = enderecoDestino;
            localDestino.loc_id = destino;

            dynNotaFiscal.dadosDestinatario = localDestino;

            // The header, contributor and recipient objects must all be attached before this call.
            List<NotaFiscalItem> itens = IncluirItensNotaFiscalTransferenciaEntrada(dynNotaFiscal);

            var listaFormaPagamento = new List<NotaFiscalFormaPgto>();
            var listaReferenciados = new List<NfeCteReferenciada>();

            // Called with the outbound local, the transfer row's local and the outbound emission
            // date, after the items have been built.
            ExcluirNotificacaoNotaTransferencia(_notaFiscalSaida.loc_id, notaFiscalTransferencia.loc_id, _notaFiscalSaida.ntf_dataemissao);

            // The returned entity is the one inserted above, with the ntf_id that was assigned to
            // it.
            return novaNotaFiscal;
        }
    }
}
