/*
 * Plain name, label and type strings for one filter entry.
 */
namespace MelbeTro.Domain.DTO {
    public class FiltersDTO {
        public string name { get; set; }
        public string label { get; set; }
        public string type { get; set; }
    }
}
