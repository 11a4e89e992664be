/*
 * Pairs two long ids, fpg_id and cpg_id, and holds no other data.
 */
namespace MelbeTro.Domain.DTO
{
    public class FormaPgtoCondicaoPgtoDTO
    {
        public long fpg_id { get; set; }
        public long cpg_id { get; set; }
    }
}
