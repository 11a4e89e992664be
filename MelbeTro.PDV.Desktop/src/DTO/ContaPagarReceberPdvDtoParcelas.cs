/*
 * Same header fields as ContaPagarReceberDTO, but its installments are ParcelaPdvDTO objects
 * instead of the Parcela entity.
 */
using System;
using System.Collections.Generic;

namespace MelbeTro.PDV.Desktop.DTO
{
    public class ContaPagarReceberPdvDtoParcelas
    {
        /// <summary>
        /// Starts with an empty ParcelaPdvDTO list, so enumerating parcelas on a fresh instance
        /// yields nothing rather than failing.
        /// </summary>
        public ContaPagarReceberPdvDtoParcelas()
        {
            parcelas = new List<ParcelaPdvDTO>();
        }

        public int Id { get; set; }

        public long? cpr_id { get; set; }

        public long? ntf_id { get; set; }

        public long? notaFiscalId { get; set; }

        public string cpr_numerodocumento { get; set; }

        public int cpr_numeroparcelas { get; set; }

        public string cpr_descricao { get; set; }

        /// <summary>
        /// Non-null decimal, so it reads 0 when not set.
        /// </summary>
        public decimal cpr_valorpagarreceber { get; set; }

        public int? ClienteId { get; set; }

        public string pes_nome { get; set; }

        public DateTime cpr_datainclusao { get; set; }

        public List<ParcelaPdvDTO> parcelas { get; set; }
    }
}
