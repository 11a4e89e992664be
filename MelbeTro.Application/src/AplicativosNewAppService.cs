/*
 * Assigns, and looks up, a sequential number for each device running a given app at a location.
 * Incluir reuses the stored number for a known device-and-app pair, or inserts a record with the
 * next free number. NumeroDispositivo only reads and never inserts.
 */
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Enuns;
using MelbeTro.Domain.Interfaces.Application;
using System.Dynamic;
using System.Linq;

namespace MelbeTro.Application
{
    public class AplicativosNewAppService : IAplicativosNewAppService
    {
        public int Incluir(long codigoLocal, dynamic dados)
        {
            AplicativosNewRepository _intanceRepository = new AplicativosNewRepository(new MelbeTroContext());

            string dispositivo = dados.dispositivo;
            int app = dados.aplicativo;

            var aplicativoEncontrado = _intanceRepository.Buscar(a => a.loc_id == codigoLocal && a.apl_dispositivo == dispositivo && a.apl_aplicativo == app);

            if (aplicativoEncontrado != null)
                return aplicativoEncontrado.apl_numero;

            // Numbering is per location and app, not per device. With numbers 1, 2 and 3 already
            // stored for that app, the next device gets 4; the first device gets 1.
            var numeroApp = 1;
            var ultimoAplicativoInserido = _intanceRepository.Consultar(a => a.loc_id == codigoLocal && a.apl_aplicativo == app).OrderByDescending(a => a.apl_numero).FirstOrDefault();
            if (ultimoAplicativoInserido != null)
            {
                numeroApp = ultimoAplicativoInserido.apl_numero + 1;
            }

            // dados.aplicativo, read above as an int for the queries, is cast to the app enum for
            // the new record.
            aplicativoEncontrado = new MelbeTro.Domain.Entities.AplicativosNew(codigoLocal, (MelbeTro.Domain.Enuns.AplicativosNew)dados.aplicativo, dispositivo, numeroApp, 0, 0);
            _intanceRepository.Inserir(aplicativoEncontrado);
            _intanceRepository.Commit();
            return aplicativoEncontrado.apl_numero;
        }

        public int? NumeroDispositivo(long codigoLocal, string dispositivo, int aplicativo)
        {
            AplicativosNewRepository _intanceRepository = new AplicativosNewRepository(new MelbeTroContext());
            var aplicativoEncontrado = _intanceRepository.Buscar(a => a.loc_id == codigoLocal && a.apl_dispositivo == dispositivo && a.apl_aplicativo == aplicativo);

            if (aplicativoEncontrado != null)
                return aplicativoEncontrado.apl_numero;

            // Null means the device has no number yet for that app at the location.
            return null;
        }

    }
}
