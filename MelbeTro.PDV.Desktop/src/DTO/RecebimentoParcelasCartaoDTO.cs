/*
 * Same shape as RecebimentoParcelasCaixaDTO, but its lines are RecebimentoCartaoDTO instead of
 * cash movements.
 */
using MelbeTro.Data.Local.Entidades;
using System.Collections.Generic;

namespace MelbeTro.PDV.Desktop.DTO
{
    public class RecebimentoParcelasCartaoDTO
    {
        public long? pes_id { get; set; }
        public string pes_nome { get; set; }
        public decimal? valorPago { get; set; }
        public Recibo recibo { get; set; }
        public ControleDocumentoEletronico controleDocumentoEletronico { get; set; }
        /// <summary>
        /// Not created here; null until assigned.
        /// </summary>
        public List<RecebimentoCartaoDTO> recebimentosCartaoDTO { get; set; }
    }
}
