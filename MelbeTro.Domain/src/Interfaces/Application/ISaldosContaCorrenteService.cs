/*
 * Empty internal class, visible only inside its own assembly.
 */
using MongoDB.Bson.Serialization.Attributes;

namespace MelbeTro.Domain.Interfaces.Application
{
   internal class ISaldosContaCorrenteService
   {
    }
}
