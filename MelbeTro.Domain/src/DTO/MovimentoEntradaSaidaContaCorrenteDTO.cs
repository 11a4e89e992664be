/*
 * Pairs a ctc_id with totals and a Movimento list that the constructor starts empty. The totals
 * and saldo are set apart from the list, so adding to Movimento changes none of them.
 */
using System.Collections.Generic;

namespace MelbeTro.Domain.DTO
{
    public class MovimentoEntradaSaidaContaCorrenteDTO
    {
        public long ctc_id { get; set; }

        public decimal valorTotalEntradas { get; set; }

        public decimal valorTotalSaidas { get; set; }

        public decimal saldo { get; set; }
        public List<MovimentoCaixaDTO> Movimento { get; set; }

        public MovimentoEntradaSaidaContaCorrenteDTO()
        {
            Movimento = new List<MovimentoCaixaDTO>();
        }
    }
}
