/*
 * Records a user action by passing it straight to a new MongoDB repository for AcaoUsuario and
 * returning that repository's boolean result.
 */
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Domain.ValueObjects;

namespace MelbeTro.Application
{
    public class AcaoUsuarioAppService : IAcaoUsuarioService
    {

        public bool Incluir(AcaoUsuario dados)
        {
            return new MongoDbRepository<AcaoUsuario>().Incluir(dados);
        }
    }
}
