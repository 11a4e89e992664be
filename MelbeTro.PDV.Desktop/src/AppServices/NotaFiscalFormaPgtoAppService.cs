/*
 * Saves the payment lines of a fiscal note and can pass some of them on to
 * RecebimentoCartaoAppService. It also totals payments per payment method for a date range.
 * Incluir walks the dynamic entries and saves each one as a NotaFiscalFormaPgto. It then looks up
 * that entry's FormaPagamento to choose whether a receipt record follows. If anything fails, the
 * whole input is logged as JSON and the exception is rethrown.
 * RetornaFormasPagamentoMovimentoCaixa builds its SQL text and returns the repository's query
 * result.
 */
using Newtonsoft.Json;
using MelbeTro.PDV.Desktop.DTO;
using MelbeTro.Data.Local;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Data.Local.Repositorios;
using MelbeTro.Helpers;
using System.Linq;
using System;

namespace MelbeTro.PDV.Desktop.AppServices
{
    public class NotaFiscalFormaPgtoAppService
    {
        /// <summary>
        /// Never returns false: it either returns true or logs the failure and rethrows.
        /// </summary>
        public bool Incluir(int notaFiscalId, dynamic dadosFormaPagamento)
        {
            try
            {
                var repo = new RepositorioBase<NotaFiscalFormaPgto>(new BancoDados());
                var repoFormaPagamento = new RepositorioBase<FormaPagamento>(new BancoDados());

                foreach (var formaPagamento in dadosFormaPagamento)
                {
                    // Entries with a null fpg_id are skipped without being saved.
                    if (formaPagamento.fpg_id != null)
                    {
                        int? idFormaPgtoIntegracao = null;
                        // The integration id is read only when integrapgto is present; otherwise
                        // null is stored.
                        if (formaPagamento.integrapgto != null)
                            idFormaPgtoIntegracao = formaPagamento.integrapgto["id"];

                        // These dynamic casts convert at run time, so a null nfp_valor cannot
                        // become a decimal and throws into the catch block.
                        NotaFiscalFormaPgto notaFormaPagamento = new NotaFiscalFormaPgto(notaFiscalId,
                            (long)formaPagamento.fpg_id, (long?)formaPagamento.cpg_id, (decimal)formaPagamento.nfp_valor,
                            (string)formaPagamento.fpg_descricao, (string)formaPagamento.cpg_descricao, (string)formaPagamento.codigoValePresente, 
                            idFormaPgtoIntegracao, null, null,
                            (decimal?)formaPagamento.nfp_valortroco);

                        // The line is saved first because its Id is passed to both receipt calls
                        // below.
                        repo.Incluir(notaFormaPagamento);
                        var formaPgto = repoFormaPagamento.BuscarPorId((long)formaPagamento.fpg_id);
                        // Only fpg_tipopagamento values 3 and 4 lead on to a receipt record.
                        if (formaPgto.fpg_tipopagamento == 4 || formaPgto.fpg_tipopagamento == 3)
                        {
                            // A set fpg_tipointegracao sends the whole entry down the integration
                            // path. Otherwise the entry needs a recebimentoCartao object, and
                            // without one no receipt is written.
                            if (formaPgto.fpg_tipointegracao.HasValue)
                            {
                                var recebimentoCartao = new RecebimentoCartaoAppService();
                                recebimentoCartao.IncluirRecebimentoIntegracaoPagto(notaFiscalId, notaFormaPagamento.Id, formaPagamento,
                                    (long)formaPagamento.fpg_id, (long?)formaPagamento.cpg_id);
                            }
                            else if (formaPagamento.recebimentoCartao != null)
                            {
                                var recebimentoCartao = new RecebimentoCartaoAppService();
                                recebimentoCartao.IncluirRecebimentoNFCe(formaPagamento.recebimentoCartao, notaFiscalId, null,
                                    notaFormaPagamento.Id, null, (long)formaPagamento.fpg_id, (long?)formaPagamento.cpg_id);
                            }
                        }
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                // The full input list is logged, not only the entry that failed.
                string jsonFormasPagamento = JsonConvert.SerializeObject(dadosFormaPagamento);
                var mensagem = "Metodo :  NotaFiscalFormaPgtoAppService => Incluir" +
                    ", Message :" + ex.Message +
                    "StackTrace :" + ex.StackTrace;
                var erroGravacao = new ErroGravacaoDadosAppService();
                erroGravacao.IncluirDadosErro(jsonFormasPagamento, mensagem, DateTime.Now, true);
                throw ex;
            }
        }

        public IQueryable<FormaPagamentoMovimentoCaixaDTO> RetornaFormasPagamentoMovimentoCaixa(DateTime dadaInicial, DateTime dataFinal)
        {
            // For fpg_tipopagamento 1 the change is subtracted. For example, nfp_valor 50 with
            // nfp_valortroco 8 counts as 42, and a null change counts as 0.
            var consulta = @" SELECT 
                                np.fpg_id,
                                fp.fpg_descricao,
                                COALESCE(SUM(
                                    CASE 
                                        WHEN fp.fpg_tipopagamento = 1 
                                            THEN np.nfp_valor - COALESCE(np.nfp_valortroco, 0)
                                        ELSE np.nfp_valor
                                    END
                                ), 0) AS valorMovimento,
                                fp.fpg_tipopagamento
                            FROM NotaFiscal nf
                            INNER JOIN NotaFiscalFormaPgto np 
                                ON nf.Id = np.NotaFiscalId
                            INNER JOIN FormaPagamento fp 
                                ON np.fpg_id = fp.fpg_id
                            WHERE nf.ntf_status = 1";

            // BETWEEN includes both bounds, so notes issued exactly at either date and time are
            // counted.
            consulta += " and nf.ntf_dataemissao between '" + DataHelpers.RetornaDataHoraPesquisaSql(dadaInicial) + "'" +
                        "and '" + DataHelpers.RetornaDataHoraPesquisaSql(dataFinal) + "'";

            // Gives one row per payment method, ordered by description.
            consulta += " group by np.fpg_id, fp.fpg_descricao, fp.fpg_tipopagamento " +
                        "order by fp.fpg_descricao Asc";

            var repo = new RepositorioBase<FormaPagamentoMovimentoCaixaDTO>(new BancoDados());
            return repo.ComandoSql(consulta);
        }
    }
}
