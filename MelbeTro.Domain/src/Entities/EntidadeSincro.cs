/*
 * Base class giving derived entities a nullable data_sincro timestamp, null until assigned.
 */
using System;

namespace MelbeTro.Domain.Entities
{
    public class EntidadeSincro
    {
        public DateTime? data_sincro { get; set; }
    }
}
