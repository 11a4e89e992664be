/*
 * Two property bags: an authorized-person record and the GrauParentesco object it holds by
 * reference.
 */
namespace MelbeTro.PDV.Desktop.DTO
{
    public class ClientePessoaAutorizadaDTO
    {
        public long Id { get; set; }
        public long? pea_id { get; set; }
        public string pef_cpf { get; set; }
        public string pes_nome { get; set; }
        public bool pea_ativo { get; set; }
        /// <summary>
        /// No constructor creates it, so it is null until assigned; check it before reading the
        /// grp_ fields.
        /// </summary>
        public GrauParentesco grauParentesco { get; set; }
        public string pea_codigodigital { get; set; }
        public long? cli_id { get; set; }
    }

    public class GrauParentesco
    {
        public long? grp_id { get; set; }
        public string grp_descricao { get; set; }
    }
}
