/*
 * Holds the flat rows read by EmpresaLocalRptAppService.Listar. EmpresaEnderecoRptDTO receives the
 * head-office query and LocalEnderecoRptDTO the query for one location. Each property name equals
 * a column name in the matching select list, so renaming a property means renaming that column or
 * alias in the SQL too. Both types carry the same address block, reached through LogradouroCidade
 * to street, district, postal code, city, state and country. Because those tables are left-joined,
 * any of these strings can be null when a location has no matching address row.
 */
namespace MelbeTro.Domain.DTO.Reports
{
    public class EmpresaEnderecoRptDTO
    {
        public int emp_id { get; set; }
        public string emp_nomefantasia { get; set; }
        public string emp_razaosocial { get; set; }
        public string loc_cnpj { get; set; }
        public long lcd_id { get; set; }
        public string loc_complemento { get; set; }
        public string loc_pontoreferencia { get; set; }
        public string loc_numeroestabelecimento { get; set; }
        public string loc_telefone { get; set; }
        public string loc_email { get; set; }
        public string cep_cep { get; set; }
        public string cid_descricao { get; set; }
        public string est_descricao { get; set; }
        public string est_sigla { get; set; }
        public string log_logradouro { get; set; }
        public string bai_nome { get; set; }
        public string pse_nome { get; set; }
        public string pse_sigla { get; set; }
    }

    public class LocalEnderecoRptDTO
    {
        public long loc_id { get; set; }
        public int emp_id { get; set; }
        public string loc_codigo { get; set; }
        public string loc_descricao { get; set; }
        public string loc_cnpj { get; set; }
        public string loc_inscricaoestadual { get; set; }
        public string loc_inscricaomunicipal { get; set; }
        public long lcd_id { get; set; }
        public string loc_complemento { get; set; }
        public string loc_pontoreferencia { get; set; }
        public string loc_numeroestabelecimento { get; set; }
        public string loc_telefone { get; set; }
        public string loc_email { get; set; }
        public bool loc_ativo { get; set; }
        public string loc_responsavelestabelecimento { get; set; }
        public string loc_cpfresponsavel { get; set; }
        public bool loc_matriz { get; set; }

        /// <summary>
        /// The fields from here down come from the left-joined address tables, not from Local, and
        /// are null when lcd_id has no match.
        /// </summary>
        public string cep_cep { get; set; }
        public string cid_descricao { get; set; }
        public string est_descricao { get; set; }
        public string est_sigla { get; set; }
        public string log_logradouro { get; set; }
        public string bai_nome { get; set; }
        public string pse_nome { get; set; }
        public string pse_sigla { get; set; }
    }
}
