/*
 * Pairs a boolean retorno with a text motivo; no logic sets either.
 */
namespace MelbeTro.Domain.DTO
{
    public class LocalConfigNFeDTO
    {
        public bool retorno { get; set; }
        public string motivo { get; set; }
    }
}
