/*
 * Abstract base that gives derived types a Guid Id, which nothing here assigns.
 */
using System;

namespace MelbeTro.Domain.Entities
{
    public abstract class MongoEntityBase
    {
        public Guid Id { get; set; }

        protected MongoEntityBase()
        { }
    }
}
