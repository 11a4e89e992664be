/*
 * Tests received checks against the shared database. The constructor seeds two companies, 9605 and
 * 9615, each with a cash account, plus bank account 9625 for company 9605. The Cheque helper
 * supplies a check of 320 that differs only in its number. ChequeAppService.IncluirCheques records
 * a check as an entry in the given account, OcorrenciaChequeAppService.Incluir adds an occurrence
 * that can move the check between accounts, and
 * MovimentoContaCorrenteAppService.EstornarLancamento reverses such a move. Each test then reads
 * movements, occurrences and statuses through MelbeTroContext.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MelbeTro.Application;
using MelbeTro.Data.Context;
using MelbeTro.Domain.Enuns;
using MelbeTro.Tests.Application;
using Xunit;
using API = MelbeTro.Domain.DTO.API;
using Entidades = MelbeTro.Domain.Entities;

namespace MelbeTro.Tests.Financeiro
{
    /// <summary>Cheque recebido: entra na conta corrente e leva um histórico de ocorrências (ChequeAppService).</summary>
    [Collection("BancoDados")]
    public class ChequeTests
    {
        /// <summary>
        /// Runs before every test. {0} sets each account's last closing date to today, and rows
        /// that already exist are left untouched.
        /// </summary>
        public ChequeTests()
        {
            EmpresaTeste.Criar(9605);
            EmpresaTeste.Criar(9615);
            EmpresaTeste.Pessoa(9605, 960501, "MARIA CHEQUE");
            EmpresaTeste.Sql(@"
insert into banco (ban_id, ban_digitoverificador, ban_descricao, ban_emiteboleto) values ('001', '9', 'BANCO DO BRASIL', true) on conflict do nothing;
insert into tipocontacorrente (tcc_id, tcc_descricao, tcc_tipoconta) values (1, 'CAIXA', 1), (2, 'BANCO', 2) on conflict do nothing;
insert into contacorrente (ctc_id, emp_id, loc_id, tcc_id, ctc_descricao, ctc_ativo, ctc_dataultimofechamento, ctc_cepagencia) values
  (9605, 9605, 9605, 1, 'CAIXA', true, {0}, ''), (9615, 9615, 9615, 1, 'OUTRA EMPRESA', true, {0}, ''), (9625, 9605, 9605, 2, 'BANCO', true, {0}, '') on conflict do nothing;", DateTime.Today);
        }

        /// <summary>
        /// Each test uses its own number, so a Single lookup by chq_numero finds the check that
        /// test inserted.
        /// </summary>
        private static API.Cheque Cheque(string numero)
        {
            return new API.Cheque { ban_id = "001", pes_id = 960501, chq_agencia = "1234", chq_numero = numero, chq_contacorrente = "55555", chq_codigocompensacao = "018", chq_c1 = "1", chq_c2 = "2", chq_c3 = "3", chq_dataemissao = DateTime.Today.ToString("yyyy-MM-dd"), chq_valor = 320m };
        }

        [Fact]
        public void ChequeRecebidoEntraNaContaEDevolvidoFicaNoHistorico()
        {
            var servico = new ChequeAppService();
            // The arguments after the list are company 9605 and the account that receives the
            // check. The refusal test below passes account 9615 instead.
            Assert.True(servico.IncluirCheques(new List<API.Cheque> { Cheque("000101") }, 9605, 9605));

            long cheque;
            using (var contexto = new MelbeTroContext())
            {
                var gravado = contexto.Set<Entidades.Cheque>().Single(c => c.chq_numero == "000101");
                // The stored check keeps the id of the movement it generated in mcc_id, which
                // links it to the account entry.
                var movimento = contexto.Set<Entidades.MovimentoContaCorrente>().Single(m => m.mcc_id == gravado.mcc_id);
                Assert.Equal(320m, movimento.mcc_valor);
                Assert.Equal((int)TipoMovimentacaoFinanceira.Entrada, movimento.mcc_entradasaida);
                Assert.Equal(9605, movimento.ctc_id);
                cheque = gravado.chq_id;
            }

            Assert.True(servico.ModificarStatusCheque(cheque, StatusCheque.Devolvido));
            using (var contexto = new MelbeTroContext())
            {
                Assert.Equal((int)StatusCheque.Devolvido, contexto.Set<Entidades.Cheque>().Single(c => c.chq_id == cheque).chq_status);
                // Two occurrences are expected after a single status change, one of them carrying
                // the from/to message checked below.
                Assert.Equal(2, contexto.Set<Entidades.OcorrenciaCheque>().Count(o => o.chq_id == cheque));
                // O cheque entra no caixa com o status 0, aguardando depósito.
                Assert.Contains("Modificado o status de Aguardando depósito para Devolvido pelo banco", contexto.Set<Entidades.OcorrenciaCheque>().Where(o => o.chq_id == cheque).Select(o => o.och_observacao).ToList());
            }
        }

        [Fact]
        public void ChequeDepositadoSaiDoCaixaEEntraNoBanco()
        {
            Assert.True(new ChequeAppService().IncluirCheques(new List<API.Cheque> { Cheque("000103") }, 9605, 9605));
            using (var contexto = new MelbeTroContext())
            {
                var cheque = contexto.Set<Entidades.Cheque>().Single(c => c.chq_numero == "000103").chq_id;
                // The last argument, 9625, is the destination account. The occurrence keeps status
                // AguardandoDeposito while the money moves from cash to bank.
                new OcorrenciaChequeAppService().Incluir(9605, new Entidades.OcorrenciaCheque(cheque, null, null, 9605, DateTime.Now, "DEPOSITO", StatusCheque.AguardandoDeposito), 9625);

                // Bank account 9625 has no other movements in this test, so Single finds the
                // deposit entry.
                var banco = contexto.Set<Entidades.MovimentoContaCorrente>().Single(m => m.ctc_id == 9625);
                Assert.Equal((int)TipoMovimentacaoFinanceira.Entrada, banco.mcc_entradasaida);
                // The bank entry's mcc_transferencia points at its counterpart, which must be an
                // exit from cash account 9605.
                var caixa = contexto.Set<Entidades.MovimentoContaCorrente>().Single(m => m.mcc_id == banco.mcc_transferencia);
                Assert.Equal(9605, caixa.ctc_id);
                Assert.Equal((int)TipoMovimentacaoFinanceira.Saida, caixa.mcc_entradasaida);

                // Devolvido pelo banco e levado de volta ao caixa: sai do banco, onde o cheque está agora.
                new OcorrenciaChequeAppService().Incluir(9605, new Entidades.OcorrenciaCheque(cheque, null, null, 9605, DateTime.Now, "DEVOLVIDO", StatusCheque.Devolvido), 9605);
                // Exactly one exit from bank 9625 is expected. The returned check leaves the
                // account the deposit put it in, not the cash account it came from.
                Assert.Equal(1, contexto.Set<Entidades.MovimentoContaCorrente>().Count(m => m.ctc_id == 9625 && m.mcc_entradasaida == (int)TipoMovimentacaoFinanceira.Saida));
            }
        }

        [Fact]
        public void ResumoDoCrmContaTodosOsChequesDaPessoa()
        {
            // A second person, so the summary for 960502 counts only this test's two checks.
            EmpresaTeste.Pessoa(9605, 960502, "JOAO CHEQUE");
            var cheques = new List<API.Cheque> { Cheque("000104"), Cheque("000105") };
            cheques.ForEach(c => c.pes_id = 960502);
            Assert.True(new ChequeAppService().IncluirCheques(cheques, 9605, 9605));

            var resumo = new ChequeAppService().RetornaDadosChequeCRM(9605, 9605, 960502);
            Assert.Equal(2, resumo.Qtde_Cheques);
            // Both checks still await deposit, so the summary status is expected as that single
            // text.
            Assert.Equal("Aguardando Depósito", resumo.StatusCheques);
        }

        [Fact]
        public void DepositoEstornadoDeixaOChequeNoCaixaDeOndeSaiONovoDeposito()
        {
            // Second bank account 9635 for company 9605, used as the deposit target.
            EmpresaTeste.Sql("insert into contacorrente (ctc_id, emp_id, loc_id, tcc_id, ctc_descricao, ctc_ativo, ctc_dataultimofechamento, ctc_cepagencia) values (9635, 9605, 9605, 2, 'BANCO 2', true, {0}, '') on conflict do nothing;", DateTime.Today);
            Assert.True(new ChequeAppService().IncluirCheques(new List<API.Cheque> { Cheque("000106") }, 9605, 9605));
            using (var contexto = new MelbeTroContext())
            {
                var cheque = contexto.Set<Entidades.Cheque>().Single(c => c.chq_numero == "000106");
                // Each call creates a new deposit occurrence into account 9635 and returns it,
                // with mcc_id holding the bank-side movement id.
                Func<Entidades.OcorrenciaCheque> deposito = () => new OcorrenciaChequeAppService().Incluir(9605, new Entidades.OcorrenciaCheque(cheque.chq_id, null, null, 9605, DateTime.Now, "DEPOSITO", StatusCheque.AguardandoDeposito), 9635);
                // Reversing the first deposit's bank entry is expected to put the check back in
                // cash account 9605.
                new MovimentoContaCorrenteAppService().EstornarLancamento(deposito().mcc_id.Value);

                var entrada = deposito().mcc_id;
                // The exit paired with the second deposit must come from cash account 9605, which
                // shows that the reversal returned the check there.
                var saida = contexto.Set<Entidades.MovimentoContaCorrente>().Single(m => m.mcc_transferencia == entrada);
                Assert.Equal(9605, saida.ctc_id);
            }
        }

        [Fact]
        public void ContaDeOutraEmpresaRecusaOCheque()
        {
            // Account 9615 belongs to the other company. ThrowsAny accepts any exception type, so
            // only the message is checked.
            var erro = Assert.ThrowsAny<Exception>(() => new ChequeAppService().IncluirCheques(new List<API.Cheque> { Cheque("000102") }, 9605, 9615));

            Assert.Equal("A conta corrente informada não pertence a sua empresa.", erro.Message);
        }
    }
}
