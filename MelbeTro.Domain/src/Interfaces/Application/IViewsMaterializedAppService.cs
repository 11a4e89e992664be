/*
 * Declares a single void, parameterless Refresh operation for materialized views.
 */
namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IViewsMaterializedAppService
    {
        void Refresh();
    }
}
