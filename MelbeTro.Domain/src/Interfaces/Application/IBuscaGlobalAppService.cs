/*
 * Global search by route and term; the result is typed only as object.
 */
namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IBuscaGlobalAppService
    {
        object Buscar(int codigoEmpresa, long codigoLocal, string rotaPesquisa, string pesquisa);
    }
}
