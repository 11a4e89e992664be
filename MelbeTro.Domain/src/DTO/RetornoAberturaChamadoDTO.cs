/*
 * Holds a chamadoAberto flag with numeroProtocolo and descricao, both strings that default to
 * null.
 */
namespace MelbeTro.Domain.DTO
{
    public class RetornoAberturaChamadoDTO
    {
        public bool chamadoAberto { get; set; }
        public string numeroProtocolo { get; set; }
        public string descricao { get; set; }
    }
}
