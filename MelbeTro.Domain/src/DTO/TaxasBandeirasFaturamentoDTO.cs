/*
 * One tbf_ row under a bce_id, tied to a bnd_ entry. tbf_totalvendasmin is non-nullable, but
 * tbf_totalvendasmax is nullable, so a row can hold a minimum with no maximum.
 */
namespace MelbeTro.Domain.DTO
{
    public class TaxasBandeirasFaturamentoDTO
    {
        public long tbf_id { get; set; }
        public long bce_id { get; set; }
        public decimal tbf_totalvendasmin { get; set; }
        public decimal? tbf_totalvendasmax { get; set; }
        public int tbf_nrodiasrecebimentodebito { get; set; }
        public decimal tbf_taxapadraodebito { get; set; }
        public int tbf_nrodiasrecebimentocredito { get; set; }
        public decimal tbf_taxapadraocredito { get; set; }
        public int bnd_id { get; set; }
        public string bnd_nome { get; set; }
    }
}
