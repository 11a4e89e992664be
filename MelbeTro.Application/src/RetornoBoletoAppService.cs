/*
 * Reads bank return files for boleto slips, turns each detail into a RetornoBoletoDTO row, and
 * updates the matching instalment's status along the way. LerRetorno decodes each Base64 input and
 * takes the bank code from the header. That bank's stored layout then picks a BoletoNet parser:
 * CNAB 240, CNAB 400 or CRB_643. For each parsed detail it finds the slip by nosso número and
 * follows it through ParcelaBoleto to the instalment, its account, fiscal note and series. It then
 * marks the instalment settled or open by comparing the amount paid with the face value. All
 * repositories in one call share a single MelbeTroContext, and rows go into one list that is
 * returned at the end.
 */
using BoletoNet;
using BoletoNet.Arquivo;
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Enuns;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Helpers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace MelbeTro.Application
{
    public class RetornoBoletoAppService : IRetornoBoletoAppService
    {
        /// <summary>
        /// Instance fields that are reassigned for every file of the matching layout, so after a
        /// call they hold the last CNAB 400 and CNAB 240 files parsed.
        /// </summary>
        BoletoNet.ArquivoRetornoCNAB400 arquivoRetornoCNAB400;
        BoletoNet.ArquivoRetornoCNAB240 arquivoRetornoCNAB240;
        /// <summary>
        /// Each element of dadosBoleto is one whole return file as Base64 text. Instalment statuses
        /// are written while the files are read, not when the result is enumerated. The returned
        /// query wraps an in-memory list that is already complete, so enumerating it again does not
        /// repeat the updates.
        /// </summary>
        public IQueryable<RetornoBoletoDTO> LerRetorno(dynamic dadosBoleto)
        {
            // A single context is created per call and handed to every repository below, so all
            // lookups in one call go through the same context.
            var context = new MelbeTroContext();
            var parcelaRepository = new ParcelaRepository(context);
            var parcelaBoletoRepository = new ParcelaBoletoRepository(context);
            var contaPagarReceberRepository = new ContaPagarReceberRepository(context);
            var bancoRepository = new BancoRepository(context);
            var boletoRepository = new BoletoRepository(context);
            var notaFiscalRepository = new NotaFiscalRepository(context);
            var serieFiscalRepository = new SerieFiscalRepository(context);
            var motivoRetornoRepository = new MotivoRetornoRepository(context);
            var grupoRetornoRemessaRepository = new GrupoRetornoRemessaRepository(context);
            // Collects rows from every file in the input, so the result can mix rows from several
            // banks and layouts.
            var lista = new List<RetornoBoletoDTO>();
            foreach (var retorno in dadosBoleto)
            {
                // Convert.ToString turns the dynamic element into text before decoding. The
                // decoded text is later re-encoded as UTF-8 bytes for the BoletoNet parsers.
                string decodificado = Base64Helper.DecodeFrom64(Convert.ToString(retorno));
                // The first three characters of a CNAB 240 file are the bank code, for example "001"
                // for a file from bank 001; a CNAB 400 file starts with "02RETORNO" and has the code
                // in positions 77 to 79 of its header. The same string keys the bank table and, as
                // an integer, builds the BoletoNet.Banco.
                var codigoBanco = decodificado.StartsWith("02RETORNO") ? decodificado.Substring(76, 3) : decodificado.Substring(0, 3);
                // The bank row is looked up by the three-character code, for example "001", and
                // must exist. The parser is chosen from its ban_padraoarquivoremessa, not from the
                // file's own layout.
                var dadosBanco = bancoRepository.BuscarPorId(codigoBanco);
                var retornoBoletoDTO = new RetornoBoletoDTO();

                // The stored number is cast to PadraoArquivoRemessa. Any value other than the
                // three handled layouts reaches default, and that file adds no rows.
                switch ((PadraoArquivoRemessa)dadosBanco.ban_padraoarquivoremessa)
                {
                    case PadraoArquivoRemessa.CNAB_240:
                        arquivoRetornoCNAB240 = new ArquivoRetornoCNAB240();
                        BoletoNet.DetalheRetornoCNAB240 detalheRetornoCNAB240 = new DetalheRetornoCNAB240();
                        using (var msRet = new MemoryStream(Encoding.UTF8.GetBytes(decodificado)))
                        {
                            // The parser fills ListaDetalhes from the stream. The Banco is built
                            // from the code as an integer, so "001" becomes 1.
                            arquivoRetornoCNAB240.LerArquivoRetorno(new BoletoNet.Banco(Convert.ToInt32(codigoBanco)), new MemoryStream(Encoding.UTF8.GetBytes(decodificado)));
                        }
                        // Each CNAB 240 detail joins segments T, U and W of one slip. T gives
                        // identity and face value, U gives amounts paid, and W gives the error
                        // code used for the status.
                        foreach (var item in arquivoRetornoCNAB240.ListaDetalhes)
                        {
                            // A fresh DTO for each detail keeps rows from sharing one object once
                            // it is added to the list.
                            retornoBoletoDTO = new RetornoBoletoDTO();
                            detalheRetornoCNAB240.HeaderArquivo = item.HeaderArquivo;
                            _ = item.HeaderArquivo.NumeroRemessa;
                            _ = item.SegmentoT.Agencia;
                            _ = item.SegmentoT.CodigoBanco;
                            _ = item.SegmentoT.CodigoCarteira;
                            _ = item.SegmentoT.CodigoMovimento.Codigo;
                            _ = item.SegmentoT.CodigoRejeicao;
                            _ = item.SegmentoT.Conta;
                            _ = item.SegmentoT.DataVencimento;
                            _ = item.SegmentoT.DigitoAgencia;
                            _ = item.SegmentoT.DigitoConta;
                            _ = item.SegmentoT.IdentificacaoTituloEmpresa;
                            _ = item.SegmentoT.NomeSacado;
                            _ = item.SegmentoT.NossoNumero;
                            _ = item.SegmentoT.NumeroDocumento;
                            _ = item.SegmentoT.NumeroInscricao;
                            _ = item.SegmentoT.Registro;
                            _ = item.SegmentoT.TipoInscricao;
                            _ = item.SegmentoT.UsoFebraban;
                            _ = item.SegmentoT.ValorTarifas;
                            _ = item.SegmentoT.ValorTitulo;
                            _ = item.SegmentoU.CodigoOcorrencia;
                            _ = item.SegmentoU.CodigoOcorrenciaSacado;
                            _ = item.SegmentoU.DataCredito;
                            _ = item.SegmentoU.DataOcorrencia;
                            _ = item.SegmentoU.DataOcorrenciaSacado;
                            _ = item.SegmentoU.ValorLiquidoASerCreditado;
                            _ = item.SegmentoU.JurosMultaEncargos;
                            _ = item.SegmentoU.Registro;
                            _ = item.SegmentoU.Servico_Codigo_Movimento_Retorno;
                            _ = item.SegmentoU.ValorAbatimentoConcedido;
                            _ = item.SegmentoU.ValorDescontoConcedido;
                            _ = item.SegmentoU.ValorIOFRecolhido;
                            _ = item.SegmentoU.ValorOcorrenciaSacado;
                            _ = item.SegmentoU.ValorOutrasDespesas;
                            _ = item.SegmentoU.ValorOutrosCreditos;
                            _ = item.SegmentoU.ValorPagoPeloSacado;
                            var codigoErro = item.SegmentoW.CodigoErro;
                            // Nosso número is matched exactly here, with no "-" removed, unlike
                            // the CNAB 400 branch.
                            var boleto = boletoRepository.Buscar(bo => bo.bol_nossonumero == item.SegmentoT.NossoNumero);

                            // These values come straight from the file, so a row whose slip is not
                            // found in the database still shows payer, account, document number
                            // and value.
                            retornoBoletoDTO.pes_nome = item.SegmentoT.NomeSacado;
                            retornoBoletoDTO.ctc_numeroconta = item.SegmentoT.Conta.ToString();
                            retornoBoletoDTO.prc_numeroparcela = item.SegmentoT.NumeroDocumento.ToInt();
                            retornoBoletoDTO.prc_valor = item.SegmentoT.ValorTitulo;
                            // The series stays blank unless the slip leads to a fiscal note below.
                            retornoBoletoDTO.ser_serie = "";
                            retornoBoletoDTO.bol_numero = item.SegmentoT.NumeroDocumento;
                            retornoBoletoDTO.bol_motivo = item.SegmentoT.CodigoRejeicao.ToInt();
                            retornoBoletoDTO.ban_id = codigoBanco;
                            retornoBoletoDTO.ban_descricao = dadosBanco.ban_descricao;

                            // The segment W error code is made a string to match mvr_codigo. The
                            // reason found there gives the return group whose id becomes the row
                            // status, so a matching reason must exist.
                            var codErro = codigoErro.ToString();
                            var dadosMotivo = motivoRetornoRepository.Buscar(mo => mo.mvr_codigo == codErro);
                            var retornoRemessa = grupoRetornoRemessaRepository.BuscarPorId(dadosMotivo.grr_id);
                            // Only the CNAB 240 branch sets prc_status. The CNAB 400 and CRB_643
                            // rows keep the DTO's default value.
                            retornoBoletoDTO.prc_status = (int)retornoRemessa.grr_id;
                            // This row is added for every CNAB 240 detail. When the slip and
                            // instalment are found, the same object is filled again, so the row
                            // shows the final values.
                            lista.Add(retornoBoletoDTO);

                            //há dados do boleto
                            if (boleto != null)
                            {
                                // Links slip to instalment through the ParcelaBoleto table. When
                                // no link exists, the row keeps the file values and no status is
                                // changed.
                                var dadosParcelaBoleto = parcelaBoletoRepository.Buscar(pb => pb.bol_id == boleto.bol_id);

                                //há dados da parcela no boleto
                                if (dadosParcelaBoleto != null)
                                {
                                    // Walks instalment, account, fiscal note and series to find
                                    // the series text. The account must carry a note and the note
                                    // a series, since Value on an empty nullable throws
                                    // InvalidOperationException.
                                    var dadosParcela = parcelaRepository.BuscarPorId(dadosParcelaBoleto.prc_id);
                                    ParcelaAppService p = new ParcelaAppService(null);
                                    var dadosConta = contaPagarReceberRepository.BuscarPorId(dadosParcela.cpr_id);
                                    var dadosNota = notaFiscalRepository.BuscarPorId(dadosConta.ntf_id.Value);
                                    var dadosSerie = serieFiscalRepository.BuscarPorId(dadosNota.ser_id.Value);
                                    //atualizar status da parcela
                                    if (item.SegmentoU.ValorPagoPeloSacado >= item.SegmentoT.ValorTitulo)
                                    {
                                        // Paid amount at or above face value counts as settled.
                                        // For example, 150.00 paid on a 150.00 slip, or 150.50
                                        // paid, marks it Liquidada, while 149.99 goes to the else
                                        // branch. The instalment's own number and value replace
                                        // those read from the file.
                                        retornoBoletoDTO.pes_nome = boleto.bol_nomesacado;
                                        retornoBoletoDTO.ctc_numeroconta = item.SegmentoT.Conta.ToString();
                                        retornoBoletoDTO.prc_numeroparcela = dadosParcela.prc_numeroparcela;
                                        retornoBoletoDTO.prc_valor = dadosParcela.prc_valor;
                                        retornoBoletoDTO.ser_serie = dadosSerie.ser_serie;
                                        retornoBoletoDTO.bol_numero = item.SegmentoT.NumeroDocumento;
                                        retornoBoletoDTO.bol_motivo = item.SegmentoT.CodigoRejeicao.ToInt();
                                        retornoBoletoDTO.ban_id = codigoBanco;

                                        // Writes the new status through ParcelaAppService, which
                                        // is separate from the repositories above.
                                        p.EditarStatusParcela(dadosParcela.prc_id, StatusParcela.Liquidada);
                                    }
                                    else
                                    {
                                        retornoBoletoDTO.pes_nome = boleto.bol_nomesacado;
                                        retornoBoletoDTO.ctc_numeroconta = item.SegmentoT.Conta.ToString();
                                        retornoBoletoDTO.prc_numeroparcela = dadosParcela.prc_numeroparcela;
                                        retornoBoletoDTO.prc_valor = dadosParcela.prc_valor;
                                        retornoBoletoDTO.ser_serie = dadosSerie.ser_serie;
                                        retornoBoletoDTO.bol_numero = item.SegmentoT.NumeroDocumento;
                                        retornoBoletoDTO.bol_motivo = item.SegmentoT.CodigoRejeicao.ToInt();
                                        retornoBoletoDTO.ban_id = codigoBanco;

                                        // An underpaid slip sets the instalment to ParcelaAberta,
                                        // even if it was Liquidada before.
                                        p.EditarStatusParcela(dadosParcela.prc_id, StatusParcela.ParcelaAberta);
                                    }
                                }
                            }
                        }
                        break;
                    case PadraoArquivoRemessa.CNAB_400:
                        // CNAB 400 is parsed with the same decode, re-encode and Banco-from-code
                        // steps as CNAB 240, filling ListaDetalhe.
                        arquivoRetornoCNAB400 = new ArquivoRetornoCNAB400();
                        using (var msRet = new MemoryStream(Encoding.UTF8.GetBytes(decodificado)))
                        {
                            arquivoRetornoCNAB400.LerArquivoRetorno(new BoletoNet.Banco(Convert.ToInt32(codigoBanco)), new MemoryStream(Encoding.UTF8.GetBytes(decodificado)));
                        }

                        // Each CNAB 400 detail is one slip record with identity and amounts in a
                        // single record.
                        foreach (var item in arquivoRetornoCNAB400.ListaDetalhe)
                        {
                            // Unlike CNAB 240, this branch adds a row only when slip and
                            // instalment are both found. Unmatched details leave no trace in the
                            // result.
                            retornoBoletoDTO = new RetornoBoletoDTO();
                            _ = item.Agencia;
                            _ = item.CodigoBanco;
                            _ = item.Carteira;
                            _ = item.CodigoOcorrencia;
                            _ = item.Conta;
                            _ = item.DataVencimento;
                            _ = item.DACAgenciaCobradora;
                            _ = item.DACConta;
                            _ = item.CodigoInscricao;
                            _ = item.NomeSacado;
                            _ = item.NossoNumero;
                            _ = item.NumeroDocumento;
                            _ = item.NumeroInscricao;
                            _ = item.Registro;
                            _ = item.TipoInscricao;
                            _ = item.ValorTitulo;
                            _ = item.CodigoOcorrencia;
                            _ = item.DataCredito;
                            _ = item.DataOcorrencia;
                            _ = item.ValorPago;
                            _ = item.Juros;
                            _ = item.Registro;
                            _ = item.Abatimentos;
                            _ = item.Descontos;
                            _ = item.IOF;
                            _ = item.ValorOutrasDespesas;
                            _ = item.OutrosCreditos;
                            _ = item.ValorPago;
                            _ = item.Erros;
                            // The file carries the nosso número as digits only, so the stored value
                            // is compared without its "-" (Banrisul keeps "00000100-81").
                            var boleto = boletoRepository.Buscar(bo => bo.bol_nossonumero.Replace("-", "") == item.NossoNumero);
                            if (boleto != null)
                            {
                                var dadosParcelaBoleto = parcelaBoletoRepository.Buscar(pb => pb.bol_id == boleto.bol_id);
                                if (dadosParcelaBoleto != null)
                                {
                                    var dadosParcela = parcelaRepository.BuscarPorId(dadosParcelaBoleto.prc_id);
                                    ParcelaAppService p = new ParcelaAppService(null);
                                    var dadosConta = contaPagarReceberRepository.BuscarPorId(dadosParcela.cpr_id);
                                    var dadosNota = notaFiscalRepository.BuscarPorId(dadosConta.ntf_id.Value);
                                    var dadosSerie = serieFiscalRepository.BuscarPorId(dadosNota.ser_id.Value);
                                    // Same rule as CNAB 240: ValorPago of 80.00 against
                                    // ValorTitulo 80.00 settles the instalment, and 79.00 reopens
                                    // it.
                                    if (item.ValorPago >= item.ValorTitulo)
                                    {
                                        retornoBoletoDTO.pes_nome = boleto.bol_nomesacado;
                                        // The account number comes from ContaCorrente, and the
                                        // reason code below from MotivoCodigoOcorrencia, both on
                                        // the same detail.
                                        retornoBoletoDTO.ctc_numeroconta = item.ContaCorrente.ToString();
                                        retornoBoletoDTO.prc_numeroparcela = dadosParcela.prc_numeroparcela;
                                        retornoBoletoDTO.prc_valor = dadosParcela.prc_valor;
                                        retornoBoletoDTO.ser_serie = dadosSerie.ser_serie;
                                        retornoBoletoDTO.bol_numero = item.NumeroDocumento;
                                        retornoBoletoDTO.bol_motivo = item.MotivoCodigoOcorrencia.ToInt();
                                        retornoBoletoDTO.ban_id = codigoBanco;

                                        // The row is added before the status change, so it is
                                        // already in the list if EditarStatusParcela throws.
                                        lista.Add(retornoBoletoDTO);

                                        p.EditarStatusParcela(dadosParcela.prc_id, StatusParcela.Liquidada);
                                    }
                                    else
                                    {
                                        retornoBoletoDTO.pes_nome = boleto.bol_nomesacado;
                                        retornoBoletoDTO.ctc_numeroconta = item.ContaCorrente.ToString();
                                        retornoBoletoDTO.prc_numeroparcela = dadosParcela.prc_numeroparcela;
                                        retornoBoletoDTO.prc_valor = dadosParcela.prc_valor;
                                        retornoBoletoDTO.ser_serie = dadosSerie.ser_serie;
                                        retornoBoletoDTO.bol_numero = item.NumeroDocumento;
                                        retornoBoletoDTO.bol_motivo = item.MotivoCodigoOcorrencia.ToInt();
                                        retornoBoletoDTO.ban_id = codigoBanco;

                                        lista.Add(retornoBoletoDTO);

                                        // Shorter payment leaves the instalment ParcelaAberta.
                                        p.EditarStatusParcela(dadosParcela.prc_id, StatusParcela.ParcelaAberta);
                                    }
                                }
                            }
                        }
                        break;
                    case PadraoArquivoRemessa.CRB_643:
                        // CRB_643 goes through ArquivoRetornoCrb643, whose Linhas holds records of
                        // several kinds.
                        ArquivoRetornoCrb643 arquivoRetornoCrb643 = new ArquivoRetornoCrb643();

                        using (var msRet = new MemoryStream(Encoding.UTF8.GetBytes(decodificado)))
                        {
                            arquivoRetornoCrb643.LerArquivoRetorno(new BoletoNet.Banco(Convert.ToInt32(codigoBanco)), new MemoryStream(Encoding.UTF8.GetBytes(decodificado)));
                        }

                        // OfType keeps only DetalheCbr643 records, so header and trailer lines are
                        // skipped.
                        foreach (DetalheCbr643 item in arquivoRetornoCrb643.Linhas.OfType<DetalheCbr643>())
                        {
                            retornoBoletoDTO = new RetornoBoletoDTO();
                            // Nosso número is compared exactly, as in CNAB 240, and as in CNAB 400
                            // a row is added only when slip and instalment are found.
                            var boleto = boletoRepository.Buscar(bo => bo.bol_nossonumero == item.NossoNumero);
                            if (boleto != null)
                            {
                                var dadosParcelaBoleto = parcelaBoletoRepository.Buscar(pb => pb.bol_id == boleto.bol_id);
                                if (dadosParcelaBoleto != null)
                                {
                                    var dadosParcela = parcelaRepository.BuscarPorId(dadosParcelaBoleto.prc_id);
                                    ParcelaAppService p = new ParcelaAppService(null);
                                    var dadosConta = contaPagarReceberRepository.BuscarPorId(dadosParcela.cpr_id);
                                    var dadosNota = notaFiscalRepository.BuscarPorId(dadosConta.ntf_id.Value);
                                    var dadosSerie = serieFiscalRepository.BuscarPorId(dadosNota.ser_id.Value);
                                    // ValorLancamento plays the role of the paid amount here. For
                                    // example, 200.00 posted on a 200.00 title settles it, and
                                    // 199.00 does not.
                                    if (item.ValorLancamento >= item.ValorTitulo)
                                    {
                                        retornoBoletoDTO.pes_nome = boleto.bol_nomesacado;
                                        retornoBoletoDTO.ctc_numeroconta = item.ContaCorrenteCedente.ToString();
                                        retornoBoletoDTO.prc_numeroparcela = dadosParcela.prc_numeroparcela;
                                        retornoBoletoDTO.prc_valor = dadosParcela.prc_valor;
                                        retornoBoletoDTO.ser_serie = dadosSerie.ser_serie;
                                        // NumeroTitulo fills the slip number. This layout sets no
                                        // bol_motivo, so it keeps the DTO's default.
                                        retornoBoletoDTO.bol_numero = item.NumeroTitulo;
                                        retornoBoletoDTO.ban_id = codigoBanco;

                                        lista.Add(retornoBoletoDTO);

                                        p.EditarStatusParcela(dadosParcela.prc_id, StatusParcela.Liquidada);
                                    }
                                    else
                                    {
                                        retornoBoletoDTO.pes_nome = boleto.bol_nomesacado;
                                        retornoBoletoDTO.ctc_numeroconta = item.ContaCorrenteCedente.ToString();
                                        retornoBoletoDTO.prc_numeroparcela = dadosParcela.prc_numeroparcela;
                                        retornoBoletoDTO.prc_valor = dadosParcela.prc_valor;
                                        retornoBoletoDTO.ser_serie = dadosSerie.ser_serie;
                                        retornoBoletoDTO.bol_numero = item.NumeroTitulo;
                                        retornoBoletoDTO.ban_id = codigoBanco;

                                        lista.Add(retornoBoletoDTO);

                                        p.EditarStatusParcela(dadosParcela.prc_id, StatusParcela.ParcelaAberta);
                                    }
                                }
                            }
                        }
                        break;
                    // Banks with any other layout are skipped silently, and no instalment is
                    // touched.
                    default:
                        break;

                }

            }
            // The in-memory list is exposed as IQueryable, so further query operators run in
            // memory over the finished rows.
            return lista.AsQueryable();
        }
    }
}
