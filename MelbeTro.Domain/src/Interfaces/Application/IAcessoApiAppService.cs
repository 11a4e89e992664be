/*
 * Looks up the API access entry for a plan code and a controller name.
 */
using MelbeTro.Domain.Entities;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IAcessoApiAppService
    {
        AcessoApi RetornaAcessoApi(int codigoPlano, string nomeController);
    }
}
