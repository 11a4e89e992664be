/*
 * One product lot: number, extra info, manufacture and expiry dates, quantity and balance. The
 * dates are non-nullable, so an unset one reads DateTime.MinValue, and nothing ties prl_saldo to
 * prl_qtde.
 */
using System;

namespace MelbeTro.Domain.DTO
{
    public class ProdutoLoteDTO
    {
        public long prl_id { get; set; }        
        public long pro_id { get; set; }
        public DateTime prl_datavencimento { get; set; }
        public DateTime prl_datafabricacao { get; set; }  
        public string prl_numerolote { get; set; }
        public string prl_infoadicional { get; set; }
        public decimal prl_qtde { get; set; }
        public decimal prl_saldo { get; set; }
    }
}
