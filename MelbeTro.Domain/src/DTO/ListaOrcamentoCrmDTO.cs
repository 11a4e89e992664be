/*
 * A row of orc_ fields in which every value type is nullable, so a partly filled row is valid and
 * the unset columns stay null.
 */
using System;

namespace MelbeTro.Domain.DTO
{
    public class ListaOrcamentoCrmDTO
    {
        public long? orc_id { get; set; }
        public long? cli_id { get; set; }
        public DateTime? orc_datainclusao { get; set; }
        public DateTime? orc_datavalidade { get; set; }
        public string orc_numero { get; set; }
        public decimal? oit_vlrtotalitens { get; set; }
        public decimal? oit_qtdtotalitens { get; set; }
    }
}
