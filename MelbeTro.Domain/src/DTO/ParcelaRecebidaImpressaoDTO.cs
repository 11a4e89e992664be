/*
 * Holds a required prc_id with an optional loc_id, cpg_id and fpg_id, and a usu_nome.
 */
namespace MelbeTro.Domain.DTO
{
    public class ParcelaRecebidaImpressaoDTO
    {
        public long? loc_id { get; set; }
        public long prc_id { get; set; }
        public int? cpg_id { get; set; }

        public long? fpg_id { get; set; }

        public string usu_nome { get; set; }
    }
}
