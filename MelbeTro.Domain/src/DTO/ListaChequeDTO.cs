/*
 * A flat row that puts the chq_ columns beside the ban_ and pes_ id-and-description pairs. It has
 * no logic, so every value is exactly what the code filling it assigned.
 */
using System;

namespace MelbeTro.Domain.DTO
{
    public class ListaChequeDTO
    {
        public long chq_id { get; set; }
        public string ban_id { get; set; }
        public string ban_descricao { get; set; }
        public long pes_id { get; set; }
        public string pes_nome { get; set; }
        public string chq_agencia { get; set; }
        public string chq_numero { get; set; }
        /// <summary>
        /// chq_dataemissao is a non-nullable DateTime, so an unset value reads as
        /// DateTime.MinValue, while chq_bompara can be null.
        /// </summary>
        public DateTime chq_dataemissao { get; set; }
        public DateTime? chq_bompara { get; set; }
        public decimal chq_valor { get; set; }
        public string chq_serie { get; set; }
        public string chq_contacorrente { get; set; }
        public string chq_nomeemissor { get; set; }
        public string chq_cpfcnpjemissor { get; set; }
        public string chq_telefoneemissor { get; set; }
        public int? chq_emissorclientedesde { get; set; }
        public string chq_observacao { get; set; }
        /// <summary>
        /// chq_status is a plain int with no enum or range check here.
        /// </summary>
        public int chq_status { get; set; }
    }
}
