/*
 * Plain data holder for a result that pairs a boolean flag with an int number.
 */
namespace MelbeTro.PDV.Desktop.DTO
{
    public class RetornoChamadoDTO
    {
        public bool chamadoAberto { get; set; }
        public int numeroProtocolo { get; set; }
    }
}
