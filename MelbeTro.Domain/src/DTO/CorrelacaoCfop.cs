/*
 * Pairs an entry CFOP code with an exit CFOP code for one crr_tiponota.
 */
namespace MelbeTro.Domain.DTO.API
{
    public class CorrelacaoCfop
    {
        public string cfop_entrada { get; set; }

        public string cfop_saida { get; set; }

        public int crr_tiponota { get; set; }
    }
}
