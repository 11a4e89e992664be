/*
 * Looks up a SEFAZ technical standard by its exact description in the local database, with
 * optional state and model filters.
 */
using MelbeTro.Data.Local.Repositorios;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Data.Local;

namespace MelbeTro.PDV.Desktop.AppServices
{
    public class NormaTecnicaAppAppService
    {
        public NormaTecnicaSefaz Buscar(string descricaoNormaTecnica, string uf = null, string modelo = null)
        {
            BancoDados bancoDados = new BancoDados();
            RepositorioBase<NormaTecnicaSefaz> repositorio = new RepositorioBase<NormaTecnicaSefaz>(bancoDados);

            // A null or empty uf or modelo drops that condition, so Buscar("X") matches on
            // description alone.
            return repositorio.Buscar(n => n.nts_descricao == descricaoNormaTecnica && (string.IsNullOrEmpty(uf) || n.nts_uf == uf) && (string.IsNullOrEmpty(modelo) || n.nts_modelo == modelo));
        }
    }
}
