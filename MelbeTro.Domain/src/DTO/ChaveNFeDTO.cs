/*
 * Holds an NF-e key string together with a CNPJ string.
 */
namespace MelbeTro.Domain.DTO
{
    public class ChaveNFeDTO
    {
        public string ntf_chavenfe { get; set; }
        public string cnpj { get; set; }
    }
}
