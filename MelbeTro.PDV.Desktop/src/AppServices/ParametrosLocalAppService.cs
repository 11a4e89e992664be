/*
 * Finds the local parameters record of the location that the current point of sale belongs to.
 */
using MelbeTro.Data.Local;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Data.Local.Repositorios;

namespace MelbeTro.PDV.Desktop.AppServices
{
    public class ParametrosLocalAppService
    {
        private RepositorioBase<ParametrosLocal> _repositorioParametrosLocal = new RepositorioBase<ParametrosLocal>(new BancoDados());

        public ParametrosLocal RetornaDadosParametrosLocal()
        {
            var _dadosPdv = new PdvAppService();
            // The PDV record is read afresh on each call, so a changed loc_id takes effect at
            // once.
            var localId = _dadosPdv.RetornaDadosPdv().loc_id;

            return _repositorioParametrosLocal.Buscar(p => p.loc_id == localId);
        }
    }
}
