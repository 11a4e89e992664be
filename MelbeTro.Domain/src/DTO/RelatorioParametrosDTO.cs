/*
 * A name and value pair, both strings, so any value is passed as text.
 */
namespace MelbeTro.Domain.DTO
{
    public class RelatorioParametrosDTO
    {
        public string nome { get; set; }
        public string valor { get; set; }
    }
}
