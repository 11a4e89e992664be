/*
 * Three values: a long ntf_id, a protocol string and an int status.
 */
namespace MelbeTro.PDV.Desktop.DTO
{
    public class NotaDTO
    {
        public long ntf_id { get; set; }
        public string ntf_protocolonfe { get; set; }
        public int ntf_status { get; set; }
    }
}
