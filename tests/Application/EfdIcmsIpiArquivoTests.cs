/*
 * Generates the EFD ICMS/IPI file through EfdIcmsIpiAppService.GerarEfdIcmsIpi, and the ICMS
 * apuração through ApuracaoIcmsAppService.BuscarIcms, from rows written straight into PostgreSQL,
 * then checks the pipe-delimited lines that come out. Each fact seeds its own company under a
 * distinct id (9001 to 9018), so facts sharing the "BancoDados" collection never read each other's
 * notes. EmpresaComVendaEAjuste builds the common base of a sale plus an adjustment note, and
 * Arquivo turns a period into the JSON parameters and the output into lines. ContagensCertas then
 * checks that block 9 agrees with the lines actually written.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MelbeTro.Application;
using MelbeTro.Application.EfdIcmsIpi;
using MelbeTro.Data.Context;
using MelbeTro.Domain.DTO.SPED;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Entities.SPED.SpedFiscal;
using MelbeTro.Domain.Enuns;
using Newtonsoft.Json.Linq;
using Xunit;

namespace MelbeTro.Tests.Application
{
    /// <summary>
    /// The EFD ICMS/IPI file of a company with one NF-e (a sale with IPI, PIS and COFINS) in March 2024, generated from PostgreSQL.
    /// </summary>
    [Collection("BancoDados")]
    public class EfdIcmsIpiArquivoTests
    {
        /// <summary>
        /// The whole company is seeded inline under id 9001. The expected figures trace back to the
        /// one item: 10 × 2.50 = 25.00 of goods. ICMS at 18% of 25 is 4.50, IPI at 10% is 2.50, PIS
        /// at 1.65% is 0.41 and COFINS at 7.60% is 1.90. The note total of 27.50 is the goods plus
        /// the IPI.
        /// </summary>
        [Fact]
        public void ArquivoTrazAberturaANotaEOsTotaisDoBloco9()
        {
            // The context is disposed once the inserts have run, so the service later reads the
            // committed rows through its own context.
            using (var contexto = new MelbeTroContext())
            {
                // Inserts follow the foreign keys: country, state, city, CEP and address, then
                // user, company, local and person, then series, product, note, item and the item's
                // tax rows. Lookup rows other facts also write (model '55', origin '0', unit 'UN')
                // use "on conflict do nothing" so a repeat insert is skipped. loc_ModoCoexistencia
                // is double-quoted because PostgreSQL folds unquoted identifiers to lower case and
                // the column name is mixed case.
                contexto.Database.ExecuteSqlCommand(@"
insert into pais (pse_id, pse_nome, pse_sigla, pse_codigoiso, pse_status) values (9001, 'BRASIL', 'BR', 76, true);
insert into estado (est_id, pse_id, est_descricao, est_sigla, est_status) values (9001, 9001, 'SAO PAULO', 'SP', true);
insert into cidade (cid_id, est_id, cid_descricao, cid_capitalestado, cid_capitalpais, cid_ibge, cid_numcepinicial, cid_numcepfinal, cid_status)
  values (9001, 9001, 'SAO PAULO', true, false, 3550308, '01000000', '05999999', true);
insert into cep (cep_id, cep_cep, cid_id) values (9001, '01310100', 9001);
insert into logradouro (log_id, log_logradouro) values (9001, 'AVENIDA PAULISTA');
insert into bairro (bai_id, bai_nome, bai_ativo) values (9001, 'BELA VISTA', true);
insert into logradourocidade (lcd_id, cep_id, log_id, cid_id, bai_id) values (9001, 9001, 9001, 9001, 9001);
insert into usuario (usu_id, usu_email, usu_senha, usu_nome, usu_datainclusao, usu_ultimologin, usu_ativo, usu_admin, usu_usuariopdv, usu_suporte, usu_sac)
  values (9001, 'fiscal@lojasped.com.br', 'x', 'FISCAL', now(), now(), true, false, false, false, false);
insert into empresa (emp_id, usu_id, emp_nomefantasia, emp_razaosocial, emp_ativa, emp_datainclusao, emp_regimetributario, emp_enquadramentofiscal, emp_usasac)
  values (9001, 9001, 'LOJA SPED', 'LOJA SPED LTDA', true, now(), 3, 1, false);
insert into local (loc_id, emp_id, loc_cnpj, loc_cpf, lcd_id, loc_email, loc_substitutotributario, loc_ativo, loc_cpfresponsavel, loc_datainclusao, loc_matriz,
  loc_incentivofiscalissqn, loc_centrodistribuicao, loc_tipoemissao, ""loc_ModoCoexistencia"", loc_inscricaoestadual, loc_inscricaoestadual_ufestado, loc_tipocontribuinte,
  loc_numeroestabelecimento, loc_telefone)
  values (9001, 9001, '11222333000181', '', 9001, 'loja@lojasped.com.br', false, true, '', now(), true, false, false, 1, false, '110042490114', 'SP', 1, '1000', '11 3333 4444');
insert into pessoa (pes_id, emp_id, pes_nome, pes_fisicajuridica, pes_datainclusao, pes_ativo, pes_cliente, pes_fornecedor, pes_vendedor, pes_transportador, pes_funcionario,
  pes_motorista, pes_orgaopublico, pes_contato, pes_parceiro)
  values (9001, 9001, 'CLIENTE SA', 2, now(), true, true, false, false, false, false, false, false, false, false);
insert into modelodocfiscal (mdf_id, mdf_descricao, mdf_ativa) values ('55', 'NF-e', true) on conflict do nothing;
insert into seriefiscal (ser_id, mdf_id, loc_id, ser_serie, ser_emitentedocumento, ser_numero, ser_ativo) values (9001, '55', 9001, '1', 0, 1, true);
insert into versaosped (ver_id, ver_tiposped, ver_datainicio, ver_datafim, ver_layout, ver_versao) values (9001, 1, '2024-01-01', '2024-12-31', '018', '3.1.5');
insert into cstorigemmercadoria (orm_id, orm_descricao) values ('0', 'NACIONAL') on conflict do nothing;
insert into unidademedida (ump_id, ump_descricao, ump_casasdecimais) values ('UN', 'UNIDADE', 0) on conflict do nothing;
insert into produto (pro_id, emp_id, orm_id, ump_id, pro_codigo, pro_descricao, pro_produto, pro_servico, pro_materiaprima, pro_usabalanca, pro_ativo, pro_kitcomposicao, pro_usagrade,
  pro_eaninvalido, pro_fabricacaopropria, pro_naocontrolaestoque)
  values (9001, 9001, '0', 'UN', 9001, 'CANETA AZUL', true, false, false, false, true, false, false, false, false, false);
insert into notafiscal (ntf_id, ntf_nroinutilizadosefaz, loc_id, pes_id, ser_id, ntf_serie, ntf_ambiente, ntf_status, ntf_dataemissao, ntf_datainclusao, ntf_dhsaient,
  ntf_tipooperacao, ntf_numero, ntf_chavenfe, ntf_identificadordestino, ntf_tipoemissao, ntf_cnpjcpfdest, ntf_nomedest, ntf_logradourodest, ntf_numeroenderecodest,
  ntf_bairrodest, ntf_codigoibgemundest, ntf_cepdest, ntf_ufdest, ntf_bacenpaisdest, ntf_iedest, ntf_modalidadefrete, ntf_modelo, ntf_finalidade, ntf_tiponota, ntf_docfiscal,
  ntf_indicadorpresenca, ntf_consumidorfinal)
  values (9001, false, 9001, 9001, 9001, 1, 2, 1, '2024-03-15 10:00', '2024-03-15 10:00', '2024-03-15 10:00', 1, 123, '35240311222333000181550010000001231000001230',
  1, 1, '11444777000161', 'CLIENTE SA', 'RUA A', '10', 'CENTRO', 3550308, '01001000', 'SP', 1058, '111111111111', 9, '55', 1, 0, true, 1, 0);
insert into notafiscalitem (nfi_id, ntf_id, pro_id, nfi_numeroitem, nfi_ncm, nfi_cfop, nfi_unidademedida, nfi_qtde, nfi_valorunitario, nfi_compoevalornota)
  values (9001, 9001, 9001, 1, '96081000', '5102', 'UN', 10, 2.50, true);
insert into nfitemicms (nfi_id, nig_origemmercadoria, nig_cst, nig_valorbc, nig_percicms, nig_valoricms, nig_valoricmsdiferimento) values (9001, 0, '00', 25, 18, 4.50, 0);
insert into nfitemipi (nfi_id, npi_cnpjprodutor, npi_cstipi, npi_codigoenquadramento, npi_valorbcipi, npi_percaliquotaipi, npi_valoripi) values (9001, '', '50', '999', 25, 10, 2.50);
insert into nfitempis (nfi_id, nps_cstpis, nps_valorbcpis, nps_percpis, nps_valorpis) values (9001, '01', 25, 1.65, 0.41);
insert into nfitemcofins (nfi_id, nco_cstcofins, nco_valorbccofins, nco_perccofins, nco_valorcofins) values (9001, '01', 25, 7.60, 1.90);");
            }
            // Newtonsoft's parser accepts unquoted property names and single-quoted strings. The
            // keys given here feed the 0000 header; tcr_codigoreceita and dataVencimento1 surface
            // in E116.
            var spedFiscal = JObject.Parse(@"{ loc_id: 9001, dataInicial: '2024-03-01', dataFinal: '2024-03-31', finalidadeArquivo: { key: 0 }, perfilContribuinte: { key: 0 },
                periodoApuracao: { key: 1 }, tir: { tir_codigorecolhimento: '000' }, tcr: { tcr_codigoreceita: '046-2' }, dataVencimento1: '2024-04-09' }");

            // The generated text ends each line with CRLF, so splitting leaves an empty last
            // piece, which RemoveEmptyEntries drops; that keeps the 9999 line as linhas.Last().
            var linhas = new EfdIcmsIpiAppService().GerarEfdIcmsIpi(9001, spedFiscal).Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);

            // Dates come out as ddMMyyyy, and the header carries the local's CNPJ, the state, the
            // state registration and the IBGE city code seeded above.
            Assert.Equal("|0000|018|0|01032024|31032024|LOJA SPED LTDA|11222333000181||SP|110042490114|3550308|||A|1|", linhas[0]);
            // Assert.Single also proves there is exactly one C100. Amounts use a comma decimal
            // separator: 27,50 total, 25,00 goods and ICMS base, 4,50 ICMS, 2,50 IPI, 0,41 PIS and
            // 1,90 COFINS.
            Assert.Equal("|C100|1|0|9001|55|00|1|123|35240311222333000181550010000001231000001230|15032024|15032024|27,50||0,00|0,00|25,00|9|0,00|0,00|0,00|25,00|4,50|0,00|0,00|2,50|0,41|1,90|0,00|0,00|",
                Assert.Single(linhas, l => l.StartsWith("|C100|")));
            // C190 groups by origin plus CST (0 and 00 give 000), CFOP 5102 and rate 18. Its
            // operation value of 27,50 includes the IPI, while the base stays 25,00.
            Assert.Equal("|C190|000|5102|18,00|27,50|25,00|4,50|0,00|0,00|0,00|2,50||", Assert.Single(linhas, l => l.StartsWith("|C190|")));
            // The obligation equals the month's only debit, 4,50. It carries the due date from
            // dataVencimento1 and the revenue code from tcr, and ends with the period as MMyyyy.
            Assert.Contains("|E116|000|4,50|09042024|046-2|||||032024|", linhas);
            ContagensCertas(linhas);
        }

        /// <summary>Each 9900 counts the lines of its record, and 9999 counts them all.</summary>
        private static void ContagensCertas(string[] linhas)
        {
            // Because each line starts with a pipe, Split gives an empty field first. For
            // "|9900|C100|1|" that is ["", "9900", "C100", "1", ""], so index 2 is the record code
            // and index 3 its count.
            foreach (var registro in linhas.Where(l => l.StartsWith("|9900|")).Select(l => l.Split('|')))
            {
                // The prefix ends in a pipe so that counting "C10" lines could not also catch
                // "C100" lines.
                Assert.Equal(int.Parse(registro[3]), linhas.Count(l => l.StartsWith("|" + registro[2] + "|")));
            }
            // There must be one 9900 per distinct record type present, and that includes 9900 and
            // 9999 themselves.
            Assert.Equal(linhas.Select(l => l.Split('|')[1]).Distinct().Count(), linhas.Count(l => l.StartsWith("|9900|")));
            // 9999 must be the last line and counts every line, itself included.
            Assert.Equal("|9999|" + linhas.Length + "|", linhas.Last());
        }

        /// <summary>
        /// A company of the Regime Normal with, in March 2024, a sale whose item has non-taxed IPI (CST 53, no base) and an
        /// ICMS adjustment NF-e of an operation with an adjustment code of table 5.3.
        /// </summary>
        private static void EmpresaComVendaEAjuste(int codigo)
        {
            // The product gets the same id as the company, and the SQL below uses codigo through
            // {0}. Notes and items take the derived ids codigo × 10 + 1 and + 2, so codigo 9002
            // gives notes 90021 and 90022 and never clashes with another company's.
            EmpresaTeste.Criar(codigo);
            EmpresaTeste.Produto(codigo, codigo, "CANETA AZUL");
            // Country, state, city, CEP and district rows share id 9002 across every caller, hence
            // "on conflict do nothing". The first note is the sale, whose item has IPI CST 53 with
            // no base or value. The second note has no person, points to the debit/credit
            // operation linked to adjustment code SP10090718, and holds a product-less CFOP 5949
            // item with CST 90, base 100 and ICMS 18.
            EmpresaTeste.Sql(@"
insert into pais (pse_id, pse_nome, pse_sigla, pse_codigoiso, pse_status) values (9002, 'BRASIL', 'BR', 76, true) on conflict do nothing;
insert into estado (est_id, pse_id, est_descricao, est_sigla, est_status) values (9002, 9002, 'SAO PAULO', 'SP', true) on conflict do nothing;
insert into cidade (cid_id, est_id, cid_descricao, cid_capitalestado, cid_capitalpais, cid_ibge, cid_numcepinicial, cid_numcepfinal, cid_status)
  values (9002, 9002, 'SAO PAULO', true, false, 3550308, '01000000', '05999999', true) on conflict do nothing;
insert into cep (cep_id, cep_cep, cid_id) values (9002, '01310200', 9002) on conflict do nothing;
insert into bairro (bai_id, bai_nome, bai_ativo) values (9002, 'BELA VISTA', true) on conflict do nothing;
update logradourocidade set cep_id = 9002, cid_id = 9002, bai_id = 9002 where lcd_id = {0};
update empresa set emp_regimetributario = 3 where emp_id = {0};
insert into tipoprodutosped (tpi_id, tpi_descricao) values ('00', 'MERCADORIA PARA REVENDA') on conflict do nothing;
insert into ncm (ncm_id, emp_id, ncm_codigo, ncm_descricao, ncm_percentual, ncm_ativo) values ({0}, {0}, '96081000', 'CANETAS', 0, true);
update produto set pro_kitcomposicao = false, ncm_id = {0}, tpi_id = '00' where pro_id = {0};
update local set loc_inscricaoestadual = '110042490114', loc_inscricaoestadual_ufestado = 'SP', loc_tipocontribuinte = 1, loc_numeroestabelecimento = '1000' where loc_id = {0};
insert into pessoa (pes_id, emp_id, pes_nome, pes_fisicajuridica, pes_datainclusao, pes_ativo, pes_cliente, pes_fornecedor, pes_vendedor, pes_transportador, pes_funcionario,
  pes_motorista, pes_orgaopublico, pes_contato, pes_parceiro) values ({0}, {0}, 'CLIENTE SA', 2, now(), true, true, false, false, false, false, false, false, false, false);
insert into modelodocfiscal (mdf_id, mdf_descricao, mdf_ativa) values ('55', 'NF-e', true) on conflict do nothing;
insert into seriefiscal (ser_id, mdf_id, loc_id, ser_serie, ser_emitentedocumento, ser_numero, ser_ativo) values ({0}, '55', {0}, '1', 0, 1, true);
insert into versaosped (ver_id, ver_tiposped, ver_datainicio, ver_datafim, ver_layout, ver_versao) values (9002, 1, '2024-01-01', '2024-12-31', '018', '3.1.5') on conflict do nothing;
insert into tabelaajuste53 (taj_id, taj_uf, taj_codigoajuste, taj_descricao, taj_datainicio) values (9001, 'SP', 'SP10090718', 'ESTORNO DE CREDITO', '2020-01-01') on conflict do nothing;
insert into operacaodebitocredito (odc_id, emp_id, odc_descricao, odc_tipoimposto, odc_cfop, taj_id) values ({0}, {0}, 'ESTORNO DE CREDITO', 1, '5949', 9001);
insert into notafiscal (ntf_id, ntf_nroinutilizadosefaz, loc_id, pes_id, ser_id, odc_id, ntf_serie, ntf_ambiente, ntf_status, ntf_dataemissao, ntf_datainclusao, ntf_tipooperacao, ntf_numero,
  ntf_chavenfe, ntf_identificadordestino, ntf_tipoemissao, ntf_cnpjcpfdest, ntf_nomedest, ntf_codigoibgemundest, ntf_cepdest, ntf_ufdest, ntf_bacenpaisdest, ntf_modalidadefrete, ntf_modelo,
  ntf_finalidade, ntf_tiponota, ntf_docfiscal, ntf_indicadorpresenca, ntf_consumidorfinal)
  values ({0} * 10 + 1, false, {0}, {0}, {0}, null, 1, 2, 1, '2024-03-15 10:00', '2024-03-15 10:00', 1, 1, '35240311222333000181550010000000011000000011', 1, 1, '11444777000161', 'CLIENTE SA', 3550308,
  '01001000', 'SP', 1058, 9, '55', 1, 0, true, 1, 0),
  ({0} * 10 + 2, false, {0}, null, {0}, {0}, 1, 2, 1, '2024-03-20 10:00', '2024-03-20 10:00', 1, 2, '35240311222333000181550010000000021000000021', 1, 1, '11222333000181', 'LOJA', 3550308,
  '01001000', 'SP', 1058, 9, '55', 3, 3, true, 1, 0);
insert into notafiscalitem (nfi_id, ntf_id, pro_id, nfi_numeroitem, nfi_ncm, nfi_cfop, nfi_unidademedida, nfi_qtde, nfi_valorunitario, nfi_compoevalornota)
  values ({0} * 10 + 1, {0} * 10 + 1, {0}, 1, '96081000', '5102', 'UN', 10, 2.50, true), ({0} * 10 + 2, {0} * 10 + 2, null, 1, '00000000', '5949', 'UN', 1, 0, true);
insert into nfitemicms (nfi_id, nig_origemmercadoria, nig_cst, nig_valorbc, nig_percicms, nig_valoricms, nig_valoricmsst, nig_valoricmsdiferimento)
  values ({0} * 10 + 1, 0, '00', 25, 18, 4.50, 0, 0), ({0} * 10 + 2, 0, '90', 100, 0, 18, 0, 0);
insert into nfitemipi (nfi_id, npi_cnpjprodutor, npi_cstipi, npi_codigoenquadramento) values ({0} * 10 + 1, '', '53', '999');", codigo);
        }

        /// <summary>
        /// Dates must be given as yyyy-MM-dd, since they go straight into the JSON text. Only when
        /// dataInventario is given are the inventory keys added; the other parameters match the
        /// first fact's, including the fixed due date.
        /// </summary>
        private static string[] Arquivo(int codigo, string dataInicial, string dataFinal, string dataInventario = null)
        {
            var spedFiscal = JObject.Parse(@"{ loc_id: " + codigo + ", dataInicial: '" + dataInicial + "', dataFinal: '" + dataFinal + @"', finalidadeArquivo: { key: 0 },
                perfilContribuinte: { key: 0 }, periodoApuracao: { key: 1 }, tir: { tir_codigorecolhimento: '000' }, tcr: { tcr_codigoreceita: '046-2' }, dataVencimento1: '2024-04-09' }");
            // Merge adds the inventory date, reason and cost keys to the same parameter object.
            if (dataInventario != null)
                spedFiscal.Merge(JObject.Parse("{ dataInventario: '" + dataInventario + "', motivoInventario: { key: 1 }, custoInventario: { key: 1 } }"));
            return new EfdIcmsIpiAppService().GerarEfdIcmsIpi(codigo, spedFiscal).Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
        }

        [Fact]
        public void MesComIpiNaoTributadoEAjusteTrazC195EC197()
        {
            // This fact seeds company 9002, whose adjustment note provides the 0460, C195 and C197
            // lines.
            EmpresaComVendaEAjuste(9002);

            var linhas = Arquivo(9002, "2024-03-01", "2024-03-31");

            // Both notes of the month are written, the sale and the adjustment note.
            Assert.Equal(2, linhas.Count(l => l.StartsWith("|C100|")));
            // The observation code in 0460 and C195 is the operation's id, here the company code
            // 9002.
            Assert.Contains("|0460|9002|ESTORNO DE CREDITO|", linhas);
            Assert.Contains("|C195|9002|ESTORNO DE CREDITO|", linhas);
            // C197 takes the adjustment code from the linked table row, the base 100,00 and the
            // ICMS 18,00 from the CST 90 item.
            Assert.Contains("|C197|SP10090718|||100,00||18,00||", linhas);
            Assert.Contains("|9900|C197|1|", linhas);
        }

        [Fact]
        public void MesSemNotasTrazE100EE110Zerados()
        {
            EmpresaComVendaEAjuste(9003);

            // The seeded notes are all in March, so April has no documents.
            var linhas = Arquivo(9003, "2024-04-01", "2024-04-30");

            // Even with no documents, block E still writes its opening, E100 with the period, an
            // E110 of fourteen zero amounts, and E990. The count of 4 in E990 includes E001 and
            // E990 itself, and Where keeps the file's order.
            Assert.Equal(new[] { "|E001|0|", "|E100|01042024|30042024|", "|E110|0,00|0,00|0,00|0,00|0,00|0,00|0,00|0,00|0,00|0,00|0,00|0,00|0,00|0,00|", "|E990|4|" },
                linhas.Where(l => l.StartsWith("|E")));
        }

        [Fact]
        public void ApuracoesDeDuasEmpresasFicamLadoALado()
        {
            EmpresaComVendaEAjuste(9004);
            EmpresaComVendaEAjuste(9005);
            var apuracao = new ApuracaoIcmsAppService();

            // Each call runs the monthly apuração for one local over the same month.
            apuracao.BuscarIcms(9004, (int)TipoApuracaoIcms.Mensal, new DateTime(2024, 3, 1), new DateTime(2024, 3, 31));
            apuracao.BuscarIcms(9005, (int)TipoApuracaoIcms.Mensal, new DateTime(2024, 3, 1), new DateTime(2024, 3, 31));

            // Equality with exactly { 9004, 9005 } requires one stored apuração row per company,
            // neither overwritten nor duplicated. OrderBy makes the comparison independent of
            // storage order.
            using (var contexto = new MelbeTroContext())
                Assert.Equal(new long[] { 9004, 9005 }, contexto.Set<ApuracaoIcms>().Where(a => a.loc_id == 9004 || a.loc_id == 9005).Select(a => a.loc_id).OrderBy(l => l).ToList());
        }

        /// <summary>
        /// The note that OrdemCompra/GerarEntradaOrdemCompra writes on receiving a purchase order: an entry, not a fiscal
        /// document (model 00), whose item has no ICMS row. It stays out of the file.
        /// </summary>
        [Fact]
        public void NotaDeEntradaDaOrdemDeCompraFicaForaDoArquivo()
        {
            EmpresaComVendaEAjuste(9006);
            // The extra note 90063 is an entry (ntf_tipooperacao 0) of model '00', linked to a
            // purchase fiscal operation. Its item gets no nfitemicms row, and tip_id 2 may already
            // exist, hence "on conflict do nothing".
            EmpresaTeste.Sql(@"
insert into tipooperacao (tip_id, tip_descricao, tip_ativo, tip_finalidadenfe, tip_entradasaida) values (2, 'COMPRA', true, 1, 0) on conflict do nothing;
insert into operacaofiscal (ope_id, loc_id, tip_id, ctg_id, ope_descricao, ope_ativo, ope_calculaicms, ope_calculaissqn, ope_calculapiscofins, ope_calculaipi, ope_calculaicmsst,
  ope_indicadorpresenca, ope_alteracontagerencial, ope_calculacomissao, ope_tipoprecoutilizar, ope_calcularetencao, ope_notaimportacao, ope_notaprodutorrural, ope_codigo)
  values ({0}, {0}, 2, 0, 'COMPRA', true, true, false, false, false, false, 1, false, false, 1, false, false, false, 1);
insert into notafiscal (ntf_id, ntf_nroinutilizadosefaz, loc_id, pes_id, ope_id, ntf_serie, ntf_ambiente, ntf_status, ntf_dataemissao, ntf_datainclusao, ntf_dhsaient, ntf_tipooperacao,
  ntf_numero, ntf_chavenfe, ntf_identificadordestino, ntf_tipoemissao, ntf_cnpjcpfdest, ntf_nomedest, ntf_codigoibgemundest, ntf_cepdest, ntf_ufdest, ntf_bacenpaisdest,
  ntf_modalidadefrete, ntf_modelo, ntf_finalidade, ntf_tiponota, ntf_docfiscal, ntf_indicadorpresenca, ntf_consumidorfinal)
  values ({0} * 10 + 3, false, {0}, {0}, {0}, 0, 2, 1, '2024-03-25 10:00', '2024-03-25 10:00', '2024-03-25 10:00', 0, {0} * 10 + 3, '99000000000000000000000000000000000000090063', 1, 1,
  '11444777000161', 'CLIENTE SA', 3550308, '01001000', 'SP', 1058, 9, '00', 1, 0, false, 0, 0);
insert into notafiscalitem (nfi_id, ntf_id, pro_id, nfi_numeroitem, nfi_ncm, nfi_cfop, nfi_unidademedida, nfi_qtde, nfi_valorunitario, nfi_compoevalornota)
  values ({0} * 10 + 3, {0} * 10 + 3, {0}, 1, '96081000', '1102', 'UN', 4, 5, true);", 9006);

            var linhas = Arquivo(9006, "2024-03-01", "2024-03-31");

            // Only the two notes from EmpresaComVendaEAjuste are written, so the model '00' entry
            // adds no C100. ContagensCertas confirms that block 9 matches what is left.
            Assert.Equal(2, linhas.Count(l => l.StartsWith("|C100|")));
            ContagensCertas(linhas);
        }

        /// <summary>
        /// An inventory whose product (without grades, nor item type, as the sheet import leaves it) was loaded by
        /// CarregarProdutosInventario, then counted and closed: the H005 values the count at the cost its registration gave
        /// (the registration's stock row carries no cost with ICMS), and its 0200 has no item type.
        /// </summary>
        [Fact]
        public void InventarioCarregadoEFechadoValeOCustoDoCadastroNoH005()
        {
            EmpresaComVendaEAjuste(9007);
            // Clearing tpi_id makes the 0200 come out with an empty item type field.
            EmpresaTeste.Sql("update produto set tpi_id = null where pro_id = 9007");
            // Stock of 10 units enters at unit cost 2.5, which is the cost the H010 and H005 later
            // show.
            new EstoqueAppService().IncluirRegistroEntrada(9007, 9007, 10m, null, null, 0, null, 2.5m, null, null, null, null, 2.5m, "Cadastro de Produto", false);
            var inventarios = new InventarioAppService();
            var inventario = inventarios.Incluir(9007, 9007, new Inventario());
            inventarios.CarregarProdutosInventario(9007, 9007, inventario.inv_id);
            inventarios.AdicionarItem(9007, 9007, 9007, new MelbeTro.Domain.DTO.API.InventarioItem { inv_id = inventario.inv_id, pro_id = 9007, qtde = 4m });
            // The inventory is created, loaded with the company's products, given a count of 4 for
            // product 9007 and closed, in that order.
            inventarios.Finalizar(9007, inventario.inv_id);

            // Using today's date as the inventory date ties the H005 date to the run day,
            // formatted ddMMyyyy in the assertion.
            var linhas = Arquivo(9007, "2024-03-01", "2024-03-31", DateTime.Today.ToString("yyyy-MM-dd"));

            // The H005 total is the counted 4 × 2.5 = 10,00.
            Assert.Contains("|H005|" + DateTime.Today.ToString("ddMMyyyy") + "|10,00|01|", linhas);
            Assert.Contains("|H010|9007|UN|4|2,5|10,00|0|||||", linhas);
            // The item type field is empty and the NCM 96081000 still appears, followed by the
            // genre 96.
            Assert.Contains("|0200|9007|CANETA AZUL|||UN||96081000||96||0,00||", linhas);
            ContagensCertas(linhas);
        }

        /// <summary>
        /// A contributor (type 2) with entry notes of CST 00, 20 and 10 in the month: the credit of the apuração is one figure,
        /// the ICMS of the rows the case admits (not CST 10, 30 or 70).
        /// </summary>
        [Fact]
        public void CreditoDaApuracaoSomaAsNotasDeEntradaDeVariosCst()
        {
            EmpresaComVendaEAjuste(9008);
            // Setting the contributor type to 2 selects the case under test. Entry note 90083
            // holds three items: CST 00 with ICMS 18, CST 20 with base 50 and ICMS 9, and CST 10
            // with ICMS 18.
            EmpresaTeste.Sql(@"
update local set loc_tipocontribuinte = 2 where loc_id = {0};
insert into notafiscal (ntf_id, ntf_nroinutilizadosefaz, loc_id, pes_id, ntf_serie, ntf_ambiente, ntf_status, ntf_dataemissao, ntf_datainclusao, ntf_tipooperacao, ntf_numero, ntf_chavenfe,
  ntf_identificadordestino, ntf_tipoemissao, ntf_cnpjcpfdest, ntf_nomedest, ntf_codigoibgemundest, ntf_cepdest, ntf_ufdest, ntf_bacenpaisdest, ntf_modalidadefrete, ntf_modelo,
  ntf_finalidade, ntf_tiponota, ntf_docfiscal, ntf_indicadorpresenca, ntf_consumidorfinal)
  values ({0} * 10 + 3, false, {0}, {0}, 1, 2, 1, '2024-03-10 10:00', '2024-03-10 10:00', 0, 77, '35240311444777000161550010000000771000000771', 1, 1, '11444777000161', 'CLIENTE SA',
  3550308, '01001000', 'SP', 1058, 9, '55', 1, 1, true, 1, 0);
insert into notafiscalitem (nfi_id, ntf_id, pro_id, nfi_numeroitem, nfi_ncm, nfi_cfop, nfi_unidademedida, nfi_qtde, nfi_valorunitario, nfi_compoevalornota)
  values ({0} * 10 + 3, {0} * 10 + 3, {0}, 1, '96081000', '1102', 'UN', 1, 100, true), ({0} * 10 + 4, {0} * 10 + 3, {0}, 2, '96081000', '1102', 'UN', 1, 100, true),
  ({0} * 10 + 5, {0} * 10 + 3, {0}, 3, '96081000', '1403', 'UN', 1, 100, true);
insert into nfitemicms (nfi_id, nig_origemmercadoria, nig_cst, nig_valorbc, nig_percicms, nig_valoricms, nig_valoricmsdiferimento)
  values ({0} * 10 + 3, 0, '00', 100, 18, 18, 0), ({0} * 10 + 4, 0, '20', 50, 18, 9, 0), ({0} * 10 + 5, 0, '10', 100, 18, 18, 0);", 9008);

            // BuscarIcms returns the apuração rows of the month, and Assert.Single requires
            // exactly one.
            var apuracao = new ApuracaoIcmsAppService().BuscarIcms(9008, (int)TipoApuracaoIcms.Mensal, new DateTime(2024, 3, 1), new DateTime(2024, 3, 31));

            // The credit is 18 + 9 = 27: the CST 10 item's 18 is left out, and the sale's ICMS
            // counts as a debit, not a credit.
            Assert.Equal(27m, Assert.Single(apuracao).icm_valortotalcreditos);
        }

        /// <summary>
        /// The reversal NF-e of an entry note (NotaFiscal/Estorno), whose ICMS row copies the entry's missing deferred ICMS:
        /// the month's debits and E110 count its 874.80 beside the sale's 4.50.
        /// </summary>
        [Fact]
        public void EstornoDaNotaDeEntradaEntraNosDebitosDoE110()
        {
            EmpresaComVendaEAjuste(9014);
            // Note 90143 has finalidade 4 and tiponota 4, CFOP 5202 and ICMS 874.80, which is 18%
            // of 4860. It references another access key through nfectereferenciada.
            EmpresaTeste.Sql(@"
insert into notafiscal (ntf_id, ntf_nroinutilizadosefaz, loc_id, pes_id, ser_id, ntf_serie, ntf_ambiente, ntf_status, ntf_dataemissao, ntf_datainclusao, ntf_tipooperacao, ntf_numero,
  ntf_chavenfe, ntf_identificadordestino, ntf_tipoemissao, ntf_cnpjcpfdest, ntf_nomedest, ntf_codigoibgemundest, ntf_cepdest, ntf_ufdest, ntf_bacenpaisdest, ntf_modalidadefrete, ntf_modelo,
  ntf_finalidade, ntf_tiponota, ntf_docfiscal, ntf_indicadorpresenca, ntf_consumidorfinal)
  values ({0} * 10 + 3, false, {0}, {0}, {0}, 1, 2, 1, '2024-03-22 10:00', '2024-03-22 10:00', 1, 3, '35240311222333000181550010000000031000000031', 1, 1, '11444777000161', 'CLIENTE SA',
  3550308, '01001000', 'SP', 1058, 9, '55', 4, 4, true, 1, 0);
insert into notafiscalitem (nfi_id, ntf_id, pro_id, nfi_numeroitem, nfi_ncm, nfi_cfop, nfi_unidademedida, nfi_qtde, nfi_valorunitario, nfi_compoevalornota)
  values ({0} * 10 + 3, {0} * 10 + 3, {0}, 1, '96081000', '5202', 'UN', 1, 4860, true);
insert into nfitemicms (nfi_id, nig_origemmercadoria, nig_cst, nig_valorbc, nig_percicms, nig_valoricms) values ({0} * 10 + 3, 0, '00', 4860, 18, 874.80);
insert into nfectereferenciada (dfr_id, dfr_chave, ntf_id, dfr_tipo) values ({0}, '35240393093093000127550010000010011000010010', {0} * 10 + 3, 0);", 9014);

            // The first E110 amount is the month's debits: 4.50 from the sale plus 874.80 from the
            // reversal = 879.30.
            Assert.StartsWith("|E110|879,30|", Assert.Single(Arquivo(9014, "2024-03-01", "2024-03-31"), l => l.StartsWith("|E110|")));
        }

        /// <summary>
        /// A product without NCM (as Produto/Incluir leaves it when none is given) bought in the month (the month's first note
        /// taken as a supplier's NF-e): the file comes out, its 0200 with no NCM nor genre.
        /// </summary>
        [Fact]
        public void ProdutoSemNcmGanhaO0200SemNcm()
        {
            EmpresaComVendaEAjuste(9015);
            // The product loses its NCM, and the sale note becomes an incoming note
            // (ntf_tipooperacao 0, ntf_tiponota 1) with no series.
            EmpresaTeste.Sql("update produto set ncm_id = null where pro_id = {0}; update notafiscal set ntf_tipooperacao = 0, ntf_tiponota = 1, ser_id = null where ntf_id = {0} * 10 + 1;", 9015);

            var linhas = Arquivo(9015, "2024-03-01", "2024-03-31");

            // The single 0200 keeps unit UN and item type 00, leaves the NCM and genre fields
            // empty, and still shows 18,00.
            Assert.Equal("|0200|9015|CANETA AZUL|||UN|00|||||18,00||", Assert.Single(linhas, l => l.StartsWith("|0200|")));
            ContagensCertas(linhas);
        }

        /// <summary>
        /// An authorised NF-e to a foreign customer, with no CPF or CNPJ stored: the file comes out with its C100 and the
        /// participant's 0150 without a document.
        /// </summary>
        [Fact]
        public void NotaParaDestinatarioSemDocumentoEntraNoArquivo()
        {
            EmpresaComVendaEAjuste(9016);
            // The recipient's CPF/CNPJ is removed and the country code set to 1600 on the sale
            // note only.
            EmpresaTeste.Sql("update notafiscal set ntf_cnpjcpfdest = null, ntf_bacenpaisdest = 1600 where ntf_id = {0} * 10 + 1;", 9016);

            var linhas = Arquivo(9016, "2024-03-01", "2024-03-31");

            Assert.Equal(2, linhas.Count(l => l.StartsWith("|C100|")));
            // The participant code is the person's id 9016, the country field is 1600, the CNPJ
            // and CPF fields are empty, and the city code 3550308 comes from the note.
            Assert.Contains("|0150|9016|CLIENTE SA|1600||||3550308||||||", linhas);
            ContagensCertas(linhas);
        }

        /// <summary>
        /// An industrial establishment whose products were counted on 30/03 and one of them again on 31/03: the K200 of
        /// 31/03 and the inventory of that day hold each product once, at its latest count.
        /// </summary>
        [Fact]
        public void ContagensEmDoisDiasDaoUmK200EUmH010PorProduto()
        {
            EmpresaComVendaEAjuste(9017);
            // A second product, 90172, is added so the two products can be counted on different
            // days.
            Cadastros.CadastrosTeste.Produto(9017, 90172, "LAPIS");
            // Contributor type 2 makes the file carry K200 lines as well as block H.
            EmpresaTeste.Sql("update local set loc_tipocontribuinte = 2 where loc_id = {0};", 9017);
            var estoque = new EstoqueAppService();
            // Product 9017 is counted at 7 on the first day, then at 4 the next morning; product
            // 90172 is counted once, at 3. Each count gives unit cost 2 or 1.
            estoque.IncluirRegistroInventario(9017, 9017, 7m, null, null, 2m, 2m, 2m, 2m, new DateTime(2024, 3, 30, 18, 0, 0), "Inventario");
            estoque.IncluirRegistroInventario(9017, 90172, 3m, null, null, 1m, 1m, 1m, 1m, new DateTime(2024, 3, 30, 18, 0, 0), "Inventario");
            estoque.IncluirRegistroInventario(9017, 9017, 4m, null, null, 2m, 2m, 2m, 2m, new DateTime(2024, 3, 31, 10, 0, 0), "Inventario");

            // The inventory date is the period's last day, the same day as the second count.
            var linhas = Arquivo(9017, "2024-03-01", "2024-03-31", "2024-03-31");

            // Only the latest count per product survives, 4 for 9017 and 3 for 90172, and both are
            // dated the inventory day. OrderBy makes the comparison independent of output order.
            Assert.Equal(new[] { "|K200|31032024|9017|4|0||", "|K200|31032024|90172|3|0||" }, linhas.Where(l => l.StartsWith("|K200|")).OrderBy(l => l));
            // Values are quantity × unit cost: 4 × 2 = 8,00 and 3 × 1 = 3,00.
            Assert.Equal(new[] { "|H010|9017|UN|4|2|8,00|0|||||", "|H010|90172|UN|3|1|3,00|0|||||" }, linhas.Where(l => l.StartsWith("|H010|")).OrderBy(l => l));
            // The H005 total is 8 + 3 = 11,00; the superseded count of 7 adds nothing.
            Assert.Contains("|H005|31032024|11,00|01|", linhas);
            ContagensCertas(linhas);
        }

        /// <summary>
        /// The March sale paid in two receivables, of one and of two instalments: each C140 title holds its own C141
        /// instalments.
        /// </summary>
        [Fact]
        public void CadaTituloDaNotaTrazSuasParcelasNoC141()
        {
            EmpresaComVendaEAjuste(9018);
            // The sale of 27.50 is paid through one payment form, split into two receivables. The
            // first has one instalment of 7.50; the second has two instalments of 10, due a month
            // apart. 7.50 + 10 + 10 = 27.50.
            EmpresaTeste.Sql(@"
insert into formapagamento (fpg_id, emp_id, fpg_descricao, fpg_ativo, fpg_emiteboleto, fpg_tipopagamento, fpg_principal, fpg_imprimecarne, fpg_tipoavistaaprazo, fpg_padraosistema, fpg_quitacaoantecipacao, fpg_codigo)
  values ({0}, {0}, 'CARTEIRA', true, false, 1, true, false, 1, false, false, 1);
insert into notafiscalformapgto (nfp_id, ntf_id, fpg_id, nfp_valor) values ({0}, {0} * 10 + 1, {0}, 27.50);
insert into contapagarreceber (cpr_id, loc_id, pes_id, ntf_id, cpr_numeroparcelas, cpr_pagarreceber, cpr_datainclusao, cpr_estornado) values
  ({0} * 10 + 1, {0}, {0}, {0} * 10 + 1, 1, 1, '2024-03-15', false), ({0} * 10 + 2, {0}, {0}, {0} * 10 + 1, 2, 1, '2024-03-15', false);
insert into parcela (prc_id, cpr_id, prc_numeroparcela, prc_valor, prc_datavencimento, prc_status, prc_estornado) values
  ({0} * 10 + 1, {0} * 10 + 1, 1, 7.50, '2024-04-15', 0, false), ({0} * 10 + 2, {0} * 10 + 2, 1, 10, '2024-04-15', 0, false), ({0} * 10 + 3, {0} * 10 + 2, 2, 10, '2024-05-15', 0, false);", 9018);

            // 90181 is the sale note of company 9018 (9018 × 10 + 1). Ordering by QtdParc puts the
            // one-instalment title first.
            var titulos = MontaRegistroC140AppService.MontaRegistroC140(new List<RegistroC140DTO>(), 90181, 1).OrderBy(t => t.regC140.QtdParc).ToList();

            Assert.Equal(new[] { 7.50m }, titulos[0].regC141.Select(p => p.VlParc));
            // The two-instalment title holds only its own instalments, numbered 1 and 2, rather
            // than the other title's.
            Assert.Equal(new[] { 1, 2 }, titulos[1].regC141.OrderBy(p => p.NumParc).Select(p => p.NumParc));
        }

        /// <summary>
        /// Three files in a row leave no connection idle in a transaction begun during them (others' transactions, begun
        /// before or still at work after, don't count).
        /// </summary>
        [Fact]
        public void TresArquivosNaoDeixamConexaoAbertaEmTransacao()
        {
            EmpresaComVendaEAjuste(9009);
            // clock_timestamp gives the server's current time, not the start of the query's
            // transaction, so both bounds share the clock that pg_stat_activity uses.
            Func<DateTime> agora = () =>
            {
                using (var contexto = new MelbeTroContext())
                    return contexto.Database.SqlQuery<DateTime>("select clock_timestamp()::timestamp").Single();
            };
            DateTime inicio = agora();

            // Three files in a row are generated for the same company and month, and their output
            // is not kept.
            for (int i = 0; i < 3; i++)
                Arquivo(9009, "2024-03-01", "2024-03-31");

            DateTime fim = agora();
            // Only sessions whose transaction began at or after inicio and whose state last
            // changed by fim are counted. That leaves out transactions begun earlier or still
            // changing afterwards, and any count above zero fails.
            using (var contexto = new MelbeTroContext())
                Assert.Equal(0, contexto.Database.SqlQuery<int>("select count(*)::int from pg_stat_activity where datname = current_database() and state = 'idle in transaction' " +
                    "and xact_start >= {0} and state_change <= {1}", inicio, fim).Single());
        }
    }
}
