/*
 * Queues a gift voucher for synchronization and pushes it right away. A dynamic payload is built
 * from selected fields of the given record and serialized to JSON. That JSON is stored as a
 * pending POST entry tied to the local Id, and then sending is triggered.
 */
namespace MelbeTro.PDV.Desktop.AppServices
{
    using DTO;
    using Newtonsoft.Json;
    using Data.Local.Entidades;
    using Data.Local.Repositorios;
    using System.Dynamic;

    /// <summary>
    /// AntecipacaoClienteFornecedorAppService.
    /// </summary>
    public partial class AntecipacaoClienteFornecedorAppService
    {
        #region Envio do vale presente para sincronização
        private void EnviarValePresenteMelbetro(AntecipacaoClienteFornecedorPdvDTO _valePresente, int Id, dynamic camposAdicionais = null)
        {
            // An ExpandoObject makes the JSON carry exactly these property names, including
            // explicit nulls for the validity date and the two unset ids.
            dynamic _novoValePresente = new ExpandoObject();
            _novoValePresente.pes_id = _valePresente.pes_id;
            _novoValePresente.acf_datalancamento = _valePresente.acf_datalancamento;
            _novoValePresente.acf_datavalidade = null;
            _novoValePresente.acf_valor = _valePresente.acf_valor;
            _novoValePresente.fpg_id = _valePresente.fpg_id;
            _novoValePresente.cpg_id = _valePresente.cpg_id;
            _novoValePresente.mcc_id = null;
            _novoValePresente.cpr_id = null;
            _novoValePresente.acf_observacao = _valePresente.acf_observacao;
            _novoValePresente.acf_nomepresenteado = _valePresente.acf_nomepresenteado;
            SincronizaDadosAppService sincronizacao = new SincronizaDadosAppService();
            string jsonValePresente = Newtonsoft.Json.JsonConvert.SerializeObject(_novoValePresente);
            // The local Id and the "acf_id" column name link the pending entry back to its local
            // row.
            var _syncPendente = new SincronizacaoDadosPendentes("AntecipacaoClienteFornecedor/IncluirValePresente", "POST", jsonValePresente, "antecipacaoclientefornecedor", Id, "acf_id");
            sincronizacao.Incluir(_syncPendente);
            // The entry is stored by Incluir before this call, so its Id can be used to send it
            // first; the parameterless Enviar follows.
            sincronizacao.Enviar(_syncPendente.Id);
            sincronizacao.Enviar();
        }
        #endregion
    }
}
