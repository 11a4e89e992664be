/*
 * Produces bank slip (boleto) PDFs for an invoice through the BoletoNet library and records each
 * newly issued slip with its receivable installment. GerarBoleto decodes a Base64 invoice id and
 * reprints through ReemissaoBoleto when any installment of the invoice already has a slip.
 * Otherwise it splits the boleto payment amount into installments with GerarParcelas, builds one
 * BoletoNet slip per installment, stores it through IncluirBoleto and IncluirParcelas, and
 * advances the stored nosso número counter. ImprimirBoleto reprints one stored slip through the
 * same ReemissaoBoleto path, and both paths turn the bank code of the linked checking account into
 * bank-specific carteira, code and number layouts. ListarBoletos queries issued slips with
 * optional filters, while digitoVerificador, calculaFatorVencimento and LerRetorno stand on their
 * own.
 */
using BoletoNet;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Enuns;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Domain.ValueObjects;
using MelbeTro.Helpers;
using System;
using System.Collections.Generic;
using System.Data.Odbc;
using System.Data.SqlTypes;
using System.Diagnostics.CodeAnalysis;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Security.Policy;
using System.Text;
using Endereco = BoletoNet.Endereco;
using Boleto = BoletoNet.Boleto;
using Context = MelbeTro.Data.Context;

namespace MelbeTro.Application
{
    /// <summary>
    /// Holds no fields: every method opens its own repositories and contexts, so calls share no
    /// state and can be made in any order, and all persistence happens through repository Commit
    /// calls inside the methods.
    /// </summary>
    public class BoletoAppService : IBoletoAppService
    {
        /// <summary>
        /// Returns the PDF bytes for every installment of the invoice; codigoLocal, when given,
        /// replaces the invoice's loc_id as the issuing location, and codigoNota is the invoice id
        /// encoded as Base64 text.
        /// </summary>
        public byte[] GerarBoleto(long? codigoLocal, string codigoNota)
        {
            var NotaFiscalRep = new NotaFiscalRepository(new Context.MelbeTroContext());
            // The decoded text must be a whole number, otherwise Convert.ToInt64 throws before any
            // lookup is made.
            var codigoNotaDecodificado = System.Convert.ToInt64(Base64Helper.DecodeFrom64(codigoNota));
            var dadosNota = NotaFiscalRep.BuscarPorId(codigoNotaDecodificado);

            if (dadosNota == null)
            {
                throw new Exception("Nota Fiscal não localizada para gerar o boleto bancário.");
            }


            var contasPagarReceberRep = new ContaPagarReceberRepository(new Context.MelbeTroContext());
            var parcelaRep = new ParcelaRepository(new Context.MelbeTroContext());
            // All accounts tied to the invoice are scanned so that a second call for the same
            // invoice prints the existing slips again instead of issuing new numbers.
            var listaContasPagarReceber = contasPagarReceberRep.Consultar(cpr => cpr.ntf_id == dadosNota.ntf_id).ToList();

            foreach (var conta in listaContasPagarReceber)
            {
                var parcelasBoletoGerado = parcelaRep.Consultar(prc => prc.cpr_id == conta.cpr_id && prc.bol_id != null).ToList();

                // The first account with at least one installment linked to a slip wins; only that
                // account's linked installments are reprinted, and the method returns without
                // touching the counter or creating records.
                if (parcelasBoletoGerado != null && parcelasBoletoGerado.Count > 0)
                {
                    return this.ReemissaoBoleto(codigoLocal, parcelasBoletoGerado, conta);
                }
            }



            // BO: Procedimento para gerar o boleto
            //     Inclusive os objetos ref., Local, Empresa, Pessoa e Entidade (Ref. para Dados do Cedente)
            // Objetos.
            var localRep = new LocalRepository(new Context.MelbeTroContext());
            // Each repository gets its own context instance, so entities loaded through one
            // repository are not tracked by the others; the counter update at the end goes through
            // definicaoBoletoRep alone.
            var contaCorrenteRep = new ContaCorrenteRepository(new Context.MelbeTroContext());
            var bancoRep = new BancoRepository(new Context.MelbeTroContext());
            var empresaRep = new EmpresaRepository(new Context.MelbeTroContext());
            var pessoaRep = new PessoaRepository(new Context.MelbeTroContext());
            var clienteRep = new ClienteRepository(new Context.MelbeTroContext());
            var boletoEspecieRep = new BoletoEspecieRepository(new Context.MelbeTroContext());
            var boletoCarteiraRep = new BoletoCarteiraRepository(new Context.MelbeTroContext());
            var logradouroCidadeRep = new LogradouroCidadeRepository(new Context.MelbeTroContext());
            var bairroRep = new BairroRepository(new Context.MelbeTroContext());
            var cepRep = new CepRepository(new Context.MelbeTroContext());
            var cidadeRep = new CidadeRepository(new Context.MelbeTroContext());
            var logradouroRep = new LogradouroRepository(new Context.MelbeTroContext());
            var estadoRep = new EstadoRepository(new Context.MelbeTroContext());
            var formaPagamentoNotaRep = new NotaFiscalFormaPgtoRepository(new Context.MelbeTroContext());
            var formaPagamentoRep = new FormaPagamentoRepository(new Context.MelbeTroContext());
            var definicaoBoletoRep = new DefinicaoBoletoRepository(new Context.MelbeTroContext());
            // Instanciando...
            long codigoPessoa = dadosNota.pes_id.Value;
            var boletoBancario = new BoletoBancario();
            var boletos = new List<BoletoBancario>();
            // Example: with codigoLocal null and an invoice loc_id of 5, all issuer data below
            // comes from location 5.
            long codigoLocalBoleto = codigoLocal.HasValue ? codigoLocal.Value : dadosNota.loc_id;
            var local = localRep.BuscarPorId(codigoLocalBoleto);
            var empresa = empresaRep.BuscarPorId(local.emp_id);
            var logradouroCidade = logradouroCidadeRep.BuscarPorId(local.lcd_id);
            // The issuer address chain (neighbourhood, CEP, city, street, state) is reached
            // through the location's lcd_id; bai_id, cep_id and cid_id must be set, since .Value
            // throws on null.
            var bairroCodigo = logradouroCidade.bai_id.Value;
            var bairro = bairroRep.BuscarPorId(bairroCodigo);
            var cepCodigo = logradouroCidade.cep_id.Value;
            var cep = cepRep.BuscarPorId(cepCodigo);
            var cidade = cidadeRep.BuscarPorId(logradouroCidade.cid_id.Value);
            var logradouro = logradouroRep.BuscarPorId(logradouroCidade.log_id);
            var estado = estadoRep.BuscarPorId(cidade.est_id);
            var numeroInscricao = local.loc_cnpj.Numero;
            long codigoFormaPgto = 0;

            // pessoa is used only to choose the F, J or E person-type letter saved with each slip.
            var pessoa = pessoaRep.BuscarPorId((int)dadosNota.pes_id);

            int codigoTipoImpressao = 1; //1-Individual / 2-Carne

            // Buscar a Conta Corrente da respectiva Forma de Pagamento da Nota Fiscal.

            NotaFiscalRep.carregarDadosRelacionados(dadosNota, "NotasFiscaisFormasPgtos");

            // When several of the invoice's payment forms are of the boleto type, the last one
            // found wins; when none is, codigoFormaPgto stays 0.
            foreach (var formaPagamento in dadosNota.NotasFiscaisFormasPgtos)
            {
                var formaPagamentoBoleto = formaPagamentoRep.Buscar(fpg => fpg.fpg_id == formaPagamento.fpg_id && fpg.fpg_tipopagamento == (int)Domain.Enuns.FormaPagamento.BoletoBancario);
                if (formaPagamentoBoleto != null)
                {
                    codigoFormaPgto = formaPagamentoBoleto.fpg_id;
                }
            }

            // The invoice payment row for that form supplies both the amount to split (nfp_valor)
            // and the payment condition; with codigoFormaPgto still 0 no row is expected to match,
            // and the exception below stops generation.
            var notaFiscalFormaPagamento = formaPagamentoNotaRep.Buscar(nfp => nfp.ntf_id == codigoNotaDecodificado && nfp.fpg_id == codigoFormaPgto);

            if (notaFiscalFormaPagamento == null)
            {
                throw new Exception("Formas de Pagamento para a nota fiscal não encontradas, não será possivel gerar o boleto.");
            }

            var parcelas = new List<ParcelaDTO>();

            // Without a payment condition parcelas stays empty, the loop below never runs, and an
            // empty list is handed to the PDF builder.
            if (notaFiscalFormaPagamento.cpg_id != null)
            {
                parcelas = this.GerarParcelas(local.emp_id, notaFiscalFormaPagamento.cpg_id.Value, notaFiscalFormaPagamento.nfp_valor);
            }

            // The slip definition keyed by payment form holds carteira, messages, agreement
            // number, print model and the nosso número counter; it is loaded once and changed in
            // every iteration of the loop.
            var definicaoBoleto = definicaoBoletoRep.Buscar(db => db.fpg_id == codigoFormaPgto);

            foreach (var parcela in parcelas)
            {
                // The checking account is resolved again for every installment from the
                // definition's payment form; if ctc_id, the account or its bank is missing, one of
                // the exceptions below stops the remaining installments, while earlier ones stay
                // stored.
                var formaPagamento = formaPagamentoRep.BuscarPorId(definicaoBoleto.fpg_id);

                if (formaPagamento.ctc_id == null)
                {
                    throw new Exception("Conta corrente não localizada para geração do boleto!");
                }

                var contaCorrente = contaCorrenteRep.BuscarPorId(formaPagamento.ctc_id.Value);

                if (contaCorrente == null)
                {
                    throw new Exception("Conta corrente não localizada, ou não configurada na forma de pagamento utilizada! Acesse o cadastro da forma de pagamento e selecione uma conta corrente.");
                }

                if (contaCorrente.ban_id == null)
                {
                    throw new Exception("O Banco não está configurado na conta corrente vinculada a forma de pagamento utilizada! Acesso o cadastro da conta corrente e selecione o banco a ser utilizado.");
                }

                var banco = bancoRep.BuscarPorId(contaCorrente.ban_id);
                var cliente = clienteRep.Buscar(cli => cli.pes_id == codigoPessoa);
                // The carteira row supplies crt_codigo, which most bank branches below pass
                // straight to BoletoNet and some remap.
                var boletoCarteira = boletoCarteiraRep.Buscar(bc => bc.crt_id == definicaoBoleto.crt_id);

                if (boletoCarteira == null)
                {
                    throw new Exception("A configuração da carteira de cobrança do boleto não foi localizada!");
                }

                var boletoEspecie = boletoEspecieRep.Buscar(be => be.ban_id == banco.ban_id);
                var boletoHelper = new BoletoHelper();

                var nossoNumero = "00000000";

                // The cedente is built from the location's CNPJ number, company name and account
                // data; Convenio is set only when the definition has a non-empty agreement number,
                // which must then parse as a whole number.
                var cedente = new BoletoNet.Cedente(numeroInscricao, empresa.emp_razaosocial,
                contaCorrente.ctc_numeroagencia, contaCorrente.ctc_numeroconta, contaCorrente.ctc_digitoverificadorconta);

                if (definicaoBoleto.dbl_numeroconvenio != "" && definicaoBoleto.dbl_numeroconvenio != null)
                {
                    cedente.Convenio = Convert.ToInt64(definicaoBoleto.dbl_numeroconvenio);
                }

                var contaBancaria = new ContaBancaria(contaCorrente.ctc_numeroagencia, contaCorrente.ctc_digitoverificadoragencia, contaCorrente.ctc_numeroconta, contaCorrente.ctc_digitoverificadorconta, contaCorrente.ctc_operacaoconta);

                cedente.ContaBancaria = contaBancaria;

                var enderecoCedente = new Endereco();
                enderecoCedente.Bairro = bairro.bai_nome;
                enderecoCedente.CEP = cep.cep_cep.CodigoCep;
                enderecoCedente.Cidade = cidade.cid_descricao;
                enderecoCedente.Complemento = local.loc_complemento;
                enderecoCedente.Email = local.loc_email.Endereco;
                enderecoCedente.End = logradouro.log_logradouro;
                enderecoCedente.Numero = local.loc_numeroestabelecimento;
                enderecoCedente.UF = estado.est_sigla;
                cedente.Endereco = enderecoCedente;

                // The payer comes from the recipient fields stored on the invoice, not from the
                // pessoa record; e-mail is copied only when present.
                var sacado = new Sacado(dadosNota.ntf_cnpjcpfdest, dadosNota.ntf_nomedest);

                var enderecoSacado = new Endereco();
                enderecoSacado.End = dadosNota.ntf_logradourodest;
                enderecoSacado.Numero = dadosNota.ntf_numeroenderecodest;
                enderecoSacado.Bairro = dadosNota.ntf_bairrodest;
                enderecoSacado.Cidade = dadosNota.ntf_municipiodest;
                // ntf_cepdest must not be null here; its CodigoCep becomes text, which
                // IncluirBoleto later parses back into a CEP.
                enderecoSacado.CEP = dadosNota.ntf_cepdest.CodigoCep.ToString();
                enderecoSacado.UF = dadosNota.ntf_ufdest;
                enderecoSacado.Complemento = dadosNota.ntf_complementodest;

                if (dadosNota.ntf_emaildest != null)
                {
                    enderecoSacado.Email = dadosNota.ntf_emaildest.ToString();
                }

                sacado.Endereco = enderecoSacado;

                //  Variáveis Utilizadas no objeto da classe Boleto
                string numeroParcela = Convert.ToString(parcela.prc_numeroparcela);


                /////////////////////////Gerar boleto
                var boletox = new Boleto();
                var numeroDocumento = "";
                // numeroAno is the two-digit current year and is read only by the 748 branch.
                string numeroAno = DateTime.Now.ToString("yy");

                // The four definition messages are joined with single spaces, so empty messages
                // still leave their separators behind.
                string instrucoes = definicaoBoleto.dbl_mensagem1 + " " +
                                   definicaoBoleto.dbl_mensagem2 + " " +
                                   definicaoBoleto.dbl_mensagem3 + " " +
                                    definicaoBoleto.dbl_mensagemmora;

                // The next number is the last issued one plus one, or the configured start when
                // nothing has been issued yet. Example: dbl_nossonumerofinal 41 gives 42; 42 is
                // stored at the end of this iteration, so a second installment gets 43.
                if (!string.IsNullOrEmpty(definicaoBoleto.dbl_nossonumerofinal))
                {
                    nossoNumero = (Convert.ToInt64(definicaoBoleto.dbl_nossonumerofinal) + 1).ToString();
                }
                else
                {
                    // A null start converts to 0, while an empty or non-numeric start throws
                    // FormatException.
                    nossoNumero = Convert.ToInt64(definicaoBoleto.dbl_nossonumeroinicial).ToString();
                }


                // The branch is chosen by the bank code text on the account, so codes must match
                // these three-character literals exactly, leading zeros included; a code with no
                // case leaves boletox as the parameterless Boleto with no value, date or carteira
                // set.
                switch (banco.ban_id)
                {

                    #region Banco do Brasil
                    case "001":
                        // Branch 001 uses the raw account number as cedente code and passes the
                        // counter value to the Boleto constructor without padding.
                        cedente.Codigo = contaCorrente.ctc_numeroconta;

                        numeroDocumento = nossoNumero;
                        boletox = new Boleto(Convert.ToDateTime(parcela.prc_datavencimento), parcela.vlr_parcelas.Value, boletoCarteira.crt_codigo, numeroDocumento, cedente);
                        var instrucao_BancoBrasil = new Instrucao_BancoBrasil();
                        instrucao_BancoBrasil.Descricao = instrucoes;
                        boletox.Instrucoes.Add(instrucao_BancoBrasil);
                        boletox.EspecieDocumento = new EspecieDocumento_BancoBrasil("2");
                        break;
                    #endregion
                    #region Caixa Econômica

                    case "104":
                        // Branch 104 pads the account to six digits for the cedente code.
                        cedente.Codigo = contaCorrente.ctc_numeroconta.PadLeft(6, '0');
                        // Carteira CS gets an empty number; any other carteira gets 14 followed by
                        // the counter padded to 15 digits, so 42 becomes 14000000000000042 (17
                        // characters), the length ReemissaoBoleto later cuts back out. Carteira CR
                        // is passed on as RG.
                        numeroDocumento = boletoCarteira.crt_codigo.Equals("CS") ? "" : "14" + nossoNumero.PadLeft(15, '0');
                        boletox = new Boleto(Convert.ToDateTime(parcela.prc_datavencimento), parcela.vlr_parcelas.Value, boletoCarteira.crt_codigo.Equals("CR") ? "RG" : boletoCarteira.crt_codigo, numeroDocumento, cedente);
                        var instrucao_Caixa = new Instrucao_Caixa();
                        instrucao_Caixa.Descricao = instrucoes;
                        boletox.Instrucoes.Add(instrucao_Caixa);
                        boletox.EspecieDocumento = new EspecieDocumento_Caixa("1");
                        break;
                    #endregion
                    #region Bradesco

                    case "237":
                    case "204":
                    case "394":
                    case "036":
                        // These four bank codes share one layout: the account padded to 7 digits
                        // and the counter padded to 11, so 42 becomes 00000000042.
                        cedente.Codigo = contaCorrente.ctc_numeroconta.PadLeft(7, '0');
                        numeroDocumento = nossoNumero.PadLeft(11, '0');
                        boletox = new Boleto(Convert.ToDateTime(parcela.prc_datavencimento), parcela.vlr_parcelas.Value, boletoCarteira.crt_codigo, numeroDocumento, cedente);
                        var instrucao_Bradesco = new Instrucao_Bradesco();
                        instrucao_Bradesco.Descricao = instrucoes;
                        boletox.Instrucoes.Add(instrucao_Bradesco);
                        boletox.EspecieDocumento = new EspecieDocumento_Bradesco("2");
                        break;

                    #endregion
                    #region Sicred

                    case "748":

                        // ctc_unidadeatendimento is turned into text and used twice: as the
                        // account's OperacaConta and inside the cedente code, which is agency,
                        // then unit, then account padded to 5.
                        var cooperativa = contaCorrente.ctc_unidadeatendimento.ToString();

                        cedente.ContaBancaria.OperacaConta = cooperativa;

                        cedente.Codigo = contaCorrente.ctc_numeroagencia + cooperativa + contaCorrente.ctc_numeroconta.PadLeft(5, '0');

                        // Builds an eight-character number from the two-digit year, a literal 2
                        // and the counter padded to 5, so 42 gives the year digits followed by
                        // 200042; ReemissaoBoleto reads back the first eight characters of the
                        // stored number.
                        numeroDocumento = numeroAno + "2" + nossoNumero.PadLeft(5, '0');
                        // Carteira A maps to 1 and C maps to 3; any other code passes through
                        // unchanged.
                        var codigoCarteira = boletoCarteira.crt_codigo.Equals("A") ? "1" : (boletoCarteira.crt_codigo.Equals("C") ? "3" : boletoCarteira.crt_codigo);
                        boletox = new Boleto(Convert.ToDateTime(parcela.prc_datavencimento), parcela.vlr_parcelas.Value, codigoCarteira, numeroDocumento, cedente);
                        // The instruction list is replaced by a new list holding one bank-specific
                        // instruction built from the same joined messages.
                        boletox.Instrucoes = new List<IInstrucao>{
                                                 new Instrucao_Sicredi
                                                 {
                                                     Descricao = definicaoBoleto.dbl_mensagem1 + " " +
                                                                 definicaoBoleto.dbl_mensagem2 + " " +
                                                                 definicaoBoleto.dbl_mensagem3 + " " +
                                                                 definicaoBoleto.dbl_mensagemmora
                                                 }, 
                                            };

                        boletox.EspecieDocumento = new EspecieDocumento_Sicredi("A");
                        break;

                    #endregion
                    #region Banrisul

                    case "041":
                        // The cedente code is the agency padded to 4 plus the account padded to 9
                        // (13 digits), and the counter is padded to 8.
                        cedente.Codigo = contaCorrente.ctc_numeroagencia.PadLeft(4, '0') + contaCorrente.ctc_numeroconta.PadLeft(9, '0');
                        numeroDocumento = nossoNumero.PadLeft(8, '0');
                        boletox = new Boleto(Convert.ToDateTime(parcela.prc_datavencimento), parcela.vlr_parcelas.Value, boletoCarteira.crt_codigo, numeroDocumento, cedente);
                        var instrucao_Banrisul = new Instrucao_Banrisul();
                        instrucao_Banrisul.Descricao = instrucoes;
                        boletox.Instrucoes.Add(instrucao_Banrisul);
                        boletox.EspecieDocumento = new EspecieDocumento_Banrisul("2");
                        break;

                    #endregion
                    #region Itaú

                    case "031":
                    case "341":


                        // Codes 031 and 341 pad the account to 5 digits and the counter to 8, so
                        // 42 becomes 00000042.
                        cedente.Codigo = contaCorrente.ctc_numeroconta.PadLeft(5, '0');
                        numeroDocumento = nossoNumero.PadLeft(8, '0');

                        boletox = new Boleto(Convert.ToDateTime(parcela.prc_datavencimento), parcela.vlr_parcelas.Value, boletoCarteira.crt_codigo, numeroDocumento, cedente);
                        var instrucao_Itau = new Instrucao_Itau();
                        instrucao_Itau.Descricao = instrucoes;
                        boletox.Instrucoes.Add(instrucao_Itau);
                        boletox.EspecieDocumento = new EspecieDocumento_Itau("1");
                        break;

                    #endregion
                    #region Santander
                    case "353":
                    case "351":
                    case "033":
                        cedente.Codigo = contaCorrente.ctc_numeroconta.PadLeft(7, '0');
                        numeroDocumento = nossoNumero.PadLeft(12, '0');
                        // These three codes always use the literal carteira 101 and ignore
                        // crt_codigo; the counter is padded to 12.
                        boletox = new Boleto(Convert.ToDateTime(parcela.prc_datavencimento), parcela.vlr_parcelas.Value, "101", numeroDocumento, cedente);
                        boletox.Instrucoes = new List<IInstrucao>{
                                                 new Instrucao_Santander
                                                 {
                                                     Descricao = definicaoBoleto.dbl_mensagem1 + " " +
                                                                 definicaoBoleto.dbl_mensagem2 + " " +
                                                                 definicaoBoleto.dbl_mensagem3 + " " +
                                                                 definicaoBoleto.dbl_mensagemmora
                                                 },
                                            };

                        var instrucao_Santander = new Instrucao_Santander();
                        instrucao_Santander.Descricao = instrucoes;
                        boletox.Instrucoes.Add(instrucao_Santander);
                        boletox.EspecieDocumento = new EspecieDocumento_Santander("2");

                        break;
                    #endregion


                }

                // Fields common to every bank are set after the switch, overwriting anything the
                // constructors set where the two overlap.
                boletox.Cedente = cedente;
                boletox.CodigoBarra.CodigoBanco = banco.ban_id;
                boletox.Aceite = definicaoBoleto.dbl_aceite; //ACEITE DO TITULO
                // The due-date factor for the bar code comes from calculaFatorVencimento applied
                // to the slip's due date.
                boletox.CodigoBarra.FatorVencimento = calculaFatorVencimento(boletox.DataVencimento);
                boletox.CodigoBarra.Moeda = Convert.ToInt32(CodigoMoeda.SemDefinicao);
                boletox.ContaBancaria = contaBancaria;
                boletox.DataDocumento = dadosNota.ntf_dataemissao;
                // NumeroDocumento becomes the installment number padded to six digits, so
                // installment 3 prints as 000003, whatever number was passed to the constructor.
                boletox.NumeroDocumento = numeroParcela.PadLeft(6, '0');
                boletox.Sacado = sacado;
                // A blank payment-place message falls back to the fixed default text.
                boletox.LocalPagamento = !string.IsNullOrEmpty(definicaoBoleto.dbl_msglocalpagamento) ? definicaoBoleto.dbl_msglocalpagamento : "QUALQUER BANCO ATÉ O VENCIMENTO";

                boletoBancario = new BoletoBancario();
                boletoBancario.CodigoBanco = Convert.ToInt16(banco.ban_id);
                boletoBancario.Boleto = boletox;
                boletoBancario.MostrarCodigoCarteira = false;
                // New slips get today's date as processing date; ReemissaoBoleto uses the stored
                // data_sincro instead.
                boletox.DataProcessamento = DateTime.Today;

                // Print model 2 switches to carnê layout with print type 3, and anything else uses
                // type 1; only the value from the last installment reaches the PDF call.
                if (definicaoBoleto.dbl_modeloimpressao == 2)
                {
                    codigoTipoImpressao = 3;
                    boletoBancario.FormatoCarne = true;
                }
                else
                {
                    codigoTipoImpressao = 1;
                    boletoBancario.FormatoCarne = false;
                }

                boletoBancario.OcultarInstrucoes = true;
                boletoBancario.OcultarReciboSacado = false;
                boletoBancario.MostrarComprovanteEntrega = true;
                // If Valida throws, this installment is neither added to the list nor stored, and
                // the counter is not advanced for it.
                boletoBancario.Boleto.Valida();
                boletos.Add(boletoBancario);

                // Person-type letter: F by default, J for legal entities and E for foreigners,
                // according to pes_fisicajuridica.
                var tpe_id = "F";

                if (pessoa.pes_fisicajuridica == (int)Domain.Enuns.FisicaJuridica.Juridica)
                {
                    tpe_id = "J";
                }

                else if (pessoa.pes_fisicajuridica == (int)Domain.Enuns.FisicaJuridica.Estrangeiro)
                {
                    tpe_id = "E";
                }

                // numeroParcelas is the count of generated installments and is stored on the
                // receivable account as its total number of installments.
                var numeroParcelas = parcelas.Count();

                // The slip record and its installment are persisted before the counter is saved,
                // so a failure inside IncluirBoleto leaves dbl_nossonumerofinal unchanged for the
                // next attempt.
                IncluirBoleto(boletoBancario, dadosNota.loc_id, tpe_id, codigoPessoa, dadosNota.ntf_numero, contaCorrente.ctc_id, dadosNota.ope_id, dadosNota.ntf_id, numeroParcelas, parcela.prc_numeroparcela, definicaoBoleto.dbl_id);
                if (definicaoBoleto != null)
                {
                    // The counter is committed per installment rather than once at the end, so
                    // installments already stored keep numbers that later calls will not hand out
                    // again.
                    definicaoBoleto.SetDbl_nossoNumeroFinal(nossoNumero.ToString());
                    definicaoBoletoRep.Editar(definicaoBoleto);
                    definicaoBoletoRep.Commit();
                }
            }

            // The whole list is rendered in one call on the last BoletoBancario instance; with no
            // installments this is the fresh instance created before the loop, and the list is
            // empty.
            return boletoBancario.MontaBytesListaBoletosPDF(boletos, "Boletos Bancários", "", "", false, false, codigoTipoImpressao, 100f);
        }


        /*
            Método que calcula o dígito verificador de todo o código de barras.
            Campos que fazem parte deste calculo (Ordem):
                • Cód. do Banco na Câmara de Compensação
                • Cód. da Moeda
                • Fator de Vencimento
                • Valor Contido no Documento
                • Campo Livre
        */

        public string digitoVerificador(string codigoSemDv)
        {
            // Modulus 11 check digit: digits are weighted 2, 3 and so on up to 9, starting from
            // the rightmost digit. Example: 123 gives 3×2 + 2×3 + 1×4 = 16, 16 % 11 = 5, and the
            // result is 11 − 5 = 6. A remainder of 0 or 1 yields 11 or 10, so the method returns
            // 1; an empty input therefore returns 1, and any non-digit character makes
            // Convert.ToInt32 throw.
            int mutiplicadorMaximo = 9;
            /*A constante utilizada na multiplicação do código ficará sempre variando de x a 9,
             * no qual esta multiplicará respectivamente pelo último número até o primeiro*/
            int somatorio = 0;
            int multiplicador; //Utilizado para multiplicar o número do código do último até o primeiro

            multiplicador = 2; //O primeiro valor de multiplicação sempre será o 2
            int modulo;

            //a variável "i" já recebe o tamanho da string da matrícula para que na multiplicação o código seja aproveitado do último número até o primeiro
            for (int i = codigoSemDv.Length - 1; i >= 0; i--) //a cada caractere multiplicamos a constante pelo número correspondente
            {
                somatorio = somatorio + (Convert.ToInt32(codigoSemDv.Substring(i, 1)) * multiplicador); // ex: Multiplicar 1 * "Último dígito da sequência"


                // After weight 9 the cycle restarts at 2, so the ninth digit from the right gets
                // weight 2 again.
                if (multiplicador == mutiplicadorMaximo)
                {
                    multiplicador = 2;
                }
                else
                    multiplicador++;
            }

            modulo = somatorio % 11; //utilizado para descobrir o resto da divisão Inteira "J"

            if ((11 - modulo) > 9)
            {
                return "1";
            }

            return (11 - modulo) + "";

        }

        /// <summary>
        /// Builds installments from the payment condition's parceling rows for the company: each
        /// row's pcl_numerodias is added to the current moment, time of day included, to get the
        /// due date, and pcl_percparcela percent of totalNota becomes the value. Example: a 30-day
        /// row falls due 30 days after the call. Percentages are used as they come, so no rounding
        /// remainder is shifted onto any installment.
        /// </summary>
        private List<ParcelaDTO> GerarParcelas(int codigoEmpresa, long codigoCondicaoPagamento, decimal totalNota)
        {
            // The condition service is built with a null constructor argument, and only its
            // ListarParcelamento method is used.
            var condicaoPagamentoAppService = new CondicaoPagamentoAppService(null);

            var dataAtual = DateTime.Now;

            var parcelaDTOs = new List<ParcelaDTO>();

            foreach (var parcelamento in condicaoPagamentoAppService.ListarParcelamento(codigoEmpresa, codigoCondicaoPagamento))
            {
                var dataVencimento = dataAtual.AddDays(parcelamento.pcl_numerodias);

                var parcelaDTO = new ParcelaDTO();
                parcelaDTO.prc_numeroparcela = parcelamento.pcl_numeroparcela;
                parcelaDTO.prc_datavencimento = dataVencimento;
                parcelaDTO.vlr_parcelas = (parcelamento.pcl_percparcela / 100) * totalNota;

                parcelaDTOs.Add(parcelaDTO);
            }

            return parcelaDTOs;
        }

        /// <summary>
        /// Persists one generated slip as a domain Boleto row and then creates its receivable
        /// installment through IncluirParcelas; the slip must already carry the payer CEP, bank,
        /// cedente account and bar-code data.
        /// </summary>
        public void IncluirBoleto(BoletoBancario dadosBoleto, long codigoLocal, string tipoPessoa, long codigoPessoa, long numeroNotaFiscal, long codigoContaCorrente, long? codigoOperacaoFiscal, long idNotaFiscal, int numeroParcelas, int numeroParcela, long codigoDefinicaoBoleto)
        {
            string boletoHistorico = "";
            string boletoEndereco = "";
            string boletoNomeCedente = "";
            string boletoBairro = "";
            string multa = "1";
            CEP cep = new CEP(dadosBoleto.Sacado.Endereco.CEP);
            var boletoRep = new BoletoRepository(new Context.MelbeTroContext());
            // The bank code makes a round trip: GerarBoleto stores it as Int16, so 041 becomes 41,
            // and PadLeft restores 041 here. The literals 1 and 018 and the empty history,
            // address, neighbourhood and cedente-name strings are stored the same way for every
            // slip.
            var boletoERP = new MelbeTro.Domain.Entities.Boleto(Convert.ToInt32(codigoLocal),
                Convert.ToString(dadosBoleto.Banco.Codigo).PadLeft(3, '0'),
                (CodigoMoeda)dadosBoleto.Boleto.Moeda,
                dadosBoleto.Boleto.LocalPagamento,
                multa,
                "018",
                dadosBoleto.Boleto.NossoNumero,
                dadosBoleto.Boleto.DigitoNossoNumero,
                boletoHistorico,
                boletoEndereco,
                boletoBairro,
                dadosBoleto.Cedente.ContaBancaria.Agencia,
                dadosBoleto.Cedente.ContaBancaria.DigitoAgencia,
                dadosBoleto.Cedente.ContaBancaria.OperacaConta,
                dadosBoleto.Cedente.Nome,
                true,
                dadosBoleto.Boleto.CodigoBarra.DigitoVerificador,
                dadosBoleto.Boleto.CodigoBarra.FatorVencimento.ToString(),
                dadosBoleto.Boleto.ValorBoleto,
                dadosBoleto.Boleto.ValorDesconto,
                dadosBoleto.Boleto.DataDocumento,
                dadosBoleto.Boleto.Especie,
                boletoNomeCedente,
                dadosBoleto.Boleto.DataVencimento,
                dadosBoleto.Sacado.Nome,
                dadosBoleto.Sacado.Endereco.End + dadosBoleto.Sacado.Endereco.Numero,
                dadosBoleto.Sacado.Endereco.Cidade,
                dadosBoleto.Sacado.Endereco.UF,
                dadosBoleto.Sacado.CPFCNPJ,
                tipoPessoa,
                cep
            );
            boletoERP.dbl_id = codigoDefinicaoBoleto;

            // Insert and commit happen before bol_id is read below, so the generated key is
            // available to link the installment to this slip.
            boletoRep.Inserir(boletoERP);
            boletoRep.Commit();

            // Installment data travels as an ExpandoObject, so the member names set here must
            // match the ones IncluirParcelas reads; dynamic access is checked only at run time.
            dynamic sacado = new ExpandoObject();
            sacado.pes_id = codigoPessoa;
            sacado.ntf_numero = numeroNotaFiscal;
            sacado.ntf_id = idNotaFiscal;
            sacado.ctc_id = codigoContaCorrente;
            sacado.bol_id = boletoERP.bol_id;
            sacado.bol_datavencimento = boletoERP.bol_datavencimento;
            sacado.prc_numeroparcela = numeroParcela;
            // The installment value is taken from the stored slip, so it matches what was printed.
            sacado.prc_valor = boletoERP.bol_valor;
            sacado.ope_id = codigoOperacaoFiscal;
            sacado.cpr_numeroparcelas = numeroParcelas;

            this.IncluirParcelas(codigoLocal, sacado);
        }

        /// <summary>
        /// Wraps one slip-linked installment in the nested dynamic shape passed to
        /// ContasPagarReceberAppService.IncluirParcelas: a receivable account with gerencial
        /// account, checking account and person sub-objects plus a one-element parcelas list.
        /// </summary>
        public void IncluirParcelas(long codigoLocal, dynamic dadosParcelas)
        {

            var codigoContaCorrente = (long)dadosParcelas.ctc_id;

            var operacaoFiscalRep = new OperacaoFiscalRepository(new Context.MelbeTroContext());
            // ope_id must be set, because casting a null dynamic value to long throws at run time;
            // the operation supplies the ctg_id used for the gerencial account.
            var operacaoFiscal = operacaoFiscalRep.BuscarPorId((long)dadosParcelas.ope_id);
            var contaGeralRep = new ContaGerencialRepository(new Context.MelbeTroContext());
            var contaGeral = contaGeralRep.BuscarPorId(operacaoFiscal.ctg_id);

            dynamic contaPagarReceber = new ExpandoObject();

            dynamic contaGerencial = new ExpandoObject();
            contaGerencial.ctg_id = operacaoFiscal.ctg_id;

            contaPagarReceber.contaGerencial = contaGerencial;

            dynamic contaCorrente = new ExpandoObject();
            contaCorrente.ctc_id = codigoContaCorrente;

            contaPagarReceber.contaCorrente = contaCorrente;

            dynamic pessoa = new ExpandoObject();
            pessoa.pes_id = dadosParcelas.pes_id;

            contaPagarReceber.pessoa = pessoa;
            contaPagarReceber.cpr_numerodocumento = dadosParcelas.ntf_numero;
            contaPagarReceber.cpr_numeroparcelas = dadosParcelas.cpr_numeroparcelas;
            // The account is always registered as a receivable, numbered with the invoice number
            // and carrying the total installment count of the run.
            contaPagarReceber.cpr_pagarreceber = TipoCPR.Receber;
            contaPagarReceber.cpr_observacao = null;
            contaPagarReceber.prc_periodicidade = null;
            contaPagarReceber.cpr_intervalodias = null;
            contaPagarReceber.cpr_descricao = null;
            // cpr_datainclusao is the current moment, and the remaining account fields are sent as
            // null.
            contaPagarReceber.cpr_datainclusao = DateTime.Now;
            contaPagarReceber.cpr_dataprimeiropagamento = null;
            contaPagarReceber.cpr_contaestornadarelacionada = null;
            contaPagarReceber.pessoaAutorizadaId = null;
            contaPagarReceber.ntf_id = dadosParcelas.ntf_id;
            contaPagarReceber.nfp_id = null;

            dynamic boleto = new ExpandoObject();
            List<Object> parcelas = new List<object>();

            // The single installment keeps the slip id, which is how later GerarBoleto calls find
            // it through bol_id and reprint instead of issuing again.
            boleto.bol_id = dadosParcelas.bol_id;
            boleto.prc_datavencimento = dadosParcelas.bol_datavencimento;
            boleto.prc_numeroparcela = dadosParcelas.prc_numeroparcela;
            boleto.prc_valor = dadosParcelas.prc_valor;
            boleto.prc_codigobarras = null;
            boleto.dataPrevisao = null;
            boleto.statusParcela = null;
            boleto.prc_numeroduplicata = null;
            boleto.formaPagamento = null;
            boleto.fpg_id = null;
            boleto.condicaoPagamento = null;
            boleto.cpg_id = null;

            parcelas.Add(boleto);

            contaPagarReceber.parcelas = parcelas;

            // The downstream service is also built with a null argument and receives the location
            // id unchanged.
            var contasPagarReceberAppService = new ContasPagarReceberAppService(null);
            contasPagarReceberAppService.IncluirParcelas(codigoLocal, contaPagarReceber);
        }

        /// <summary>
        /// Due-date factor: whole days from the fixed base date to the due date, wrapped into 1000
        /// to 9999. Example: 9999 days gives (8999 % 9000) + 1000 = 9999, while 10000 days gives
        /// (9000 % 9000) + 1000 = 1000. Counts below 1000 pass through unchanged because C# % keeps
        /// the sign, so 500 gives −500 + 1000 = 500.
        /// </summary>
        public int calculaFatorVencimento(DateTime dataVencimento)
        {
            string strBaseData = "07/10/1997";

            DateTime baseData;

            // Parsing with pt-BR fixes the day and month order of the base string whatever the
            // thread culture is.
            baseData = DateTime.Parse(strBaseData, new System.Globalization.CultureInfo("pt-BR"));

            // The due date takes a round trip through its text form in the current culture;
            // Subtract(...).Days then drops partial days, so a time of day after midnight adds
            // nothing.
            DateTime vencDt = DateTime.Parse(dataVencimento.ToString());

            //retorna o total de dias entre os dois; passado 9999 (21/02/2025) recomeça em 1000
            return (vencDt.Subtract(baseData).Days - 1000) % 9000 + 1000;
        }

        /// <summary>
        /// Reads a return file as UTF-8: the first line is taken as header and the second as a
        /// message line, then lines are read while their first character is 1; no line content is
        /// kept or returned. Any exception is rethrown wrapped with the message Erro ao ler
        /// arquivo., with the original as inner exception.
        /// </summary>
        public void LerRetorno(System.IO.Stream arquivo)
        {
            try
            {

                //create a stream reader
                StreamReader copyReader = new StreamReader(arquivo, Encoding.UTF8);

                // pular a primeira linha lida
                var linha = "";
                linha = copyReader.ReadLine(); //header

                linha = copyReader.ReadLine(); // menssage

                while (DetalheRetorno.PrimeiroCaracter(linha) == "1")
                {
                    linha = copyReader.ReadLine();

                }
               
                // Closing the reader also closes the stream passed in, so callers cannot read from
                // it afterwards.
                copyReader.Close();

            }
            catch (Exception ex)
            {
                throw new Exception("Erro ao ler arquivo.", ex);
            }



        }
        /// <summary>
        /// Lists slips with their installment, invoice, person and bank through raw SQL, always
        /// leaving out installments with status Cancelada; each optional filter appends one AND
        /// clause.
        /// </summary>
        public IQueryable<BoletoDTO> ListarBoletos(DateTime? dataInicial, DateTime? dataFinal, long? codigoCliente, string codigoBanco, string filtro = null)
        {
            var ctx = new RepositoryBase<BoletoDTO>(new Context.MelbeTroContext());
            var parametros = new List<Object>();

            // The cancelled status is written into the SQL text as the enum's integer value, so
            // renumbering StatusParcela changes this filter.
            var sql = @" select Pessoa.pes_id, Pessoa.pes_nome, NotaFiscal.ntf_numero, Parcela.prc_numeroparcela, 
	                            Boleto.bol_dataemissao, Boleto.bol_datavencimento, Boleto.ban_id, Boleto.bol_valor, Parcela.prc_status, Banco.ban_descricao, Boleto.bol_id
                            from Boleto
                            inner join Parcela on (Parcela.bol_id = Boleto.bol_id)
                            inner join ContaPagarReceber on (ContaPagarReceber.cpr_id = Parcela.cpr_id)
                            inner join NotaFiscal on (NotaFiscal.ntf_id = ContaPagarReceber.ntf_id)
                            inner join Pessoa on (Pessoa.pes_id = NotaFiscal.pes_id)
                            inner join Banco on (Banco.ban_id = Boleto.ban_id)
                            where Parcela.prc_status <> " + ((int)StatusParcela.Cancelada);


            if (!string.IsNullOrEmpty(filtro))
            {
                parametros.Add("%" + filtro + "%");
                // Placeholders {n} point into parametros and are computed right after each Add, so
                // they stay aligned whatever filters are present. Example: with filtro, both dates
                // and a bank code, the placeholders are {0}, then {1} and {2}, then {3}. The
                // surrounding % signs with ilike give a case-insensitive substring match on the
                // bank description in PostgreSQL.
                sql += " and Banco.ban_descricao ilike {" + (parametros.Count - 1) + "}";
            }

            // The date filter applies only when both ends are given; both sides are cast to date,
            // so the range is inclusive by whole day and ignores times.
            if (dataInicial.HasValue && dataFinal.HasValue)
            {
                parametros.Add(dataInicial);
                parametros.Add(dataFinal);
                sql += " and cast(Boleto.bol_dataemissao as date) between cast({" + (parametros.Count - 2) + "} as date) and cast({" + (parametros.Count - 1) + "} as date) ";
            }

            if (!String.IsNullOrEmpty(codigoBanco))
            {
                parametros.Add(codigoBanco);
                sql += " and Boleto.ban_id = {" + (parametros.Count - 1) + "}";
            }

            if (codigoCliente.HasValue)
            {
                // codigoCliente is a long written directly into the SQL text rather than passed as
                // a placeholder, so it takes no slot in parametros.
                sql += " and Pessoa.pes_id = " + codigoCliente;
            }

            // The query comes back as IQueryable from ComandoSql, and the selected columns must
            // map onto BoletoDTO.
            return ctx.ComandoSql(sql, parametros);
        }

        /// <summary>
        /// Reprints one stored slip: the Base64 id is decoded to bol_id, the installment holding it
        /// is found, and its account is passed with that single installment to ReemissaoBoleto.
        /// Throws when no installment refers to the slip.
        /// </summary>
        public byte[] ImprimirBoleto(long? codigoLocal, string codigoBoleto)
        {
            var context = new MelbeTro.Data.Context.MelbeTroContext();
             
            var codigoBoletoDecodificado = System.Convert.ToInt64(Base64Helper.DecodeFrom64(codigoBoleto));

            var parcelaRep = new MelbeTro.Data.Repositories.ParcelaRepository(context);
            var contaPagarReceberRep = new ContaPagarReceberRepository(context);
            var notaFiscalRep = new MelbeTro.Data.Repositories.NotaFiscalRepository(context);

            var parcela = parcelaRep.Buscar(prc => prc.bol_id == codigoBoletoDecodificado);

            if (parcela == null)
            {
                throw new Exception("Boleto não localizado!");
            }

            var contaPagarReceber = contaPagarReceberRep.BuscarPorId(parcela.cpr_id);

            var parcelas = new List<Parcela>();
            parcelas.Add(parcela);



            return this.ReemissaoBoleto(codigoLocal, parcelas, contaPagarReceber);
        }

        /// <summary>
        /// Rebuilds printable slips for installments that already have stored Boleto rows: issuer
        /// and payer data are read again, but each number comes from the stored bol_nossonumero and
        /// each value from prc_valor. Nothing is written back, so reprints leave the counter and
        /// records untouched, and all repositories share one context.
        /// </summary>
        private byte[] ReemissaoBoleto(long? codigoLocal, List<MelbeTro.Domain.Entities.Parcela> parcelas, MelbeTro.Domain.Entities.ContaPagarReceber contaPagarReceber)
        {
            var context = new MelbeTro.Data.Context.MelbeTroContext();

            var boletos = new List<BoletoBancario>();
            var boletoBancario = new BoletoBancario();

            var contaPagarReceberRep = new ContaPagarReceberRepository(context);
            var boletoRep = new BoletoRepository(context);
            var notaFiscalRep = new MelbeTro.Data.Repositories.NotaFiscalRepository(context);
            var pessoaRep = new MelbeTro.Data.Repositories.PessoaRepository(context);
            var localRep = new MelbeTro.Data.Repositories.LocalRepository(context);
            var empresaRep = new MelbeTro.Data.Repositories.EmpresaRepository(context);
            var logradouroCidadeRep = new MelbeTro.Data.Repositories.LogradouroCidadeRepository(context);
            var contaCorrenteRep = new MelbeTro.Data.Repositories.ContaCorrenteRepository(context);
            var bancoRep = new MelbeTro.Data.Repositories.BancoRepository(context);
            var clienteRep = new MelbeTro.Data.Repositories.ClienteRepository(context);
            var boletoEspecieRep = new MelbeTro.Data.Repositories.BoletoEspecieRepository(context);
            var boletoCarteiraRep = new MelbeTro.Data.Repositories.BoletoCarteiraRepository(context);
            var bairroRep = new MelbeTro.Data.Repositories.BairroRepository(context);
            var cepRep = new MelbeTro.Data.Repositories.CepRepository(context);
            var cidadeRep = new MelbeTro.Data.Repositories.CidadeRepository(context);
            var logradouroRep = new MelbeTro.Data.Repositories.LogradouroRepository(context);
            var estadoRep = new MelbeTro.Data.Repositories.EstadoRepository(context);
            var formaPagamentoNotaRep = new MelbeTro.Data.Repositories.NotaFiscalFormaPgtoRepository(context);
            var formaPagamentoRep = new MelbeTro.Data.Repositories.FormaPagamentoRepository(context);
            var definicaoBoletoRep = new MelbeTro.Data.Repositories.DefinicaoBoletoRepository(context);

            // The account must be tied to an invoice with ntf_id set, and the invoice must have
            // pes_id, since .Value throws on null.
            var notaFiscal = notaFiscalRep.BuscarPorId(contaPagarReceber.ntf_id.Value);

            var pessoa = pessoaRep.BuscarPorId((int)notaFiscal.pes_id.Value);

            long codigoLocalBoleto = codigoLocal.HasValue ? codigoLocal.Value : notaFiscal.loc_id;

            var local = localRep.BuscarPorId(codigoLocalBoleto);

            long codigoPessoa = pessoa.pes_id;
            var empresa = empresaRep.BuscarPorId (local.emp_id);
            var logradouroCidade = logradouroCidadeRep.BuscarPorId(local.lcd_id);
            var bairroCodigo = logradouroCidade.bai_id.Value;
            var bairro = bairroRep.BuscarPorId(bairroCodigo);
            var cepCodigo = logradouroCidade.cep_id.Value;
            var cep = cepRep.BuscarPorId(cepCodigo);
            var cidade = cidadeRep.BuscarPorId(logradouroCidade.cid_id.Value);
            var logradouro = logradouroRep.BuscarPorId(logradouroCidade.log_id);
            var estado = estadoRep.BuscarPorId(cidade.est_id);
            var codigoTipoImpressao = 1; //1-Individual / 2-Carne

            var numeroInscricao = local.loc_cnpj.Numero;


            notaFiscalRep.carregarDadosRelacionados(notaFiscal, "NotasFiscaisFormasPgtos");

            long codigoFormaPgto = 0;
            // The boleto payment form is chosen as in GerarBoleto, with the last boleto-type form
            // on the invoice winning, so a reprint uses the account and definition configured now.
            foreach (var formaPagamentoNota in notaFiscal.NotasFiscaisFormasPgtos)
            {
                var formaPagamentoBoleto = formaPagamentoRep.Buscar(fpg => fpg.fpg_id == formaPagamentoNota.fpg_id && fpg.fpg_tipopagamento == (int)Domain.Enuns.FormaPagamento.BoletoBancario);
                if (formaPagamentoBoleto != null)
                {
                    codigoFormaPgto = formaPagamentoBoleto.fpg_id;
                }
            }

            var formaPagamento = formaPagamentoRep.BuscarPorId(codigoFormaPgto);
            var definicaoBoleto = definicaoBoletoRep.Buscar(db => db.fpg_id == formaPagamento.fpg_id);

            // ctc_id must be set on the payment form, since .Value throws on null.
            var contaCorrente = contaCorrenteRep.BuscarPorId(formaPagamento.ctc_id.Value);

            if (contaCorrente == null)
            {
                throw new Exception("Conta corrente não localizada, ou não configurada na forma de pagamento utilizada! Acesse o cadastro da forma de pagamento e selecione uma conta corrente.");
            }

            if (contaCorrente.ban_id == null)
            {
                throw new Exception("O Banco não está configurado na conta corrente vinculada a forma de pagamento utilizada! Acesso o cadastro da conta corrente e selecione o banco a ser utilizado.");
            }

            var banco = bancoRep.BuscarPorId(contaCorrente.ban_id);
            var cliente = clienteRep.Buscar(cli => cli.pes_id == codigoPessoa);
            var boletoCarteira = boletoCarteiraRep.Buscar(bc => bc.crt_id == definicaoBoleto.crt_id);

            if (boletoCarteira == null)
            {
                throw new Exception("A configuração da carteira de cobrança do boleto não foi localizada!");
            }


            var boletoEspecie = boletoEspecieRep.Buscar(be => be.ban_id == banco.ban_id);

            foreach (var parcela in parcelas)
            {
                var nossoNumero = "00000000";
                // Each installment must have bol_id; its stored slip row provides the number that
                // each bank branch below reshapes.
                var boleto = boletoRep.BuscarPorId(parcela.bol_id.Value);

                var cedente = new BoletoNet.Cedente(numeroInscricao, empresa.emp_razaosocial,
               contaCorrente.ctc_numeroagencia, contaCorrente.ctc_numeroconta, contaCorrente.ctc_digitoverificadorconta);

                if (definicaoBoleto.dbl_numeroconvenio != "" && definicaoBoleto.dbl_numeroconvenio != null)
                {
                    cedente.Convenio = Convert.ToInt64(definicaoBoleto.dbl_numeroconvenio);
                }

                var contaBancaria = new ContaBancaria(contaCorrente.ctc_numeroagencia, contaCorrente.ctc_digitoverificadoragencia, contaCorrente.ctc_numeroconta, contaCorrente.ctc_digitoverificadorconta, contaCorrente.ctc_operacaoconta);

                cedente.ContaBancaria = contaBancaria;

                var enderecoCedente = new Endereco();
                enderecoCedente.Bairro = bairro.bai_nome;
                enderecoCedente.CEP = cep.cep_cep.CodigoCep;
                enderecoCedente.Cidade = cidade.cid_descricao;
                enderecoCedente.Complemento = local.loc_complemento;
                enderecoCedente.Email = local.loc_email.Endereco;
                enderecoCedente.End = logradouro.log_logradouro;
                enderecoCedente.Numero = local.loc_numeroestabelecimento;
                enderecoCedente.UF = estado.est_sigla;
                cedente.Endereco = enderecoCedente;

                // Payer data is read from the invoice's current recipient fields, so changes made
                // to the invoice after issue appear on the reprint.
                var sacado = new Sacado(notaFiscal.ntf_cnpjcpfdest, notaFiscal.ntf_nomedest);

                var enderecoSacado = new Endereco();
                enderecoSacado.End = notaFiscal.ntf_logradourodest;
                enderecoSacado.Numero = notaFiscal.ntf_numeroenderecodest;
                enderecoSacado.Bairro = notaFiscal.ntf_bairrodest;
                enderecoSacado.Cidade = notaFiscal.ntf_municipiodest;
                enderecoSacado.CEP = notaFiscal.ntf_cepdest.CodigoCep.ToString();
                enderecoSacado.UF = notaFiscal.ntf_ufdest;
                enderecoSacado.Complemento = notaFiscal.ntf_complementodest;

                if (notaFiscal.ntf_emaildest != null)
                {
                    enderecoSacado.Email = notaFiscal.ntf_emaildest.ToString();
                }

                sacado.Endereco = enderecoSacado;

                //  Variáveis Utilizadas no objeto da classe Boleto
                string numeroParcela = Convert.ToString(parcela.prc_numeroparcela);


                /////////////////////////Gerar boleto
                var boletox = new Boleto();
                var numeroDocumento = "";
                string numeroAno = DateTime.Now.ToString("yy");

                string instrucoes = definicaoBoleto.dbl_mensagem1 + " " +
                                   definicaoBoleto.dbl_mensagem2 + " " +
                                   definicaoBoleto.dbl_mensagem3 + " " +
                                definicaoBoleto.dbl_mensagemmora;

                // Bank codes and carteira mappings match GerarBoleto, and each branch cuts the
                // stored number back to the length built there.
                switch (banco.ban_id)
                {

                    #region Banco do Brasil
                    case "001":
                        cedente.Codigo = contaCorrente.ctc_numeroconta;

                        // Branch 001 passes the stored number as it is.
                        numeroDocumento = boleto.bol_nossonumero;
                        boletox = new Boleto(Convert.ToDateTime(parcela.prc_datavencimento), parcela.prc_valor, boletoCarteira.crt_codigo, numeroDocumento, cedente);
                        var instrucao_BancoBrasil = new Instrucao_BancoBrasil();
                        instrucao_BancoBrasil.Descricao = instrucoes;
                        boletox.Instrucoes.Add(instrucao_BancoBrasil);
                        boletox.EspecieDocumento = new EspecieDocumento_BancoBrasil("2");
                        break;
                    #endregion
                    #region Caixa Econômica

                    case "104":
                        cedente.Codigo = contaCorrente.ctc_numeroconta.PadLeft(6, '0');
                        // Hyphens are removed and the first 17 characters kept, matching the
                        // 14-prefixed 17-digit number built at issue; a shorter stored value makes
                        // Substring throw ArgumentOutOfRangeException.
                        nossoNumero = boleto.bol_nossonumero.ToString().Replace("-", "");
                        numeroDocumento = boletoCarteira.crt_codigo.Equals("CS") ? "" : nossoNumero.Substring(0, 17);
                        boletox = new Boleto(Convert.ToDateTime(parcela.prc_datavencimento), parcela.prc_valor, boletoCarteira.crt_codigo.Equals("CR") ? "RG" : boletoCarteira.crt_codigo, numeroDocumento, cedente);
                        var instrucao_Caixa = new Instrucao_Caixa();
                        instrucao_Caixa.Descricao = instrucoes;
                        boletox.Instrucoes.Add(instrucao_Caixa);
                        boletox.EspecieDocumento = new EspecieDocumento_Caixa("1");
                        break;
                    #endregion
                    #region Bradesco

                    case "237":
                    case "204":
                    case "394":
                    case "036":
                        cedente.Codigo = contaCorrente.ctc_numeroconta.PadLeft(7, '0');
                        // Slashes and hyphens are removed, then the first three characters are
                        // skipped and the next 11 kept, the length of the padded counter at issue.
                        nossoNumero = boleto.bol_nossonumero.Replace("/", "").Replace("-", "");
                        numeroDocumento = nossoNumero.Substring(3, 11);
                        boletox = new Boleto(Convert.ToDateTime(parcela.prc_datavencimento), parcela.prc_valor, boletoCarteira.crt_codigo, numeroDocumento, cedente);
                        var instrucao_Bradesco = new Instrucao_Bradesco();
                        instrucao_Bradesco.Descricao = instrucoes;
                        boletox.Instrucoes.Add(instrucao_Bradesco);
                        boletox.EspecieDocumento = new EspecieDocumento_Bradesco("2");
                        break;

                    #endregion
                    #region Sicred

                    case "748":

                        var cooperativa = contaCorrente.ctc_unidadeatendimento.ToString();

                        cedente.ContaBancaria.OperacaConta = cooperativa;

                        cedente.Codigo = contaCorrente.ctc_numeroagencia + cooperativa + contaCorrente.ctc_numeroconta.PadLeft(5, '0');
                        nossoNumero = boleto.bol_nossonumero.Replace("/", "").Replace("-", "");
                        // The first eight characters are kept, the length of the year, 2 and
                        // counter number built at issue.
                        numeroDocumento = nossoNumero.Substring(0, 8);
                        boletox.DigitoNossoNumero = boleto.bol_dvnossonumero;
                        var codigoCarteira = boletoCarteira.crt_codigo.Equals("A") ? "1" : (boletoCarteira.crt_codigo.Equals("C") ? "3" : boletoCarteira.crt_codigo);
                        boletox = new Boleto(Convert.ToDateTime(parcela.prc_datavencimento), parcela.prc_valor, codigoCarteira, numeroDocumento, cedente);
                        boletox.Instrucoes = new List<IInstrucao>{
                                                 new Instrucao_Sicredi
                                                 {
                                                     Descricao = definicaoBoleto.dbl_mensagem1 + " " +
                                                                 definicaoBoleto.dbl_mensagem2 + " " +
                                                                 definicaoBoleto.dbl_mensagem3 + " " +
                                                                 definicaoBoleto.dbl_mensagemmora
                                                 },
                                            };

                        boletox.EspecieDocumento = new EspecieDocumento_Sicredi("A");
                        break;

                    #endregion
                    #region Banrisul

                    case "041":
                        cedente.Codigo = contaCorrente.ctc_numeroagencia.PadLeft(4, '0') + contaCorrente.ctc_numeroconta.PadLeft(9, '0');
                        nossoNumero = boleto.bol_nossonumero.Replace("/", "").Replace("-", "");
                        // The same cleanup keeps eight characters, the padding length used at
                        // issue.
                        numeroDocumento = nossoNumero.Substring(0, 8);
                        boletox = new Boleto(Convert.ToDateTime(parcela.prc_datavencimento), parcela.prc_valor, boletoCarteira.crt_codigo, numeroDocumento, cedente);
                        var instrucao_Banrisul = new Instrucao_Banrisul();
                        instrucao_Banrisul.Descricao = instrucoes;
                        boletox.Instrucoes.Add(instrucao_Banrisul);
                        boletox.EspecieDocumento = new EspecieDocumento_Banrisul("2");
                        break;

                    #endregion
                    #region Itaú

                    case "031":
                    case "341":


                        cedente.Codigo = contaCorrente.ctc_numeroconta.PadLeft(5, '0');
                        nossoNumero = boleto.bol_nossonumero.Replace("/", "").Replace("-", "");
                        // Drops the first three characters and then the last one. Example: stored
                        // 109/12345678-9 becomes 109123456789, then 123456789, then 12345678.
                        numeroDocumento = nossoNumero.Substring(3);
                        numeroDocumento = numeroDocumento.Substring(0, numeroDocumento.Length - 1);

                        boletox = new Boleto(Convert.ToDateTime(parcela.prc_datavencimento), parcela.prc_valor, boletoCarteira.crt_codigo, numeroDocumento, cedente);
                        var instrucao_Itau = new Instrucao_Itau();
                        instrucao_Itau.Descricao = instrucoes;
                        boletox.Instrucoes.Add(instrucao_Itau);
                        boletox.EspecieDocumento = new EspecieDocumento_Itau("1");
                        break;

                    #endregion
                    #region Santander
                    case "353":
                    case "351":
                    case "033":
                        cedente.Codigo = contaCorrente.ctc_numeroconta.PadLeft(7, '0');
                        nossoNumero = boleto.bol_nossonumero.Replace("/", "").Replace("-", "");
                        // Keeps twelve characters, the padded length at issue; the carteira is
                        // again the literal 101.
                        numeroDocumento = nossoNumero.Substring(0, 12);
                        boletox = new Boleto(Convert.ToDateTime(parcela.prc_datavencimento), parcela.prc_valor, "101", numeroDocumento, cedente);
                        boletox.Instrucoes = new List<IInstrucao>{
                                                 new Instrucao_Santander
                                                 {
                                                     Descricao = definicaoBoleto.dbl_mensagem1 + " " +
                                                                 definicaoBoleto.dbl_mensagem2 + " " +
                                                                 definicaoBoleto.dbl_mensagem3 + " " +
                                                                 definicaoBoleto.dbl_mensagemmora
                                                 },
                                            };

                        boletox.EspecieDocumento = new EspecieDocumento_Santander("2");

                        break;
                        #endregion


                }

                boletox.Cedente = cedente;
                boletox.CodigoBarra.CodigoBanco = banco.ban_id;
                boletox.Aceite = definicaoBoleto.dbl_aceite; //ACEITE DO TITULO
                boletox.CodigoBarra.Moeda = Convert.ToInt32(CodigoMoeda.SemDefinicao);
                boletox.ContaBancaria = contaBancaria;
                boletox.DataDocumento = notaFiscal.ntf_dataemissao;
                // As at issue, the printed document number is the installment number padded to six
                // digits.
                boletox.NumeroDocumento = numeroParcela.PadLeft(6, '0');
                boletox.Sacado = sacado;
                boletox.LocalPagamento = !string.IsNullOrEmpty(definicaoBoleto.dbl_msglocalpagamento) ? definicaoBoleto.dbl_msglocalpagamento : "QUALQUER BANCO ATÉ O VENCIMENTO";

                boletoBancario = new BoletoBancario();
                boletoBancario.CodigoBanco = Convert.ToInt16(banco.ban_id);
                boletoBancario.Boleto = boletox;
                boletoBancario.MostrarCodigoCarteira = false;

                // data_sincro must be set; it becomes the processing date in place of the current
                // day.
                boletox.DataProcessamento = boleto.data_sincro.Value;

                // Print model handling matches GerarBoleto, and the last installment's setting
                // decides the PDF layout.
                if (definicaoBoleto.dbl_modeloimpressao == 2)
                {
                    codigoTipoImpressao = 3;
                    boletoBancario.FormatoCarne = true;
                }
                else
                {
                    codigoTipoImpressao = 1;
                    boletoBancario.FormatoCarne = false;
                }

                boletoBancario.OcultarInstrucoes = true;
                boletoBancario.OcultarReciboSacado = false;
                boletoBancario.MostrarComprovanteEntrega = true;
                // Valida runs on each slip before it is added; nothing is persisted on this path.
                boletoBancario.Boleto.Valida();
                boletos.Add(boletoBancario);

            }


            // All slips are rendered into one PDF through the last BoletoBancario; with an empty
            // installment list the fresh instance from the start is used and the list is empty.
            return boletoBancario.MontaBytesListaBoletosPDF(boletos, "Boletos Bancários", "", "", false, false, codigoTipoImpressao, 100f);
        }
    }
}
