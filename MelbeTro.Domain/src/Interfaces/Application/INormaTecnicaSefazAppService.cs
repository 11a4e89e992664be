/*
 * Declares fetching a NormaTecnicaSefaz by description, with optional uf and modelo.
 */
using MelbeTro.Domain.Entities;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface INormaTecnicaSefazAppService
    {
        NormaTecnicaSefaz Buscar(string descricaoNormaTecnica, string uf = null, string modelo = null);
        
    }
}
