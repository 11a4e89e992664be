/*
 * Groups pes_nome, the pej_ fields, lcd_id and a single address and phone set in one object; every
 * field is a string except lcd_id, which defaults to 0 when unset.
 */
namespace MelbeTro.Domain.DTO
{
    public class NovaEmpresaDTO
    {
        public string pes_nome { get; set; }
        public string pej_nomefantasia { get; set; }
        public string pej_inscricaoestadual { get; set; }
        public int lcd_id { get; set; }
        public string cep_cep { get; set; }
        public string cid_descricao { get; set; }
        public string est_sigla { get; set; }
        public string log_logradouro { get; set; }
        public string bai_nome { get; set; }
        public string pee_numero { get; set; }
        public string pee_complemento { get; set; }
        public string psc_numero { get; set; }
    }
}
