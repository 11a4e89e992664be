/*
 * Defines the local table of reference rates for CBS and for state and municipal IBS, each with an
 * optional validity window. tar_id is the key and is not auto-incremented, so every row must
 * arrive with its id.
 */
using System;
using SQLite;

namespace MelbeTro.Data.Local.Entidades
{
    [Table("TabelaAliquotasReferencia")]
    public class TabelaAliquotasReferencia
    {
        [PrimaryKey]
        public long tar_id { get; set; }
        public decimal tar_aliquotacbs { get; set; }
        public decimal tar_aliquotaibsestadual { get; set; }
        public decimal tar_aliquotaibsmunicipal { get; set; }
        public DateTime? tar_datafinalvigencia { get; set; }
        public DateTime? tar_datainicialvigencia { get; set; }
    }
}
