/*
 * Lists the neighbourhoods of a city, optionally by name, and adds one from a name and an active
 * flag.
 */
using MelbeTro.Domain.Entities;
using System.Linq;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IBairroAppService
    {
        IQueryable<Bairro> ListarBairro(long codigoCidade, string nomeBairro = null);
        Bairro Incluir(string nomeBairro, bool bairroAtivo);
    }
}
