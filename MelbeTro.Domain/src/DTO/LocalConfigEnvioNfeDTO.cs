using System;

namespace MelbeTro.Domain.DTO
{
    /// <summary>
    /// Sending settings for a location; dataValidade is a non-nullable DateTime, so an unset value
    /// reads as DateTime.MinValue.
    /// </summary>
    public class LocalConfigEnvioNfeDTO
    {
        public DateTime dataValidade { get; set; }
        public bool validaCnpj { get; set; }
    }
}
