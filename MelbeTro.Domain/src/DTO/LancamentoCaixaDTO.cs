/*
 * Every member is nullable, unlike MovimentoCaixaDTO, whose matching mcc_ members are not. Copying
 * into that type needs GetValueOrDefault() or a null check.
 */
using MelbeTro.Domain.Entities;
using System;

namespace MelbeTro.Domain.DTO
{
    public class LancamentoCaixaDTO
    {
        public Int64? mcc_id { get; set; }

        public Int64? loc_id { get; set; }

        public DateTime? mcc_dataHora { get; set; }

        public Int64? ctg_id { get; set; }
        public string ctg_descricao { get; set; }

        public int? mcc_entradasaida { get; set; }

        public decimal? mcc_valor { get; set; }

        public decimal? mcc_valorjuros { get; set; }

        public decimal? mcc_valormulta { get; set; }

        public decimal? mcc_valordesconto { get; set; }
        /// <summary>
        /// Set by whoever fills the object; nothing here derives it from mcc_valor.
        /// </summary>
        public decimal? saldoAnterior { get; set; }
    }
}
