/*
 * Maps company settings to the table ParametrosEmpresa, keyed by a par_id the caller supplies. It
 * holds flags, print modes, copy counts and three long? account ids:
 * par_contagerencialsuprimentopdv, par_ctgrecebimentoparcela and par_contagerencialsangriapdv.
 */
using System;
using SQLite;

namespace MelbeTro.Data.Local.Entidades
{
    [Table("ParametrosEmpresa")]
    public class ParametrosEmpresa
    {
        /// <summary>
        /// The key has no AutoIncrement, so par_id must be set before insert. Left unset it is 0,
        /// and a second Insert with par_id 0 fails on the primary key, while InsertOrReplace
        /// overwrites the first row.
        /// </summary>
        [PrimaryKey]
        public int par_id { get; set; }
        public int emp_id { get; set; }
        public bool par_69 { get; set; }
        public long? par_contagerencialsuprimentopdv { get; set; }
        public long? par_ctgrecebimentoparcela { get; set; }
        public string par_descritivopromissoria { get; set; }
        public int? par_diastolparcelavencida { get; set; }
        public int? par_impressaocondicional { get; set; }
        public int? par_impressaodavls { get; set; }
        public int? par_impressaonfce { get; set; }
        public int? par_impressaorecbtoparcela { get; set; }
        public int? par_numerodigitos { get; set; }
        public decimal? par_percentuallimitecredito { get; set; }
        public int? par_pesoouvalor { get; set; }
        public bool par_preferenfetipo2cnpj { get; set; }
        public bool par_usalimitecredito { get; set; }
        public bool par_usanotapromissoria { get; set; }
        public int? par_viasimpressaocondicional { get; set; }
        public int? par_viasimpressaodavls { get; set; }
        public int? par_viasimpressaonfce { get; set; }
        public int? par_viasimpressaorecbtoparcela { get; set; }
        public long? par_contagerencialsangriapdv { get; set; }
    }
}
