/*
 * Declares three data classes: a movement row, a dated group with an overall value, and a
 * per-account summary. The classes compute nothing. Balances, entradas, saidas and totals hold
 * whatever was assigned, so a caller that changes a Movimento list must update those values
 * itself.
 */
using System;
using System.Collections.Generic;

namespace MelbeTro.Domain.DTO
{
    public class MovimentoContaCorrenteDTO
    {
        public long mcc_id { get; set; }
        public long ctc_id { get; set; }
        public string ctc_descricao { get; set; }
        public long? ctg_id { get; set; }
        public string ctg_descricao { get; set; }
        public string ban_id { get; set; }
        public string ban_descricao { get; set; }
        public decimal mcc_valor { get; set; }
        /// <summary>
        /// mcc_entradasaida is an int with no enum here, so the meaning of each value is set by the
        /// code that writes it.
        /// </summary>
        public int mcc_entradasaida { get; set; }
        public bool mcc_estornado { get; set; }
        public long? mcc_movimentoestornado { get; set; }
        public long? mcc_transferencia { get; set; }
        public DateTime mcc_dataHora { get; set; }
        public int? tcc_id { get; set; }
        public decimal saldoItem { get; set; }
        /// <summary>
        /// transferencia holds another instance of this same class, so a movement can carry its
        /// counterpart. If two instances point at each other, the object graph becomes cyclic, and
        /// code that walks it recursively has to stop on its own.
        /// </summary>
        public MovimentoContaCorrenteDTO transferencia { get; set; }
        public long? pes_id { get; set; }
        public string pes_nome { get; set; }
        public decimal? mcc_valorjuros { get; set; }
        public decimal? mcc_valormulta { get; set; }
        public decimal? mcc_valordesconto { get; set; }
        public string mcc_complemento { get; set; }
        public string mcc_numerodocumento { get; set; }
    }

    //Criado para a movimentação da conta corrente
    public class MovimentoContaDTO
    {
        public DateTime mcc_dataHora { get; set; }
        /// <summary>
        /// mcc_valorTotal is stored as given and not summed from Movimento.
        /// </summary>
        public decimal mcc_valorTotal { get; set; }
        public List<MovimentoContaCorrenteDTO> Movimento { get; set; }

        /// <summary>
        /// Creating Movimento here lets callers Add at once. Contas is not created, so it stays
        /// null until assigned.
        /// </summary>
        public MovimentoContaDTO()
        {
            Movimento = new List<MovimentoContaCorrenteDTO>();
        }

        public List<Contas> Contas { get; set; }
    }

    public class Contas
    {
        public long ctc_id { get; set; }
        public string ban_id { get; set; }
        /// <summary>
        /// saldoAnterior is non-nullable and defaults to 0, while entrada and saida stay null when
        /// unset, which differs from 0.
        /// </summary>
        public decimal saldoAnterior { get; set; }
        public decimal? entrada { get; set; }
        public decimal? saida { get; set; }
        public string ctc_descricao { get; set; }
        public List<MovimentoContaCorrenteDTO> Movimento { get; set; }

        /// <summary>
        /// Movimento starts as an empty list, so each new account summary can take movements right
        /// away.
        /// </summary>
        public Contas()
        {
            Movimento = new List<MovimentoContaCorrenteDTO>();
        }
    }
}
