/*
 * Wraps one nullable decimal, so null is distinct from 0.
 */
namespace MelbeTro.PDV.Desktop.DTO {
    public class ValorRecebidoParcialParcelaDTO {
        public decimal? prc_valorquitadoparcial { get; set; }
    }
}
