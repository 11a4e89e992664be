/*
 * Pairs a payment condition's long cpg_id with its description.
 */
namespace MelbeTro.PDV.Desktop.RestServer.DTO
{
    public class CondicaoPagamentoDTO
    {
        public long cpg_id { get; set; }
        public string cpg_descricao { get; set; }
    }
}
