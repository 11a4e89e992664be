/*
 * Records how much of an advance was used against a note.
 */
namespace MelbeTro.PDV.Desktop.DTO
{
    public class AntecipacaoMovimentoByNotaDTO
    {
        public long? acf_id { get; set; }
        public decimal valorUtilizado { get; set; }
        public long? ntf_id { get; set; }
    }
}
