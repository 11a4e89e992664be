/*
 * Name/type pair describing one report column in a squemaRetorno list.
 */
namespace MelbeTro.Domain.DTO.Reports
{
    public class SchemaDTO
    {
        public string name { get; set; }
        public string type { get; set; }
    }
}
