/*
 * Reads and updates fiscal document series stored in the local database through a generic
 * repository, returning either the entity or its JSON serialization. Each method opens a new
 * BancoDados for its own repository.
 */
using Newtonsoft.Json;
using MelbeTro.Data.Local;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Data.Local.Repositorios;
using MelbeTro.Domain.DTO;
using MelbeTro.PDV.Desktop.Util;
using System.Dynamic;
using System.Windows.Forms;

namespace MelbeTro.PDV.Desktop.AppServices
{
    public class SerieFiscalAppService
    {
        /// <summary>
        /// Loads the series by id and writes only ser_ultimonumemitido back; a null
        /// ultimoNumeroEmitido is stored as null.
        /// </summary>
        public SerieFiscal Editar(long idSerie, string Mdf_id, string serie, long? ultimoNumeroEmitido, int emitenteDocumento, int numero)
        {
            RepositorioBase<SerieFiscal> repo = new RepositorioBase<SerieFiscal>(new BancoDados());
            SerieFiscal entidade = repo.BuscarPorId(idSerie);
            entidade.ser_ultimonumemitido = ultimoNumeroEmitido;
            repo.Editar(entidade);
            return entidade;
        }
        public string ListarSeries(string modeloDocumentoFiscal = null, int? emitenteDocumento = null)
        {
            RepositorioBase<SerieFiscal> repo = new RepositorioBase<SerieFiscal>(new BancoDados());
            // With no model given, the filter below is skipped and every series is returned
            // regardless of Program.CodigoLocal.
            if(!string.IsNullOrEmpty(modeloDocumentoFiscal))
            {
                // With a model given, results are limited to the current local; the issuer filter
                // applies only when emitenteDocumento has a value.
                if(emitenteDocumento != null)
                {
                    return JsonConvert.SerializeObject(repo.Consultar<SerieFiscal>(s => s.mdf_id == modeloDocumentoFiscal && s.ser_emitentedocumento == emitenteDocumento && s.loc_id == Program.CodigoLocal));
                }
                return JsonConvert.SerializeObject(repo.Consultar<SerieFiscal>(s => s.mdf_id == modeloDocumentoFiscal && s.loc_id == Program.CodigoLocal));
            }
            return JsonConvert.SerializeObject(repo.ListarTodos());
        }
        public SerieFiscal BuscarPorId(long serieId)
        {
            RepositorioBase<SerieFiscal> repo = new RepositorioBase<SerieFiscal>(new BancoDados());
            return repo.BuscarPorId(serieId);
        }
    }
}
