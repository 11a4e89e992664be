using System;
using MelbeTro.Data.Local.Repositorios;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Data.Local.Enum;

namespace MelbeTro.PDV.Desktop.AppServices
{
    public partial class MovimentoCaixaAppService
    {
        /// <summary>
        /// Controle de acesso ao repositório de MovimentoCaixa
        /// </summary>
        // (_repositorioMovimentoCaixa é declarado em MovimentoCaixaAppService.Repositorio.cs)

        /// <summary>
        /// The payment types (fpg_tipopagamento) whose money enters this till: 1, 2, 16, 17, 18 and 20.
        /// A sale and an instalment receipt paid with one of them write a cash movement; cards (3, 4)
        /// and store credit do not.
        /// </summary>
        public static bool TipoPagamentoEntraNoCaixa(int tipoPagamento)
        {
            return tipoPagamento == 1 || tipoPagamento == 2 || tipoPagamento == 16
                || tipoPagamento == 17 || tipoPagamento == 18 || tipoPagamento == 20;
        }

        /// <summary>
        /// Método que realiza a inclusão de um novo Movimento caixa
        /// </summary>
        /// <param name="dadosMovimento"></param>
        /// <returns></returns>
        public MovimentoCaixa Incluir(dynamic dadosMovimento)
        {
            // The user always comes from the logged-in session, never from the input. Each cast on
            // the dynamic input fails at runtime if the member is missing or has an incompatible
            // type. prc_id fills both parcelaId and prc_id.
            MovimentoCaixa movimentoCaixa = new MovimentoCaixa
            {
                usu_id = Program.DadosLogin.codigo,
                mvx_datahoramovimento = (DateTime)dadosMovimento.mvx_datahoramovimento,
                ctx_id = (long)dadosMovimento.ctx_id,
                mvx_operacaomovimento = (int)dadosMovimento.mvx_operacaomovimento,
                mvx_tipomovimento = (int)dadosMovimento.mvx_tipomovimento,
                mvx_valormovimento = (decimal)dadosMovimento.mvx_valormovimento,
                notaFiscalId = (long?)dadosMovimento.notaFiscalId,
                parcelaId = (int?)dadosMovimento.prc_id,
                fpg_id = (long?)dadosMovimento.fpg_id,
                cpg_id = (long?)dadosMovimento.cpg_id,
                ntf_id = (long?)dadosMovimento.ntf_id,
                prc_id = (long?)dadosMovimento.prc_id,
                id_valepresente = (int?)dadosMovimento.id_valepresente,
                mvx_observacao = (string)dadosMovimento.mvx_observacao
            };

            return _repositorioMovimentoCaixa.Incluir(movimentoCaixa);
        }

        /// <summary>
        /// Método que realiza o cancelamento do movimento caixa referene a nota fiscal passada por parâmetro
        /// </summary>
        /// <param name="notaFiscalId"></param>
        public void Cancelar(int notaFiscalId) {
            // Movements are matched on notaFiscalId, not ntf_id. If nothing matches, nothing is
            // changed.
            var registrosMovimentoCaixa = _repositorioMovimentoCaixa.Consultar<MovimentoCaixa>(m => m.notaFiscalId == notaFiscalId);

            foreach (MovimentoCaixa movimentoCaixa in registrosMovimentoCaixa)
            {

                /* Verificação se o movimento de caixa é referente a um cheque */
                (new ChequeAppService()).DevolverChequeCliente(movimentoCaixa.Id.Value);


                // The original movement is marked as reversed and saved before its opposite entry
                // is written, so both rows exist for the same invoice.
                movimentoCaixa.mvx_estornado = true;

                _repositorioMovimentoCaixa.Editar(movimentoCaixa);

                var tipoMovimentoCaixa = TipoMovimentoCaixa.Credito;

                // The reversal entry takes the opposite direction: a credit becomes a debit, and
                // anything else becomes a credit.
                if (movimentoCaixa.mvx_tipomovimento == (int)TipoMovimentoCaixa.Credito)
                {
                    tipoMovimentoCaixa = TipoMovimentoCaixa.Debito;
                }

                var operacaoMovimentoCaixa = (OperacaoMovimentoCaixa)movimentoCaixa.mvx_operacaomovimento;

                // A debit is reversed as a cash (Dinheiro) operation. Any other movement keeps its
                // original operation.
                if (movimentoCaixa.mvx_tipomovimento == (int)TipoMovimentoCaixa.Debito)
                {
                    operacaoMovimentoCaixa = OperacaoMovimentoCaixa.Dinheiro;
                }
                
                // The reversal entry is dated now, not with the original date. It keeps the
                // original amount, invoice, instalment and payment links. "(Registro de estorno)"
                // is appended to the note, and a null note yields just that suffix.
                _repositorioMovimentoCaixa.Incluir(new MovimentoCaixa(
                    movimentoCaixa.usu_id, movimentoCaixa.ctx_id, tipoMovimentoCaixa, operacaoMovimentoCaixa, 
                    movimentoCaixa.mvx_valormovimento, movimentoCaixa.ntf_id, movimentoCaixa.prc_id, DateTime.Now.ToLocalTime(), 
                    movimentoCaixa.parcelaId, movimentoCaixa.notaFiscalId, movimentoCaixa.fpg_id, movimentoCaixa.cpg_id, true, movimentoCaixa.mvx_valordesconto, 
                    movimentoCaixa.mvx_valorjuros, movimentoCaixa.mvx_valormulta, 
                    null, movimentoCaixa.mvx_observacao + "(Registro de estorno)",
                    movimentoCaixa.ctg_id, movimentoCaixa.ctc_iddestinotransferencia,null,null));

            }
            
        }

        /// <summary>
        /// Only flags the invoice's movements as reversed. It returns no cheques and writes no
        /// opposite entries.
        /// </summary>
        public void EstornoMovimentoCaixa(long notaFiscalId)
        {
            var registrosMovimentoCaixa = _repositorioMovimentoCaixa.Consultar<MovimentoCaixa>(m => m.notaFiscalId == notaFiscalId);

            foreach (MovimentoCaixa movimentoCaixa in registrosMovimentoCaixa)
            {
                movimentoCaixa.mvx_estornado = true;

                _repositorioMovimentoCaixa.Editar(movimentoCaixa);
            }
        }
    }
}
