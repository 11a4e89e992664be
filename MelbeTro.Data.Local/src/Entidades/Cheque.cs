/*
 * Maps one cheque to the SQLite table Cheque, holding bank fields, issuer data, value and status
 * as plain columns. The class has no constructor, so rows are built with object initializers.
 */
using System;
using SQLite;

namespace MelbeTro.Data.Local.Entidades
{
    [Table("Cheque")]
    public class Cheque
    {
        [PrimaryKey, AutoIncrement]
        public int? Id { get; set; }
        /// <summary>
        /// This is a non-nullable long, unlike the int? ClienteId columns on other tables, so an
        /// unset value reads as 0 rather than null.
        /// </summary>
        public long ClienteId { get; set; }
        public long? MovimentoCaixaId { get; set; }
        public string ban_id { get; set; }
        public string chq_agencia { get; set; }
        public DateTime? chq_bompara { get; set; }
        public string chq_c1 { get; set; }
        public string chq_c2 { get; set; }
        public string chq_c3 { get; set; }
        public string chq_cmc7 { get; set; }
        public string chq_codigocompensacao { get; set; }
        public string chq_contacorrente { get; set; }
        public string chq_cpfcnpjemissor { get; set; }
        public DateTime chq_dataemissao { get; set; }
        public int? chq_emissorclientedesde { get; set; }
        /// <summary>
        /// Indexed lookup key, independent of the auto-increment Id. Because it is a non-nullable
        /// long, it defaults to 0 when not assigned.
        /// </summary>
        [Indexed]
        public long chq_id { get; set; }
        public string chq_nomeemissor { get; set; }
        public string chq_numero { get; set; }
        public string chq_observacao { get; set; }
        public string chq_serie { get; set; }
        public int chq_status { get; set; }
        public string chq_telefoneemissor { get; set; }
        public decimal chq_valor { get; set; }
        public long? mcc_id { get; set; }
        public long? pes_id { get; set; }
    }
}
