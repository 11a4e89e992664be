/*
 * Transfer input: source id, amount, optional destination ids with descriptions, document number,
 * complement and two optional ctg ids.
 */
namespace MelbeTro.PDV.Desktop.DTO
{
    public class DadosTransferenciaDTO
    {
        public long ctx_id { get; set; }
        /// <summary>
        /// Non-null decimal; defaults to 0.
        /// </summary>
        public decimal valor { get; set; }
        public long? locIdDestino { get; set; }
        public string locDescricaoDestino { get; set; }
        public long? ctcIdDestino { get; set; }
        public string ctcDescricaoDestino { get; set; }
        public string mcc_numerodocumento { get; set; }
        public string mcc_complemento { get; set; }
        public long? ctgorigem { get; set; }
        public long? ctgdestino { get; set; }
    }
}
