/*
 * List row with a value, dates, a code and flag, a name, optional links, and entry, exit and
 * saldoUtilizar totals.
 */
using System;

namespace MelbeTro.PDV.Desktop.DTO
{
    public class ListaAntecipacaoClienteFornecedorPdvDTO
    {
        public int Id { get; set; }
        /// <summary>
        /// Non-null, while anm_valor and the totals below are nullable, so a null total must not be
        /// read as zero.
        /// </summary>
        public decimal acf_valor { get; set; }
        public string acf_nomepresenteado { get; set; }
        public DateTime acf_datalancamento { get; set; }
        public string acf_codigovalepresente { get; set; }
        public bool acf_valepresente { get; set; }
        public string pes_nome { get; set; }
        public long? pes_id { get; set; }
        public long? ntf_id { get; set; }
        public long? acf_id { get; set; }
        public decimal? anm_valor { get; set; }
        public long? loc_id { get; set; }
        public long? ctc_id { get; set; }
        public bool? acf_estornado { get; set; }
        /// <summary>
        /// Nullable date; null means no acf_datavalidade was set.
        /// </summary>
        public DateTime? acf_datavalidade { get; set; }
        public decimal? totalmovimentoentrada { get; set; }
        public decimal? totalmovimentosaida { get; set; }
        public decimal? saldoUtilizar { get; set; }
    }
}
