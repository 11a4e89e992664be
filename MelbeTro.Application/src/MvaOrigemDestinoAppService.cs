/*
 * Application service for MVA origin/destination records, each tied to an NCM id and an origin and
 * destination state. Every method builds its own repository over a new context, so calls share no
 * state. The write methods queue their changes and then call Commit once. Listing finds the origin
 * state through the given Local's state registration.
 */
using System.Linq;
using MelbeTro.Domain.Interfaces.Repositories;
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;

namespace MelbeTro.Application
{
    public class MvaOrigemDestinoAppService : IMvaOrigemDestinoAppService
    {
        /// <summary>
        /// Every record for the NCM is queued for deletion and then committed in one call, which
        /// runs even when nothing matched.
        /// </summary>
        public void ExcluirPorNcm(long codigoNcm)
        {
            MvaOrigemDestinoRepository repository = new MvaOrigemDestinoRepository(new MelbeTroContext());
            var mvasOrigemDestino = repository.Consultar(m => m.ncm_id==codigoNcm);
            foreach (var m in mvasOrigemDestino)
            {
                repository.Deletar(m);
            }
            repository.Commit();
        }

        public MvaOrigemDestino Incluir(dynamic mvaOrigemDestino)
        {
            MvaOrigemDestinoRepository repository = new MvaOrigemDestinoRepository(new MelbeTroContext());

            // The dynamic value is converted to int and then widened to long.
            long ncmId = (int)mvaOrigemDestino.ncm_id;
            var ufOrigem = (string)mvaOrigemDestino.mva_uforigem;
            var ufDestino = (string)mvaOrigemDestino.mva_ufdestino;
            var percMva = (decimal)mvaOrigemDestino.mva_percmva;
            var percAliquotaIcms = (decimal)mvaOrigemDestino.mva_percaliquotaicms;
            // The three nullable casts let these fields arrive as null, while the non-nullable
            // casts require a value.
            var percAliquotaIcmsReducao = (decimal?)mvaOrigemDestino.mva_percaliquotaicmsreducao;
            var mvaAjustado = (decimal?)mvaOrigemDestino.mva_ajustado;
            var simplesNacional = (decimal?)mvaOrigemDestino.mva_simplesnacional;
            var formulaBc = (string)mvaOrigemDestino.mva_formulabc;
            var formulaSt = (string)mvaOrigemDestino.mva_formulast;

            var m = new MvaOrigemDestino(
                ncmId,
                ufOrigem,
                ufDestino,
                percMva,
                percAliquotaIcms,
                percAliquotaIcmsReducao,
                mvaAjustado,
                simplesNacional,
                formulaBc,
                formulaSt);
            repository.Inserir(m);

            repository.Commit();

            return m;
        }

        public IQueryable<MvaOrigemDestino> ListarMvaOrigemDestinoPorNcm(long codigoLocal, long codigoNcm)
        {
            MvaOrigemDestinoRepository repository = new MvaOrigemDestinoRepository(new MelbeTroContext());
            // This repository has its own context, separate from the one above.
            LocalRepository localRepository = new LocalRepository(new MelbeTroContext());
            var local = localRepository.BuscarPorId(codigoLocal);
            // The state of the Local's state registration becomes the origin state, so only rows
            // leaving that state are listed.
            var ufLocal = local.loc_inscricaoestadual.UfEstado;
            // The IQueryable is returned without being run, so the query executes only when the
            // caller enumerates it.
            return repository.Consultar(mva => mva.ncm_id == codigoNcm && mva.mva_uforigem == ufLocal);
        }


        /// <summary>
        /// Retorna o MVA de origem/destino de acordo com os parâmetros informados.
        /// </summary>
        /// <param name="ncm_id">ID do NCM</param>
        /// <param name="ufOrigem">Sigla do estado de origem</param>
        /// <param name="ufDestino">Sigla do estado de destino</param>
        public MvaOrigemDestino RetornaMvaOrigemDestino(long ncm_id, string ufOrigem, string ufDestino){
            
            // The record must match the NCM and both states at once.
            return new MvaOrigemDestinoRepository(new MelbeTroContext())
                        .Buscar(icms => icms.ncm_id == ncm_id
                                && icms.mva_uforigem == ufOrigem
                                && icms.mva_ufdestino == ufDestino);

         }

    }
}
