/*
 * Holds mcc_ members that LancamentoCaixaDTO has as nullable, plus mcc_complemento. Here unset
 * amounts read 0 and mcc_dataHora reads DateTime.MinValue.
 */
using System;

namespace MelbeTro.Domain.DTO
{
    public class MovimentoCaixaDTO
    {
        public Int64 mcc_id { get; set; }
        public DateTime mcc_dataHora { get; set; }
        public string mcc_complemento { get; set; }
        public int mcc_entradasaida { get; set; }
        public decimal mcc_valor { get; set; }
        public decimal mcc_valorjuros { get; set; }
        public decimal mcc_valormulta { get; set; }
        public decimal mcc_valordesconto { get; set; }
    }
}
