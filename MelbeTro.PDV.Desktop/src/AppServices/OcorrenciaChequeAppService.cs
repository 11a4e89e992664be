/*
 * Saves a cheque occurrence through a fresh repository and database context created for each call.
 */
using MelbeTro.Data.Local;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Data.Local.Repositorios;

namespace MelbeTro.PDV.Desktop.AppServices
{
    public class OcorrenciaChequeAppService
    {
        public bool Incluir(OcorrenciaCheque ocorrencia)
        {
            var repositorio = new RepositorioBase<OcorrenciaCheque>(new BancoDados());
            repositorio.Incluir(ocorrencia);
            // Returns true once the repository call completes; this method never returns false.
            return true;
        }
    }
}
