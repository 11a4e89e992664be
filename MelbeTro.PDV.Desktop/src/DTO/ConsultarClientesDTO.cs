/*
 * Result row for a client query, pairing identity fields with purchase count, purchase total and
 * credit limit.
 */
namespace MelbeTro.PDV.Desktop.DTO
{
    public class ConsultarClientesDTO
    {
        public long Id { get; set; }
        public long? cli_codigo { get; set; }
        public string pes_nome { get; set; }
        public string pef_cpf { get; set; }
        public string pej_cnpj { get; set; }
        /// <summary>
        /// Nullable aggregates: null means no value was filled, which is distinct from zero.
        /// </summary>
        public int? NumeroCompras { get; set; }
        public decimal? TotalCompras { get; set; }
        public decimal? cli_valorlimitecredito { get; set; }
        public long? pes_id { get; set; }
    }
}
