/*
 * Three strings plus cde_cstat, a non-null long that reads 0 until set.
 */
namespace MelbeTro.PDV.Desktop.DTO
{
    public class ControleDocEletronicoManutencaoDTO
    {
        public string cde_chaveacesso { get; set; }
        public string cde_protocolo { get; set; }
        public long cde_cstat { get; set; }
        public string cde_xmotivo { get; set; }
    }
}
