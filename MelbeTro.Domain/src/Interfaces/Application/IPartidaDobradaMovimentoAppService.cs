/*
 * Declares creating a PartidaDobradaMovimento from a single string value.
 */
using MelbeTro.Domain.Entities;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IPartidaDobradaMovimentoAppService
    {
        PartidaDobradaMovimento Incluir(string valor);
    }
}
