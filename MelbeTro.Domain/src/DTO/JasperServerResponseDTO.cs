/*
 * Holds the id, message and phase strings of a JasperServer response.
 */
using System;

namespace MelbeTro.Domain.DTO
{
    public class JasperServerResponseDTO
    {
        public String id { get; set; }
        public String message { get; set; }
        public String phase { get; set; }
    }
}
