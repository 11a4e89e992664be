/*
 * Stores the IBS and CBS figures of one note item in the table NfItemIbsCbs. The row is linked by
 * NotaFiscalItemId and by the code strings cst_codigo and cct_codigo, not by the keys of CstIbsCbs
 * and ClasseTributaria. The amounts form three parallel groups, ibsuf, ibsmun and cbs, each with
 * aliq, percdif, valordif, valordevol, percreduc, aliqefet and valor fields, plus the single base
 * nic_valorbcibscbs. Every amount is nullable, and nothing here computes one from another.
 */
using System;
using SQLite;

namespace MelbeTro.Data.Local.Entidades
{
    [Table("NfItemIbsCbs")]
    public class NfItemIbsCbs
    {
        [PrimaryKey, AutoIncrement]
        public int? Id { get; set; }
        public int? NotaFiscalItemId { get; set; }
        public string cct_codigo { get; set; }
        public string cst_codigo { get; set; }
        public decimal? nic_aliqcbs { get; set; }
        public decimal? nic_aliqefetcbs { get; set; }
        public decimal? nic_aliqefetibsmun { get; set; }
        public decimal? nic_aliqefetibsuf { get; set; }
        public decimal? nic_aliqibsmun { get; set; }
        public decimal? nic_aliqibsuf { get; set; }
        public decimal? nic_percdifcbs { get; set; }
        public decimal? nic_percdifibsmun { get; set; }
        public decimal? nic_percdifibsuf { get; set; }
        public decimal? nic_percreduccbs { get; set; }
        public decimal? nic_percreducibsmun { get; set; }
        public decimal? nic_percreducibsuf { get; set; }
        /// <summary>
        /// The one base shared by all three groups. In the constructor it comes right after the two
        /// code strings.
        /// </summary>
        public decimal? nic_valorbcibscbs { get; set; }
        public decimal? nic_valorcbs { get; set; }
        public decimal? nic_valordifcbs { get; set; }
        public decimal? nic_valordifibsmun { get; set; }
        public decimal? nic_valordifibsuf { get; set; }
        public decimal? nic_valoribsmun { get; set; }
        public decimal? nic_valoribsuf { get; set; }
        public decimal? nic_valordevolibsuf { get; set; }
        public decimal? nic_valordevolibsmun { get; set; }
        public decimal? nic_valordevolcbs { get; set; }

        public NfItemIbsCbs()
        {
        }

        /// <summary>
        /// Parameters run group by group, ibsuf then ibsmun then cbs, each in the order aliq,
        /// percdif, valordif, valordevol, percreduc, aliqefet, valor, which differs from the
        /// property order. All 22 amounts are decimal?, so any two swapped positional arguments
        /// still compile, and named arguments keep them apart. The constructor sets every column
        /// except Id.
        /// </summary>
        public NfItemIbsCbs(int? NotaFiscalItemId, string cst_codigo, string cct_codigo, decimal? nic_valorbcibscbs, decimal? nic_aliqibsuf, decimal? nic_percdifibsuf, decimal? nic_valordifibsuf, decimal? nic_valordevolibsuf, decimal? nic_percreducibsuf, decimal? nic_aliqefetibsuf, decimal? nic_valoribsuf, decimal? nic_aliqibsmun, decimal? nic_percdifibsmun, decimal? nic_valordifibsmun, decimal? nic_valordevolibsmun, decimal? nic_percreducibsmun, decimal? nic_aliqefetibsmun, decimal? nic_valoribsmun, decimal? nic_aliqcbs, decimal? nic_percdifcbs, decimal? nic_valordifcbs, decimal? nic_valordevolcbs, decimal? nic_percreduccbs, decimal? nic_aliqefetcbs, decimal? nic_valorcbs)
        {
            this.NotaFiscalItemId = NotaFiscalItemId;
            // cst_codigo comes before cct_codigo here, the reverse of the property order, and both
            // are strings.
            this.cst_codigo = cst_codigo;
            this.cct_codigo = cct_codigo;
            this.nic_valorbcibscbs = nic_valorbcibscbs;
            this.nic_aliqibsuf = nic_aliqibsuf;
            this.nic_percdifibsuf = nic_percdifibsuf;
            this.nic_valordifibsuf = nic_valordifibsuf;
            this.nic_valordevolibsuf = nic_valordevolibsuf;
            this.nic_percreducibsuf = nic_percreducibsuf;
            this.nic_aliqefetibsuf = nic_aliqefetibsuf;
            this.nic_valoribsuf = nic_valoribsuf;
            this.nic_aliqibsmun = nic_aliqibsmun;
            this.nic_percdifibsmun = nic_percdifibsmun;
            this.nic_valordifibsmun = nic_valordifibsmun;
            this.nic_valordevolibsmun = nic_valordevolibsmun;
            this.nic_percreducibsmun = nic_percreducibsmun;
            this.nic_aliqefetibsmun = nic_aliqefetibsmun;
            this.nic_valoribsmun = nic_valoribsmun;
            this.nic_aliqcbs = nic_aliqcbs;
            this.nic_percdifcbs = nic_percdifcbs;
            this.nic_valordifcbs = nic_valordifcbs;
            this.nic_valordevolcbs = nic_valordevolcbs;
            this.nic_percreduccbs = nic_percreduccbs;
            this.nic_aliqefetcbs = nic_aliqefetcbs;
            this.nic_valorcbs = nic_valorcbs;
        }
    }
}
