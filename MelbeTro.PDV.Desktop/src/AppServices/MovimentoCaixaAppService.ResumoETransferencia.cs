/*
 * Gives the PDV cash register two operations on a register session: a summary of its movements and
 * a transfer of money out to a bank account. The summary runs one raw SQL query through a generic
 * repository and returns the rows as DTOs. A transfer may write a local outgoing cash movement,
 * then builds the matching account movement, stores it as a pending sync entry and sends it to the
 * API at once. The transfer uses this class's shared _repositorioMovimentoCaixa and the logged-in
 * user from Program.DadosLogin, and creates its other services on each call.
 */
using MelbeTro.Data.Local;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Data.Local.Repositorios;
using MelbeTro.Domain.DTO.API;
using MelbeTro.PDV.Desktop.AppServices;
using MelbeTro.PDV.Desktop.DTO;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Web.Script.Serialization;
using System.Windows.Forms;

namespace MelbeTro.PDV.Desktop.AppServices
{
    public partial class MovimentoCaixaAppService
    {
        #region [ Métodos Públicos ]

        //Retorna o resumo da movimentação do caixa
        public IQueryable<ResumoMovimentacaoCaixaDTO> ResumoMovimentacaoCaixa(long idCaixa)
        {
            // A new repository over a new BancoDados is built on every call and typed to the
            // summary DTO, so the query result is read as ResumoMovimentacaoCaixaDTO rows rather
            // than as an entity.
            RepositorioBase<ResumoMovimentacaoCaixaDTO> repositorioMovimentoCaixa = new RepositorioBase<ResumoMovimentacaoCaixaDTO>(new BancoDados());
            // The query stacks three row sources with UNION ALL, so each block must keep the same
            // columns in the same order. The blocks are the register's cash movements, card
            // receipts linked to an invoice summed into one row per invoice with operation 1, and
            // card receipts without an invoice summed per parcel and NSU with operation 2. Columns
            // a block lacks are filled with null, and both card blocks fix the movement type at 1.
            // Every {0} becomes idCaixa, which filters MovimentoCaixa by ctx_id and
            // RecebimentoCartao by controleCaixaId.
            var comandoSql = string.Format(
                @" SELECT MovimentoCaixa.mvx_tipomovimento, MovimentoCaixa.mvx_operacaomovimento, MovimentoCaixa.mvx_datahoramovimento,
                                          MovimentoCaixa.fpg_id, FormaPagamento.fpg_descricao,
                                          MovimentoCaixa.cpg_id, CondicaoPagamento.cpg_descricao,
                                          MovimentoCaixa.mvx_valorjuros, MovimentoCaixa.mvx_valormulta,MovimentoCaixa.mvx_valordesconto, MovimentoCaixa.mvx_valormovimento,
                                          NotaFiscal.ntf_numero,
                                          Parcela.prc_numeroparcela, ContaPagarReceber.cpr_numerodocumento,
                                          MovimentoCaixa.ctg_id, ContaGerencial.ctg_descricao, MovimentoCaixa.mvx_observacao,
                                          MovimentoCaixa.ctc_iddestinotransferencia, ContaCorrente.ctc_descricao,
                                          
                                          null as bnd_nome, null as rcc_nsu
                                          
                                          FROM MovimentoCaixa
                                          LEFT JOIN FormaPagamento on (MovimentoCaixa.fpg_id = FormaPagamento.fpg_id)
                                          LEFT JOIN CondicaoPagamento on (MovimentoCaixa.cpg_id = CondicaoPagamento.cpg_id)
                                          LEFT JOIN NotaFiscal on (MovimentoCaixa.notaFiscalId = NotaFiscal.Id)
                                          LEFT JOIN Parcela on (MovimentoCaixa.parcelaId = Parcela.Id)
                                          LEFT JOIN ContaPagarReceber on (Parcela.ContaPagarReceberId = ContaPagarReceber.Id)
                                          LEFT JOIN ContaGerencial ON (MovimentoCaixa.ctg_id = ContaGerencial.ctg_id)
                                          LEFT JOIN ContaCorrente ON (MovimentoCaixa.ctc_iddestinotransferencia = ContaCorrente.ctc_id)
                                          WHERE MovimentoCaixa.ctx_id = {0}
                                          
                                          UNION ALL
                                          
                                          select 1 as mvx_tipomovimento, 1 as mvx_operacaomovimento, RecebimentoCartao.rcc_datalancamento as mvx_datahoramovimento,
                                          RecebimentoCartao.fpg_id, FormaPagamento.fpg_descricao, RecebimentoCartao.cpg_id, CondicaoPagamento.cpg_descricao,
                                          null as mvx_valorjuros, null as mvx_valormulta, null as mvx_valordesconto, sum(RecebimentoCartao.rcc_valor) as mvx_valormovimento,
                                          NotaFiscal.ntf_numero,
                                          null as prc_numeroparcela, null as cpr_numerodocumento,
                                          null as ctg_id, null as ctg_descricao, null as mvx_observacao,
                                          null as ctc_iddestinotransferencia, null as ctc_descricao,
                                          
                                          BandeiraCartao.bnd_nome, RecebimentoCartao.rcc_nsu
                                          
                                          from RecebimentoCartao
                                          inner join NotaFiscal on (RecebimentoCartao.NotaFiscalId = NotaFiscal.Id)
                                          inner join BandeiraCartaoEmpresa on (RecebimentoCartao.bce_id = BandeiraCartaoEmpresa.bce_id)
                                          inner join BandeiraCartao on (BandeiraCartaoEmpresa.bnd_id = BandeiraCartao.bnd_id)
                                          inner join FormaPagamento on (RecebimentoCartao.fpg_id = FormaPagamento.fpg_id)
                                          left join CondicaoPagamento on (RecebimentoCartao.cpg_id = CondicaoPagamento.cpg_id)
                                          where RecebimentoCartao.controleCaixaId = {0} and RecebimentoCartao.NotaFiscalId is not null
                                          group by RecebimentoCartao.NotaFiscalId
                                          
                                          UNION ALL
                                          
                                          select distinct 1 as mvx_tipomovimento, 2 as mvx_operacaomovimento, RecebimentoCartao.rcc_datalancamento as mvx_datahoramovimento,
                                          RecebimentoCartao.fpg_id, FormaPagamento.fpg_descricao, RecebimentoCartao.cpg_id, CondicaoPagamento.cpg_descricao,
                                          sum(RecebimentoCartaoParcela.rcp_valorjuros) as  mvx_valorjuros,sum(RecebimentoCartaoParcela.rcp_valormulta) as mvx_valormulta,
										  sum(RecebimentoCartaoParcela.rcp_valordesconto) as  mvx_valordesconto, sum(RecebimentoCartaoParcela.rcp_valor) as mvx_valormovimento,
                                          null as ntf_numero,
                                          null as prc_numeroparcela, null as cpr_numerodocumento,
                                          null as ctg_id, null as ctg_descricao, null as mvx_observacao,
                                          null as ctc_iddestinotransferencia, null as ctc_descricao,
                                          
                                          BandeiraCartao.bnd_nome, RecebimentoCartao.rcc_nsu
                                          
                                          from RecebimentoCartaoParcela
                                          inner join RecebimentoCartao on (RecebimentoCartaoParcela.recebimentoCartaoId = RecebimentoCartao.Id)
                                          inner join BandeiraCartaoEmpresa on (RecebimentoCartao.bce_id = BandeiraCartaoEmpresa.bce_id)
                                          inner join BandeiraCartao on (BandeiraCartaoEmpresa.bnd_id = BandeiraCartao.bnd_id)
                                          inner join FormaPagamento on (RecebimentoCartao.fpg_id = FormaPagamento.fpg_id)
                                          left join CondicaoPagamento on (RecebimentoCartao.cpg_id = CondicaoPagamento.cpg_id)
                                          where RecebimentoCartao.controleCaixaId = {0} and RecebimentoCartao.NotaFiscalId is null
                                          group by RecebimentoCartaoParcela.prc_id, RecebimentoCartao.rcc_nsu
                                          ORDER BY MovimentoCaixa.mvx_datahoramovimento, MovimentoCaixa.mvx_operacaomovimento", idCaixa);

            // Hands back the repository's result for the query as is, with no further filtering or
            // sorting in this method.
            return repositorioMovimentoCaixa.ComandoSql(comandoSql);

        }


        //Faz transferência do caixa para uma conta corrente
        public void Transferir(dynamic dadosTransferencia, bool gerarMovimentoCaixaPdv = true)
        {
            var jsonSerializer = new JavaScriptSerializer();
            // Deserialize<T> takes a JSON string, so at run time dadosTransferencia must hold the
            // transfer as JSON text. Because the argument is dynamic, the call binds late, and a
            // value of another type fails here at run time rather than at compile time.
            DadosTransferenciaDTO transferencia = jsonSerializer.Deserialize<DadosTransferenciaDTO>(dadosTransferencia);

            // The local cash movement records the full amount as an outgoing transfer between
            // accounts, with no invoice, parcel, payment form or ledger account. It keeps the
            // destination account id, which the summary query joins to ContaCorrente to show that
            // account's description.
            var movCaixa = new MovimentoCaixa()
            {
                usu_id = Program.DadosLogin.codigo,
                mvx_datahoramovimento = DateTime.Now.ToLocalTime(),
                ctx_id = transferencia.ctx_id,
                mvx_operacaomovimento = (int)MelbeTro.Data.Local.Enum.OperacaoMovimentoCaixa.TransferenciaEntreContas,
                mvx_tipomovimento = (int)MelbeTro.Data.Local.Enum.TipoMovimentoCaixa.Saida,
                mvx_valormovimento = transferencia.valor,
                notaFiscalId = null,
                parcelaId = null,
                fpg_id = null,
                cpg_id = null,
                ntf_id = null,
                prc_id = null,
                ctg_id = null,
                mvx_observacao = "Transferência para " + transferencia.locDescricaoDestino + " - Conta Corrente: " + transferencia.ctcDescricaoDestino,
                ctc_iddestinotransferencia = transferencia.ctcIdDestino

            };

            // When gerarMovimentoCaixaPdv is false, no local row is written, yet the account
            // movement below is still built, stored for sync and sent.
            if (gerarMovimentoCaixaPdv)
            {
                _repositorioMovimentoCaixa.Incluir(movCaixa);
            }

            // The account-side movement takes its own timestamp, separate from the cash
            // movement's, so the two times can differ by the work done in between.
            MovimentoContaCorrente movContaCorrente = new MovimentoContaCorrente()
            {
                mcc_datahora = DateTime.Now.ToLocalTime(),
                mcc_entradasaida = 3 //Saida
            };

            PdvAppService pdvAppService = new PdvAppService();
            // The PDV's own data supplies the source bank account id and the register number that
            // goes into the complement text.
            var dadosPdv = pdvAppService.RetornaDadosPdv();

            movContaCorrente.ctcorigem = new ContaCorrenteOrigemDestino() { ctc_id = dadosPdv.ctc_id };
            movContaCorrente.ctcdestino = new ContaCorrenteOrigemDestino() { ctc_id = transferencia.ctcIdDestino };
            // The ledger accounts for both sides come straight from the request, while the source
            // bank account comes from the PDV rather than from the request.
            movContaCorrente.ctgorigem = new ContaGerencialOrigemDestino() { ctg_id = transferencia.ctgorigem };
            movContaCorrente.ctgdestino = new ContaGerencialOrigemDestino() { ctg_id = transferencia.ctgdestino };
            movContaCorrente.pes_id = null;
            movContaCorrente.mcc_valor = transferencia.valor;
            movContaCorrente.mcc_complemento = "Transferência do Caixa nº: " + dadosPdv.NroCaixa + ", via Pdv";
            movContaCorrente.mcc_numerodocumento = transferencia.mcc_numerodocumento;
            // Both branches of the conditional are typed long?, so a missing destination location
            // stays null and any other value is passed through unchanged.
            movContaCorrente.loc_id = transferencia.locIdDestino == null ? (long?)null : transferencia.locIdDestino;

            var sincronizaDadosAppService = new SincronizaDadosAppService();
            // The movement is serialized with Newtonsoft.Json, while the request above was read
            // with JavaScriptSerializer. The JSON built here becomes the body of the POST kept in
            // the pending entry.
            var movimentoJson = JsonConvert.SerializeObject(movContaCorrente);
            // The pending entry is keyed by the local movement's Id under the name "mcc_id". It
            // therefore reads movCaixa.Id after Incluir has run above; with no local movement the
            // key is 0, which links nothing when the entry is sent.
            var sincDados = new SincronizacaoDadosPendentes("MovimentoContaCorrente/IncluirLancamentoCaixa", "POST", movimentoJson, "MovimentoCaixa", movCaixa.Id ?? 0, "mcc_id");
            // Enviar is called with sincDados.Id, so it depends on this Incluir having stored the
            // entry and filled its Id first.
            sincronizaDadosAppService.Incluir(sincDados); //Insere o sicronizadados
            sincronizaDadosAppService.Enviar(sincDados.Id); //Envia na API
        }
        #endregion
    }
}
