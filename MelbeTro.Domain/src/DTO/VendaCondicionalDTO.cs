/*
 * Holds one vnc_ record with the cli_nome and ven_nome strings beside their ids. Four properties
 * carry Dto labels: the number, the two dates and the phone.
 */
using MelbeTro.Domain.Dataannotations;
using System;

namespace MelbeTro.Domain.DTO
{
    public class VendaCondicionalDTO
    {
        public long vnc_id { get; set; }
        public long loc_id { get; set; }
        public long ven_id { get; set; }
        public long cli_id { get; set; }
        [Dto("Numero")]
        public string vnc_numero { get; set; }
        [Dto("Data Lançamento")]
        public DateTime vnc_datalancamento { get; set; }
        /// <summary>
        /// Nullable, unlike vnc_datalancamento, so a record may lack this date.
        /// </summary>
        [Dto("Data Retorno")]
        public DateTime? vnc_prazoretorno { get; set; }
        public bool vnc_levarparacliente { get; set; }
        public DateTime? vnc_entregaagendada { get; set; }
        public string vnc_enderecoentrega { get; set; }
        [Dto("Telefone")]
        public string vnc_telefonecliente { get; set; }
        public string vnc_observacao { get; set; }
        /// <summary>
        /// An int code whose values are defined by the code that sets it.
        /// </summary>
        public int vnc_situacao { get; set; }
        public string cli_nome { get; set; }
        public string ven_nome { get; set; }
        /// <summary>
        /// vnc_totalitens is a plain int while vnc_valortotal is nullable, so a missing total reads
        /// null but a missing count reads 0.
        /// </summary>
        public int vnc_totalitens { get; set; }
        public decimal? vnc_valortotal { get; set; }
    }
}
