/*
 * Looks up a single bank by its code through the generic repository on the local database.
 */
using MelbeTro.Data.Local;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Data.Local.Repositorios;
using MelbeTro.Domain;
using MelbeTro.Domain.Enuns;
using MelbeTro.Helpers;

namespace MelbeTro.PDV.Desktop.AppServices
{
    public class BancoAppService
    {

        public Banco BuscarPorId(string codigoBanco)
        {
            // Each call builds a new repository over a new BancoDados, so nothing is cached or
            // shared between lookups.
            var repositorioBanco = new RepositorioBase<Data.Local.Entidades.Banco>(new BancoDados());
            return repositorioBanco.Buscar(b => b.ban_id == codigoBanco);
        }
    }
}
