/*
 * Payable/receivable header with its installments, using the Parcela entity type from the local
 * data layer.
 */
using MelbeTro.Data.Local.Entidades;
using System;
using System.Collections.Generic;

namespace MelbeTro.PDV.Desktop.DTO
{
    /// <summary>
    /// DTO de ContaPagarReceberDTO
    /// </summary>
    public class ContaPagarReceberDTO
    {
        /// <summary>
        /// Creates an empty parcelas list so callers can add items without a null check; a setter
        /// can still replace it with null.
        /// </summary>
        public ContaPagarReceberDTO()
        {
            parcelas = new List<Parcela>();
        }

        public int Id { get; set; }

        public long? cpr_id { get; set; }

        /// <summary>
        /// ntf_id and notaFiscalId are both nullable longs, held as separate fields and set
        /// independently.
        /// </summary>
        public long? ntf_id { get; set; }

        public long? notaFiscalId { get; set; }

        public string cpr_numerodocumento { get; set; }

        public int cpr_numeroparcelas { get; set; }

        public string cpr_descricao { get; set; }

        public decimal cpr_valorpagarreceber { get; set; }

        public int? ClienteId { get; set; }

        public string pes_nome { get; set; }

        public DateTime cpr_datainclusao { get; set; }

        public List<Parcela> parcelas { get; set; }
    }
}
