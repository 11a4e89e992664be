/*
 * Carries one record with its nullable links, the joined pes_nome, ctg_descricao and
 * ctc_descricao, and its Parcelas list. The constructor makes the list empty so code can add to it
 * at once.
 */
using MelbeTro.Domain.Entities;
using System;
using System.Collections.Generic;

namespace MelbeTro.Domain.DTO
{
    public class ContaPagarReceberDTO
    {
        public Int64 cpr_id { get; set; }

        public Int64 loc_id { get; set; }

        /// <summary>
        /// Int64? here, so null means no ctg_id was set, while the non-null loc_id and pes_id read
        /// as 0 when unset.
        /// </summary>
        public Int64? ctg_id { get; set; }

        public Int64? ctc_id { get; set; }

        public Int64? ntf_id { get; set; }

        public Int64 pes_id { get; set; }

        public string cpr_numerodocumento { get; set; }

        /// <summary>
        /// Plain int. Nothing here ties it to Parcelas.Count, so whoever fills the object must keep
        /// both in step.
        /// </summary>
        public int cpr_numeroparcelas { get; set; }

        public int cpr_pagarreceber { get; set; }

        public string cpr_observacao { get; set; }

        public int? cpr_periodicidade { get; set; }

        public int? cpr_intervalodias { get; set; }

        public DateTime? cpr_dataprimeiropagamento { get; set; }

        public string cpr_descricao { get; set; }

        public DateTime cpr_datainclusao { get; set; }

        public bool cpr_estornado { get; set; }

        public Int64? cpr_contaestornadarelacionada { get; set; }

        public string pes_nome { get; set; }
        public string ctg_descricao { get; set; }
        public string ctc_descricao { get; set; }


        /// <summary>
        /// Written out in full, but it is the same Parcela type the constructor reaches through the
        /// using.
        /// </summary>
        public List<MelbeTro.Domain.Entities.Parcela> Parcelas { get; set; }


        /// <summary>
        /// A fresh object never has a null Parcelas. The public setter still lets a caller replace
        /// the list, or set it to null.
        /// </summary>
        public ContaPagarReceberDTO()
        {
            Parcelas = new List<Parcela>();
        }

    }
}
