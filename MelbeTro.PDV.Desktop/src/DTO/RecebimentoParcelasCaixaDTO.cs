/*
 * Installment receipt: payer, amount paid, Recibo and ControleDocumentoEletronico entities, and
 * the movement lines to record.
 */
using MelbeTro.Data.Local.Entidades;
using System.Collections.Generic;

namespace MelbeTro.PDV.Desktop.DTO
{
    public class RecebimentoParcelasCaixaDTO
    {
        public long? pes_id { get; set; }
        public string pes_nome { get; set; }
        public decimal? valorPago { get; set; }
        public Recibo recibo { get; set; }
        public ControleDocumentoEletronico controleDocumentoEletronico { get; set; }
        /// <summary>
        /// Not created here; null until assigned.
        /// </summary>
        public List<MovimentacaoCaixaDTO> movimentoCaixa { get; set; }
    }
}
