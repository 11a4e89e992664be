/*
 * Wraps one nullable decimal, so null stays distinct from zero.
 */
namespace MelbeTro.Domain.DTO
{
    public class ValorRecebidoParcialParcelaDTO
    {
        public decimal? prc_valorquitadoparcial { get; set; }
    }
}
