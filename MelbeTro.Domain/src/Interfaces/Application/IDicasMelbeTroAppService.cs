/*
 * Declares one parameterless call that returns a DicasMelbeTro entity.
 */
using MelbeTro.Domain.Entities;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IDicasMelbeTroAppService
    {
        DicasMelbeTro RetornaDica();
    }
}
