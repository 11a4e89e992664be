/*
 * Holds a person row joined to its natural-person row as plain settable properties, read by name
 * from the query columns, with no validation or behavior.
 */
using System;

namespace MelbeTro.Domain.DTO
{
    /// <summary>
    /// Linha de pessoafisica junto com a da pessoa (select pessoafisica.*, pessoa.*), com o CPF em
    /// texto.
    /// </summary>
    public class PessoaFisicaDTO
    {
        public long pef_id { get; set; }
        public long pes_id { get; set; }
        public int emp_id { get; set; }
        public int? ecv_id { get; set; }
        public string pes_nome { get; set; }
        /// <summary>
        /// The CPF, RG and foreign id stay strings, so whatever formatting the stored text has is
        /// kept as is rather than parsed into numbers.
        /// </summary>
        public string pef_cpf { get; set; }
        public string pef_rg { get; set; }
        public string pef_rgorgaoexpedidor { get; set; }
        public DateTime? pef_rgdataexpedicao { get; set; }
        public string pef_rguf { get; set; }
        public string pef_sexo { get; set; }
        public string pef_apelido { get; set; }
        public string pef_nomepai { get; set; }
        public string pef_nomemae { get; set; }
        public DateTime? pef_datanascimento { get; set; }
        public int? pef_codigocidadenascimento { get; set; }
        public DateTime? pef_dataalteracao { get; set; }
        public decimal? pef_renda { get; set; }
        /// <summary>
        /// pef_produtorrural is non-nullable and reads false when never assigned.
        /// </summary>
        public bool pef_produtorrural { get; set; }
        public string pes_idestrangeiro { get; set; }
    }
}
