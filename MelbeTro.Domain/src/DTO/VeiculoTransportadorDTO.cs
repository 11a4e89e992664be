/*
 * Flat row for one trv_ record linked by trn_id. The strings are not checked here, and trv_ativo
 * defaults to false.
 */
namespace MelbeTro.Domain.DTO
{
    public class VeiculoTransportadorDTO
    {
        public long trn_id { get; set; }
        public long trv_id { get; set; }
        public string trv_placa { get; set; }
        public string trv_uf { get; set; }
        public string trv_marca { get; set; }
        public string trv_modelo { get; set; }
        public string trv_rntc { get; set; }
        public bool trv_ativo { get; set; }
    }
}
