/*
 * Maps the CfopCupomFiscal table, where each ccf_id row holds a CFOP, CST and NCM string for a
 * ccf_tipoEstabelecimento value and a ccf_vendaForaEstabelecimento flag.
 */
using System;
using SQLite;

namespace MelbeTro.Data.Local.Entidades
{
    [Table("CfopCupomFiscal")]
    public class CfopCupomFiscal
    {
        [PrimaryKey]
        public int ccf_id { get; set; }
        public string ccf_cfop { get; set; }
        public string ccf_cst { get; set; }
        public string ccf_ncm { get; set; }
        public int ccf_tipoEstabelecimento { get; set; }
        public bool ccf_vendaForaEstabelecimento { get; set; }
    }
}
