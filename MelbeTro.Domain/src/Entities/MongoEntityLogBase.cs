/*
 * Abstract base for log records with a Guid Id, a user id, an IP address as text and a date-time,
 * all left unset here.
 */
using System;

namespace MelbeTro.Domain.Entities
{
    public abstract class MongoEntityLogBase
    {
        public Guid Id { get; set; }

        public long UsuarioId { get; set; }

        public string EnderecoIP { get; set; }

        public DateTime DataHora { get; set; }

        protected MongoEntityLogBase()
        { }

    }
}
