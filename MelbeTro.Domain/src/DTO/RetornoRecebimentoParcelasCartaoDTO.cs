/*
 * Nested result shapes: a receipt holds card receipts, each holding card installments, while a
 * second receipt shape holds cash movements instead. Every level pairs an int identifier with a
 * long id. None of the lists is created here, so each stays null until assigned.
 */
using System.Collections.Generic;

namespace MelbeTro.Domain.DTO
{
    public class RetornoRecebimentoParcelasCartaoDTO
    {
        public int ReciboId { get; set; }
        public long? rec_id { get; set; }
        public long? cde_id { get; set; }
        public List<RetornoRecebimentoCartaoDTO> recebimentoCartao { get; set; }
    }

    public class RetornoRecebimentoCartaoDTO
    {
        public int RecebimentoCartaoId { get; set; }
        public long rcc_id { get; set; }
        public List<RetornoRecebimentoCartaoParcelaCartaoDTO> recebimentoCartaoParcela { get; set; }
    }

    public class RetornoRecebimentoCartaoParcelaCartaoDTO
    {
        public int RecebimentoCartaoParcelaId { get; set; }
        public long rcp_id { get; set; }
    }

    public class RetornoRecebimentoParcelasCaixaDTO
    {
        public int ReciboId { get; set; }
        public long? rec_id { get; set; }
        public long? cde_id { get; set; }
        public List<RetornoMovimentacaoCaixaDTO> movimentacaoCaixa { get; set; }
    }

    public class RetornoMovimentacaoCaixaDTO
    {
        public int movimentoCaixaId { get; set; }
        public long mcc_id { get; set; }
    }
}
