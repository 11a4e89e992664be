/*
 * A note fiscal summary with its correction entries: id, key, number, series, recipient, total,
 * document, issue date, type codes and descriptions. The constructor starts the correction list
 * empty.
 */
using System;
using System.Collections.Generic;

namespace MelbeTro.Domain.DTO
{
    public class CorrecaoNotaFiscalDTO
    {
        public CorrecaoNotaFiscalDTO()
        {
            correcoes = new List<ListaCorrecaoNotaFiscalDTO>();
        }
        public long ntf_id { get; set; }
        public string ntf_chavenfe { get; set; }
        public long ntf_numero { get; set; }
        public string ser_serie { get; set; }
        public string ntf_nomedest { get; set; }
        /// <summary>
        /// valor_total and ntf_tiponota are nullable, so a missing total or type differs from 0.
        /// </summary>
        public Nullable<decimal> valor_total { get; set; }
        public string ntf_cpfcnpj { get; set; }
        /// <summary>
        /// Non-nullable; an unset date reads as DateTime.MinValue.
        /// </summary>
        public DateTime ntf_dataemissao { get; set; }
        public Nullable<int> ntf_tiponota { get; set; }
        public string tip_descricao { get; set; }
        public string mdf_descricao { get; set; }
        public List<ListaCorrecaoNotaFiscalDTO> correcoes { get; set; }
       
    }
}
