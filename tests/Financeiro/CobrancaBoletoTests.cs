/*
 * Tests collection by bank slip against the shared database. The constructor seeds company 9609
 * with an address, a payer document, two bank accounts with their payment forms, portfolios and
 * slip definitions, one sale note with its receivable, four slips with one parcel each, and an
 * earlier remittance that already holds slips 960902 and 960903. Remittance tests generate a CNAB
 * file with RemessaBoletoAppService and check fixed column positions. Return tests build
 * fixed-width files with Linha, pass them to RetornoBoletoAppService.LerRetorno and expect the
 * matching parcel to become Liquidada. NotaEmBoleto adds notes for BoletoAppService.GerarBoleto.
 * On return a parcel is found through its slip's nosso número, so every seeded slip has a distinct
 * one.
 */
using System;
using System.Linq;
using System.Text;
using MelbeTro.Application;
using MelbeTro.Data.Context;
using MelbeTro.Domain.Enuns;
using MelbeTro.Helpers;
using MelbeTro.Tests.Application;
using Newtonsoft.Json.Linq;
using Xunit;
using Entidades = MelbeTro.Domain.Entities;

namespace MelbeTro.Tests.Financeiro
{
    /// <summary>Cobrança por boleto: o arquivo de remessa CNAB enviado ao banco e o arquivo de retorno que quita a parcela.</summary>
    [Collection("BancoDados")]
    public class CobrancaBoletoTests
    {
        /// <summary>
        /// Slips and parcels fall due twenty days from today. As a static field it is computed once
        /// and shared by the seed and by the dates written into the files.
        /// </summary>
        private static readonly DateTime Vencimento = DateTime.Today.AddDays(20);

        public CobrancaBoletoTests()
        {
            EmpresaTeste.Criar(9609);
            EmpresaTeste.Pessoa(9609, 960901, "PAULO PAGADOR");
            // The arguments fill {0} with today, {1} with Vencimento, {2} with the CNAB_400 value
            // and {3} with the BoletoBancario value. The update after the bank '001' insert resets
            // it to CNAB 400 on every run, because the CNAB 240 return test switches it and the
            // insert alone would keep that. Instruction code '01' is seeded for both banks, as isp
            // 9609 and isp 9619.
            EmpresaTeste.Sql(@"
insert into pais (pse_id, pse_nome, pse_sigla, pse_codigoiso, pse_status) values (1058, 'BRASIL', 'BR', 76, true) on conflict do nothing;
insert into estado (est_id, pse_id, est_sigla, est_status) values (35, 1058, 'SP', true) on conflict do nothing;
insert into cidade (cid_id, est_id, cid_descricao, cid_capitalestado, cid_capitalpais, cid_numcepinicial, cid_numcepfinal, cid_status) values (3550308, 35, 'SAO PAULO', true, false, 1000000, 5999999, true) on conflict do nothing;
insert into bairro (bai_id, bai_nome, bai_ativo) values (9609, 'CENTRO', true) on conflict do nothing;
insert into cep (cep_id, cep_cep, cid_id) values (9609, '01009609', 3550308) on conflict do nothing;
update logradourocidade set bai_id = 9609, cep_id = 9609, cid_id = 3550308 where lcd_id = 9609;
insert into pessoafisica (pef_id, pes_id, pef_cpf, pef_produtorrural) values (960901, 960901, '52998224725', false) on conflict do nothing;
insert into banco (ban_id, ban_digitoverificador, ban_descricao, ban_emiteboleto, ban_padraoarquivoremessa) values ('001', '9', 'BANCO DO BRASIL', true, {2}) on conflict do nothing;
update banco set ban_padraoarquivoremessa = {2} where ban_id = '001';
insert into tipocontacorrente (tcc_id, tcc_descricao, tcc_tipoconta) values (2, 'BANCO', 2) on conflict do nothing;
insert into contacorrente (ctc_id, emp_id, loc_id, ban_id, tcc_id, ctc_descricao, ctc_numeroagencia, ctc_digitoverificadoragencia, ctc_numeroconta, ctc_digitoverificadorconta, ctc_ativo, ctc_dataultimofechamento, ctc_cepagencia)
  values (9609, 9609, 9609, '001', 2, 'BB COBRANCA', '1234', '5', '98765', '0', true, {0}, '') on conflict do nothing;
insert into formapagamento (fpg_id, emp_id, ctc_id, fpg_descricao, fpg_ativo, fpg_emiteboleto, fpg_tipopagamento, fpg_principal, fpg_imprimecarne, fpg_tipoavistaaprazo, fpg_padraosistema, fpg_quitacaoantecipacao, fpg_codigo)
  values (9609, 9609, 9609, 'BOLETO BB', true, true, {3}, false, false, 1, false, false, 9) on conflict do nothing;
insert into boletocarteira (crt_id, ban_id, crt_descricao, crt_codigo, crt_ativo) values (9609, '001', 'SIMPLES', '17', true) on conflict do nothing;
insert into definicaoboleto (dbl_id, fpg_id, crt_id, dbl_tipojuromora, dbl_percjuromora, dbl_formatonossonumero, dbl_numeroconvenio, dbl_numerocontrato, dbl_formaemissao, dbl_distribuicao, dbl_aceite,
  dbl_codigoprotesto, dbl_codigomulta, dbl_diasaplicarmulta, dbl_valormulta, dbl_codigobaixa, dbl_msglocalpagamento, dbl_nossonumeroinicial, dbl_nossonumerofinal, dbl_boletosfaltantes, dbl_padraoarquivoremessa, dbl_modeloimpressao, dbl_especiedocumento)
  values (9609, 9609, 9609, 1, 0.5, 1, '1234567', '1', 1, 1, 'N', 3, 2, 1, 2, 1, 'PAGAVEL EM QUALQUER BANCO', '1', '9999999999', 100, {2}, 1, 2) on conflict do nothing;
insert into modelodocfiscal (mdf_id, mdf_descricao, mdf_ativa) values (9609, 'NF-e', true) on conflict do nothing;
insert into seriefiscal (ser_id, mdf_id, loc_id, ser_serie, ser_emitentedocumento, ser_numero, ser_ativo) values (9609, 9609, 9609, '1', 0, 1, true) on conflict do nothing;
insert into notafiscal (ntf_id, loc_id, pes_id, ser_id, ntf_nroinutilizadosefaz, ntf_serie, ntf_ambiente, ntf_status, ntf_dataemissao, ntf_datainclusao, ntf_tipooperacao,
  ntf_numero, ntf_identificadordestino, ntf_tipoemissao, ntf_codigoibgemundest, ntf_bacenpaisdest, ntf_modalidadefrete, ntf_tiponota, ntf_docfiscal,
  ntf_indicadorpresenca, ntf_consumidorfinal, ntf_modelo, ntf_cepdest)
  values (9609, 9609, 960901, 9609, false, 1, 2, 1, {0}, {0}, 1, 123, 1, 1, 0, 1058, 9, 0, true, 1, 1, '55', '01001000') on conflict do nothing;
insert into contapagarreceber (cpr_id, loc_id, pes_id, ntf_id, cpr_numerodocumento, cpr_numeroparcelas, cpr_pagarreceber, cpr_datainclusao, cpr_estornado)
  values (9609, 9609, 960901, 9609, '000123', 2, 1, {0}, false) on conflict do nothing;
insert into boleto (bol_id, loc_id, ban_id, bol_moeda, bol_tiporegistro, bol_tipocarteira, bol_nossonumero, bol_agencia, bol_cedente, bol_status, bol_fatorvencimento, bol_valor, bol_valordeducoes,
  bol_dataemissao, bol_datavencimento, bol_nomesacado, bol_cepsacado, dbl_id) values
  (960901, 9609, '001', '9', '1', '17', '12345670000000123', '1234', '98765', true, '1000', 150, 0, {0}, {1}, 'PAULO PAGADOR', '01009609', 9609),
  (960902, 9609, '001', '9', '1', '17', '12345670000000124', '1234', '98765', true, '1000', 150, 0, {0}, {1}, 'PAULO PAGADOR', '01009609', 9609),
  (960903, 9609, '001', '9', '1', '17', '123456700125', '1234', '98765', true, '1000', 150, 0, {0}, {1}, 'PAULO PAGADOR', '01009609', 9609) on conflict do nothing;
insert into parcela (prc_id, cpr_id, bol_id, prc_numeroparcela, prc_valor, prc_datavencimento, prc_status, prc_estornado) values
  (960901, 9609, 960901, 1, 150, {1}, 0, false), (960902, 9609, 960902, 2, 150, {1}, 0, false), (960903, 9609, 960903, 3, 150, {1}, 0, false) on conflict do nothing;
insert into instrucaoboleto (isp_id, ban_id, isp_codigo, isp_descricao) values (9609, '001', '01', 'REGISTRO DE TITULOS') on conflict do nothing;
insert into remessaboleto (rem_id, loc_id, ban_id, usu_id, rem_sequencia, rem_datageracao, rem_padraoarquivoremessa, rem_valortotal, rem_qtdeboletos) values (9609, 9609, '001', 9609, 1, {0}, {2}, 300, 2) on conflict do nothing;
insert into parcelaboleto (prb_id, prc_id, bol_id, rem_id, isp_id) values (960902, 960902, 960902, 9609, 9609), (960903, 960903, 960903, 9609, 9609) on conflict do nothing;
insert into banco (ban_id, ban_digitoverificador, ban_descricao, ban_emiteboleto, ban_padraoarquivoremessa) values ('041', '8', 'BANRISUL', true, {2}) on conflict do nothing;
insert into contacorrente (ctc_id, emp_id, loc_id, ban_id, tcc_id, ctc_descricao, ctc_numeroagencia, ctc_digitoverificadoragencia, ctc_numeroconta, ctc_digitoverificadorconta, ctc_ativo, ctc_dataultimofechamento, ctc_cepagencia)
  values (9619, 9609, 9609, '041', 2, 'BANRISUL COBRANCA', '0100', '0', '1234567', '0', true, {0}, '') on conflict do nothing;
insert into formapagamento (fpg_id, emp_id, ctc_id, fpg_descricao, fpg_ativo, fpg_emiteboleto, fpg_tipopagamento, fpg_principal, fpg_imprimecarne, fpg_tipoavistaaprazo, fpg_padraosistema, fpg_quitacaoantecipacao, fpg_codigo)
  values (9619, 9609, 9619, 'BOLETO BANRISUL', true, true, {3}, false, false, 1, false, false, 19) on conflict do nothing;
insert into boletocarteira (crt_id, ban_id, crt_descricao, crt_codigo, crt_ativo) values (9619, '041', 'SIMPLES', '1', true) on conflict do nothing;
insert into definicaoboleto (dbl_id, fpg_id, crt_id, dbl_tipojuromora, dbl_percjuromora, dbl_formatonossonumero, dbl_numeroconvenio, dbl_numerocontrato, dbl_formaemissao, dbl_distribuicao, dbl_aceite,
  dbl_codigoprotesto, dbl_codigomulta, dbl_diasaplicarmulta, dbl_valormulta, dbl_codigobaixa, dbl_msglocalpagamento, dbl_nossonumeroinicial, dbl_nossonumerofinal, dbl_boletosfaltantes, dbl_padraoarquivoremessa, dbl_modeloimpressao, dbl_especiedocumento)
  values (9619, 9619, 9619, 1, 0.5, 1, '', '1', 1, 1, 'N', 3, 2, 1, 2, 1, 'PAGAVEL EM QUALQUER BANCO', '1', '100', 100, {2}, 1, 2) on conflict do nothing;
insert into boleto (bol_id, loc_id, ban_id, bol_moeda, bol_tiporegistro, bol_tipocarteira, bol_nossonumero, bol_agencia, bol_cedente, bol_status, bol_fatorvencimento, bol_valor, bol_valordeducoes,
  bol_dataemissao, bol_datavencimento, bol_nomesacado, bol_cepsacado, dbl_id) values
  (960904, 9609, '041', '9', '1', '1', '00000100-81', '0100', '1234567', true, '1000', 150, 0, {0}, {1}, 'PAULO PAGADOR', '01009609', 9619) on conflict do nothing;
insert into parcela (prc_id, cpr_id, bol_id, prc_numeroparcela, prc_valor, prc_datavencimento, prc_status, prc_estornado) values (960904, 9609, 960904, 4, 150, {1}, 0, false) on conflict do nothing;
insert into instrucaoboleto (isp_id, ban_id, isp_codigo, isp_descricao) values (9619, '041', '01', 'REMESSA') on conflict do nothing;",
                    DateTime.Today, Vencimento, (int)PadraoArquivoRemessa.CNAB_400, (int)FormaPagamento.BoletoBancario);
        }

        [Fact]
        public void RemessaCnab400TemOCabecalhoEUmDetalhePorBoleto()
        {
            // Remittance 9610, with sequence 7, becomes the latest for bank '001', so the new file
            // is expected to take sequence 8.
            EmpresaTeste.Sql("insert into remessaboleto (rem_id, loc_id, ban_id, usu_id, rem_sequencia, rem_datageracao, rem_padraoarquivoremessa, rem_valortotal, rem_qtdeboletos) values (9610, 9609, '001', 9609, 7, {0}, {1}, 150, 1) on conflict do nothing;",
                DateTime.Today, (int)PadraoArquivoRemessa.CNAB_400);
            // Each array item names the slip, payer, receivable and instruction code to send.
            var dados = JArray.FromObject(new[] { new { bol_id = 960901, pes_id = 960901, cpr_id = 9609, isp_codigo = "01" } });

            // GerarRemessa returns the file bytes. ASCII decoding fits a fixed-width layout with
            // one byte per character.
            var arquivo = Encoding.ASCII.GetString(new RemessaBoletoAppService().GerarRemessa(9609, 9609, dados).ToArray());

            var linhas = arquivo.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            // The three lines are a header, one detail for the single slip and a trailer, each
            // exactly 400 columns wide.
            Assert.Equal(3, linhas.Length);
            Assert.All(linhas, l => Assert.Equal(400, l.Length));
            Assert.StartsWith("01REMESSA01COBRANCA", linhas[0]);
            var detalhe = linhas[1];
            Assert.Equal("1", detalhe.Substring(0, 1));
            // Substring offsets are zero-based, so 108 reads columns 109 and 110, the instruction
            // code.
            Assert.Equal("01", detalhe.Substring(108, 2));
            // Columns 111 to 120 hold the receivable's document number '000123', padded with
            // spaces.
            Assert.Equal("000123", detalhe.Substring(110, 10).Trim());
            Assert.Equal(Vencimento.ToString("ddMMyy"), detalhe.Substring(120, 6));
            // Columns 127 to 139 hold the value in cents, zero-padded to 13 digits: 150.00 becomes
            // 15000 and then 0000000015000.
            Assert.Equal("0000000015000", detalhe.Substring(126, 13));
            // Columns 221 to 234 hold the payer's document number, left-padded with zeros to 14
            // characters. Trimming the zeros gives back the seeded value.
            Assert.Equal("52998224725", detalhe.Substring(220, 14).TrimStart('0'));
            using (var contexto = new MelbeTroContext())
            {
                var ligacao = contexto.Set<Entidades.ParcelaBoleto>().Single(p => p.prc_id == 960901);
                // Instruction code '01' exists for both banks, and isp_id 9609 shows that the one
                // for bank '001' was taken.
                Assert.Equal(9609, ligacao.isp_id);
                var remessa = contexto.Set<Entidades.RemessaBoleto>().Single(r => r.rem_id == ligacao.rem_id);
                Assert.Equal(150m, remessa.rem_valortotal);
                Assert.Equal(1, remessa.rem_qtdeboletos);
                // The total and the count cover only the one slip sent.
                Assert.Equal(8, remessa.rem_sequencia);
            }
        }

        [Fact]
        public void ConveniosListadosPeloNomeSaoSoOsQueOContem()
        {
            EmpresaTeste.Sql("insert into boletoconvenio (cvn_id, ban_id, cvn_descricao, cvn_formato, cvn_ativo) values (9609, '001', 'CONVENIO SETE DIGITOS', '7', true), (9619, '041', 'CONVENIO BANRISUL', '7', true) on conflict do nothing;");

            // The lower-case term matches only the upper-case description of convenio 9619, so the
            // name filter is expected to ignore case and leave out 9609.
            Assert.Equal(new[] { 9619 }, new BoletoConvenioAppService().Listar("banrisul").Select(c => c.cvn_id).ToArray());
        }

        /// <summary>
        /// Builds a line of tamanho spaces and writes each field from its 1-based starting column:
        /// Tuple.Create(14, "T") puts 'T' at index 13. Where fields overlap, the later one wins. A
        /// field that runs past tamanho throws from the StringBuilder indexer.
        /// </summary>
        private static string Linha(int tamanho, params Tuple<int, string>[] campos)
        {
            var linha = new StringBuilder(new string(' ', tamanho));
            foreach (var campo in campos)
                for (int i = 0; i < campo.Item2.Length; i++)
                    linha[campo.Item1 - 1 + i] = campo.Item2[i];
            return linha.ToString();
        }

        [Fact]
        public void RetornoCnab240ComTituloPagoQuitaAParcelaDoBoleto()
        {
            // Switches bank '001' to CNAB 240 for this test, and the constructor switches it back.
            // It also maps return motive code '6' to group 'LIQUIDADO'. This statement uses only
            // {1}.
            EmpresaTeste.Sql(@"
update banco set ban_padraoarquivoremessa = {1} where ban_id = '001';
insert into gruporetornoremessa (grr_id, grr_descricao) values (9609, 'LIQUIDADO') on conflict do nothing;
insert into motivoretorno (mvr_id, ban_id, grr_id, mvr_codigo, mvr_descricao) values (9609, '001', 9609, '6', 'LIQUIDACAO') on conflict do nothing;
", DateTime.Today, (int)PadraoArquivoRemessa.CNAB_240);
            // Four CNAB 240 lines. A file header carries today's date at column 144. Segment T
            // carries code 06, slip 960902's nosso número at column 38, the document number, the
            // due date and the value. Segment U carries the paid value and today's payment date. A
            // trailer at column 18 counts 4 records.
            var retorno = string.Join("\r\n",
                Linha(240, Tuple.Create(1, "00100000"), Tuple.Create(144, DateTime.Today.ToString("ddMMyyyy")), Tuple.Create(158, "000001")),
                Linha(240, Tuple.Create(1, "00100013"), Tuple.Create(14, "T"), Tuple.Create(16, "06"), Tuple.Create(38, "12345670000000124"), Tuple.Create(59, "000123"),
                    Tuple.Create(74, Vencimento.ToString("ddMMyyyy")), Tuple.Create(82, "000000000015000"), Tuple.Create(149, "PAULO PAGADOR")),
                Linha(240, Tuple.Create(1, "00100013"), Tuple.Create(14, "U"), Tuple.Create(16, "06"), Tuple.Create(78, "000000000015000"), Tuple.Create(138, DateTime.Today.ToString("ddMMyyyy"))),
                Linha(240, Tuple.Create(1, "00199999"), Tuple.Create(18, "000004")));

            // LerRetorno takes the file text through EncodeTo64 and yields the rows it processed.
            var linhas = new RetornoBoletoAppService().LerRetorno(new[] { retorno.EncodeTo64() }).ToList();

            // Segments T and U of the same title must produce a single row.
            var linha = Assert.Single(linhas);
            // Nosso número 12345670000000124 belongs to slip 960902, whose parcel is number 2.
            Assert.Equal(2, linha.prc_numeroparcela);
            // The series comes from fiscal series 9609, seeded as '1', of the note behind the
            // receivable.
            Assert.Equal("1", linha.ser_serie);
            // 9609 is the id seeded for both the motive and its group. The stored parcel status
            // checked next is a different value.
            Assert.Equal(9609, linha.prc_status);
            using (var contexto = new MelbeTroContext())
                Assert.Equal((int)StatusParcela.Liquidada, contexto.Set<Entidades.Parcela>().Single(p => p.prc_id == 960902).prc_status);
        }
    
        [Fact]
        public void RetornoCnab400TemOBancoNoCabecalhoEQuitaAParcela()
        {
            // A CNAB 400 return. The header names bank code '001' at column 77. The detail carries
            // the nosso número at 71, code 06 at 109, document 000123 at 117, and the value and
            // paid value at 153 and 254. '9' marks the trailer.
            var retorno = string.Join("\r\n",
                Linha(400, Tuple.Create(1, "02RETORNO01COBRANCA"), Tuple.Create(77, "001BANCO DO BRASIL")),
                Linha(400, Tuple.Create(1, "1"), Tuple.Create(71, "123456700125"), Tuple.Create(109, "06"), Tuple.Create(117, "000123"),
                    Tuple.Create(153, "0000000015000"), Tuple.Create(254, "0000000015000")),
                Linha(400, Tuple.Create(1, "9")));

            var linha = Assert.Single(new RetornoBoletoAppService().LerRetorno(new[] { retorno.EncodeTo64() }).ToList());

            // The shorter nosso número 123456700125 belongs to slip 960903, parcel 3, so matching
            // is expected to work for both lengths seeded for bank '001'.
            Assert.Equal(3, linha.prc_numeroparcela);
            using (var contexto = new MelbeTroContext())
                Assert.Equal((int)StatusParcela.Liquidada, contexto.Set<Entidades.Parcela>().Single(p => p.prc_id == 960903).prc_status);
        }

        [Fact]
        public void BanrisulMandaONossoNumeroComOsDoisDigitosUmaVezEORetornoQuitaAParcela()
        {
            // Slip 960904 of bank '041' stores its nosso número as '00000100-81'.
            var dados = JArray.FromObject(new[] { new { bol_id = 960904, pes_id = 960901, cpr_id = 9609, isp_codigo = "01" } });
            var detalhe = Encoding.ASCII.GetString(new RemessaBoletoAppService().GerarRemessa(9609, 9609, dados).ToArray()).Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries)[1];
            // Columns 71 to 82 must hold '0000010081': the dash is dropped and the two trailing
            // digits '81' appear once.
            Assert.Equal("0000010081", detalhe.Substring(70, 12).Trim());

            // The return echoes the exact 12-column field the remittance wrote, spaces included,
            // so the round trip must lead back to slip 960904.
            var retorno = string.Join("\r\n",
                Linha(400, Tuple.Create(1, "02RETORNO01COBRANCA"), Tuple.Create(77, "041BANRISUL")),
                Linha(400, Tuple.Create(1, "1"), Tuple.Create(71, detalhe.Substring(70, 12)), Tuple.Create(109, "06"), Tuple.Create(117, "000123"),
                    Tuple.Create(153, "0000000015000"), Tuple.Create(254, "0000000015000")),
                Linha(400, Tuple.Create(1, "9")));
            // Slip 960904 carries parcel number 4.
            Assert.Equal(4, Assert.Single(new RetornoBoletoAppService().LerRetorno(new[] { retorno.EncodeTo64() }).ToList()).prc_numeroparcela);
            using (var contexto = new MelbeTroContext())
                Assert.Equal((int)StatusParcela.Liquidada, contexto.Set<Entidades.Parcela>().Single(p => p.prc_id == 960904).prc_status);
        }

        /// <summary>A nota de venda de código nota, paga com R$ 200 no boleto BB na condição de pagamento (também de código nota) de um boleto a dias dias.</summary>
        private static void NotaEmBoleto(int nota, int dias)
        {
            // Seeds a note with id nota and number nota − 9495, so 9619 gives 124 and 9629 gives
            // 134, both apart from the seeded note 123. It also seeds a condition and a single
            // 100% installment at dias days, both keyed by nota. The shared rows keep whatever
            // values they were first inserted with.
            EmpresaTeste.Sql(@"
insert into categoriacontagerencial (ctc_id, emp_id, ctc_descricao, ctc_receitadespesa, ctc_ativa) values (9609, 9609, 'RECEITAS', 2, true) on conflict do nothing;
insert into contagerencial (ctg_id, emp_id, ctc_id, ctg_descricao, ctg_ativo) values (9609, 9609, 9609, 'VENDAS', true) on conflict do nothing;
insert into tipooperacao (tip_id, tip_descricao, tip_ativo, tip_finalidadenfe, tip_entradasaida) values (9609, 'VENDA', true, 1, 1) on conflict do nothing;
insert into operacaofiscal (ope_id, loc_id, tip_id, ctg_id, ope_descricao, ope_ativo, ope_calculaicms, ope_calculaissqn, ope_calculapiscofins, ope_calculaipi, ope_calculaicmsst,
  ope_indicadorpresenca, ope_alteracontagerencial, ope_calculacomissao, ope_tipoprecoutilizar, ope_calcularetencao, ope_notaimportacao, ope_notaprodutorrural, ope_codigo)
  values (9609, 9609, 9609, 9609, 'VENDA', true, false, false, false, false, false, 1, false, false, 1, false, false, false, 1) on conflict do nothing;
insert into condicaopagamento (cpg_id, emp_id, cpg_descricao, cpg_ativo, cpg_codigo) values ({1}, 9609, 'PRAZO', true, {1}) on conflict do nothing;
insert into parcelamento (pcl_id, cpg_id, pcl_numeroparcela, pcl_numerodias, pcl_percparcela) values ({1}, {1}, 1, {2}, 100) on conflict do nothing;
insert into notafiscal (ntf_id, loc_id, pes_id, ser_id, ope_id, ntf_nroinutilizadosefaz, ntf_serie, ntf_ambiente, ntf_status, ntf_dataemissao, ntf_datainclusao, ntf_tipooperacao,
  ntf_numero, ntf_identificadordestino, ntf_tipoemissao, ntf_codigoibgemundest, ntf_bacenpaisdest, ntf_modalidadefrete, ntf_tiponota, ntf_docfiscal,
  ntf_indicadorpresenca, ntf_consumidorfinal, ntf_modelo, ntf_cepdest, ntf_cnpjcpfdest, ntf_nomedest, ntf_logradourodest, ntf_numeroenderecodest, ntf_bairrodest, ntf_municipiodest, ntf_ufdest)
  values ({1}, 9609, 960901, 9609, 9609, false, 1, 2, 1, {0}, {0}, 1, {1} - 9495, 1, 1, 0, 1058, 9, 0, true, 1, 1, '55', '01009609', '52998224725', 'PAULO PAGADOR', 'RUA B', '10', 'CENTRO', 'SAO PAULO', 'SP') on conflict do nothing;
insert into notafiscalformapgto (nfp_id, ntf_id, fpg_id, cpg_id, nfp_valor) values ({1}, {1}, 9609, {1}, 200) on conflict do nothing;", DateTime.Today, nota, dias);
        }

        [Fact]
        public void BoletoGeradoParaANotaGuardaSuaDefinicao()
        {
            // A single installment due in 30 days.
            NotaEmBoleto(9619, 30);

            // The note id is passed through EncodeTo64. Only the fact that the output is not empty
            // is checked here.
            Assert.NotEmpty(new BoletoAppService().GerarBoleto(9609, "9619".EncodeTo64()));

            using (var contexto = new MelbeTroContext())
            {
                var conta = contexto.Set<Entidades.ContaPagarReceber>().Single(c => c.ntf_id == 9619).cpr_id;
                // The single-installment condition leaves one parcel, so Single finds its slip.
                var boleto = contexto.Set<Entidades.Parcela>().Single(p => p.cpr_id == conta).bol_id;
                // Definition 9609 is the one seeded for payment form 9609, which the note pays
                // with.
                Assert.Equal(9609, contexto.Set<Entidades.Boleto>().Single(b => b.bol_id == boleto).dbl_id);
            }
        }

        [Fact]
        public void BoletoQueVenceHojeSaiEmPdf()
        {
            // Zero days makes the slip fall due on the day it is issued.
            NotaEmBoleto(9629, 0);

            var pdf = new BoletoAppService().GerarBoleto(9609, "9629".EncodeTo64());

            // PDF files begin with the bytes "%PDF", so the first four bytes show a PDF came back.
            Assert.Equal("%PDF", Encoding.ASCII.GetString(pdf, 0, 4));
        }
    }
}
