/*
 * Wraps a single int count, which reads 0 when not set.
 */
namespace MelbeTro.PDV.Desktop.DTO {

    public class TotalRegistrosDTO {
        public int total { get; set; }
    }

}
