using System;
using System.Collections.Generic;

namespace MelbeTro.Domain.DTO.Reports
{
    /// <summary>
    /// Flat row for one branch (local) joined with its address names: street, postal code (CEP),
    /// district, city, state and country.
    /// </summary>
    public class LocalEnderecoRptDTO
    {
        public long loc_id { get; set; }

        public int emp_id { get; set; }

        public string loc_codigo { get; set; }

        public string loc_descricao { get; set; }

        public string loc_cnpj { get; set; }

        public string loc_inscricaoestadual { get; set; }

        public string loc_inscricaomunicipal { get; set; }

        public int lcd_id { get; set; }

        public string loc_complemento { get; set; }

        public string loc_pontoreferencia { get; set; }

        public string loc_numeroestabelecimento { get; set; }

        public string loc_telefone { get; set; }

        public string loc_fax { get; set; }

        public string loc_email { get; set; }

        public bool loc_ativo { get; set; }

        public string loc_responsavelestabelecimento { get; set; }

        public string loc_cpfresponsavel { get; set; }

        public bool loc_matriz { get; set; }

        public string log_logradouro { get; set; }

        public string cep_cep { get; set; }

        public string bai_nome { get; set; }

        public string cid_descricao { get; set; }

        public string est_sigla { get; set; }

        public string est_descricao { get; set; }

        public string pse_nome { get; set; }

        public string pse_sigla { get; set; }

        /// <summary>
        /// The empty constructor leaves every string null and every bool false.
        /// </summary>
        public LocalEnderecoRptDTO()
        {
            
        }

    }

    /// <summary>
    /// Flat row for one company joined with its address names. Its address fields use the same
    /// column names as the branch row.
    /// </summary>
    public class EmpresaEnderecoRptDTO
    {
        public int emp_id { get; set; }

        public string emp_nomefantasia { get; set; }

        public string emp_razaosocial { get; set; }

        public string log_logradouro { get; set; }

        public string cep_cep { get; set; }

        public string bai_nome { get; set; }

        public string cid_descricao { get; set; }

        public string est_sigla { get; set; }

        public string est_descricao { get; set; }

        public string pse_nome { get; set; }

        public string pse_sigla { get; set; }

        public long? lcd_id { get; set; }

        public string loc_cnpj { get; set; }

        public string loc_complemento { get; set; }

        public string loc_pontoreferencia { get; set; }

        public string loc_numeroestabelecimento { get; set; }

        public string loc_telefone { get; set; }

        public string loc_email { get; set; }

        public EmpresaEnderecoRptDTO()
        {
            
        }
    }

    /// <summary>
    /// Branch report return that combines a branch row with its company's address. Its flags
    /// filial_Ativa and matriz are strings, not the bools used in the source rows.
    /// </summary>
    public class RetornoEmpresaLocalRptDTO
    {
        /// <summary>
        /// Codigo do Local
        /// ini: 
        /// fim: 
        /// default: 0
        /// type: Number
        /// </summary>
        /// 
        public long codigo_Filial { get; set; }

        /// <summary>
        /// Codigo da Empresa
        /// ini: 
        /// fim: 
        /// default: 0
        /// type: Number
        /// </summary>
        /// 
        public int codigo_Empresa { get; set; }

        /// <summary>
        /// Codigo Interno da FIlial
        /// ini: 
        /// fim: 
        /// default: 0
        /// type: String
        /// </summary>
        /// 
        public string codigo_Interno_Filial { get; set; }

        /// <summary>
        /// Nome da Filial
        /// ini: 
        /// fim: 
        /// default: 0
        /// type: String
        /// </summary>
        /// 
        public string nome_Filial { get; set; }

        /// <summary>
        /// CNPJ Filial
        /// ini: 
        /// fim: 
        /// default: 
        /// type: String
        /// </summary>
        /// 
        public string cnpj_Filial { get; set; }

        /// <summary>
        /// Inscricao Estadual da Filial
        /// ini: 
        /// fim: 
        /// default: 
        /// type: String
        /// </summary>
        /// 
        public string inscricao_Estadual { get; set; }

        /// <summary>
        /// Inscricao Municipal da Filial
        /// ini: 
        /// fim: 
        /// default: 
        /// type: String
        /// </summary>
        /// 
        public string inscricao_Municipal { get; set; }

        /// <summary>
        /// Complemento do Endereco da Filial
        /// ini: 
        /// fim: 
        /// default: 
        /// type: String
        /// </summary>
        /// 
        public string complemento_Endereco_Filial { get; set; }

        /// <summary>
        /// Ponto de Referencia do Endereco da Filial
        /// ini: 
        /// fim: 
        /// default: 
        /// type: String
        /// </summary>
        /// 
        public string ponto_Referencia_Endereco_Filial { get; set; }

        /// <summary>
        /// Numero do Endereco da Filial
        /// ini: 
        /// fim: 
        /// default: 
        /// type: String
        /// </summary>
        /// 
        public string numero_Endereco_Filial { get; set; }

        /// <summary>
        /// Numero do Telefone da Filial
        /// ini: 
        /// fim: 
        /// default: 
        /// type: String
        /// </summary>
        /// 
        public string numero_telefone_Filial { get; set; }

        /// <summary>
        /// Email do Endereco da Filial
        /// ini: 
        /// fim: 
        /// default: 
        /// type: String
        /// </summary>
        /// 
        public string enderedo_Email_Filial { get; set; }

        /// <summary>
        /// Filial Ativa
        /// ini: 
        /// fim: 
        /// default: 
        /// type: String
        /// </summary>
        /// 
        public string filial_Ativa { get; set; }

        /// <summary>
        /// Nome Responsavel Filial
        /// ini: 
        /// fim: 
        /// default: 
        /// type: String
        /// </summary>
        /// 
        public string nome_Responsavel_Filial { get; set; }

        /// <summary>
        /// CPF Responsavel Filial
        /// ini: 
        /// fim: 
        /// default: 
        /// type: String
        /// </summary>
        /// 
        /// 
        public string cpf_Responsavel_Filial { get; set; }

        /// <summary>
        /// Matriz Filial
        /// ini: 
        /// fim: 
        /// default: 
        /// type: String
        /// </summary>
        /// 
        /// 
        public string matriz { get; set; }

        /// <summary>
        /// Logradouro do Endereco da Filial
        /// ini: 
        /// fim: 
        /// default: 
        /// type: String
        /// </summary>
        /// 
        public string logradouro_Endereco_Filial { get; set; }

        /// <summary>
        /// CEP do Endereco da Filial
        /// ini: 
        /// fim: 
        /// default: 
        /// type: String
        /// </summary>
        /// 
        public string cep_Endereco_Filial { get; set; }

        /// <summary>
        /// Bairro do Endereco da Filial
        /// ini: 
        /// fim: 
        /// default: 
        /// type: String
        /// </summary>
        /// 
        public string bairro_Endereco_Filial { get; set; }

        /// <summary>
        /// Cidade do Endereco da Filial
        /// ini: 
        /// fim: 
        /// default: 
        /// type: String
        /// </summary>
        /// 
        public string cidade_Endereco_Filial { get; set; }

        /// <summary>
        /// Sigla do Estados do Endereco da Filial
        /// ini: 
        /// fim: 
        /// default: 
        /// type: String
        /// </summary>
        /// 
        public string sigla_Estado_Endereco_Filial { get; set; }

        /// <summary>
        /// Estado do Endereco da Filial
        /// ini: 
        /// fim: 
        /// default: 
        /// type: String
        /// </summary>
        /// 
        public string estado_Endereco_Filial { get; set; }

        /// <summary>
        /// Pais do Endereco da Filial
        /// ini: 
        /// fim: 
        /// default: 
        /// type: String
        /// </summary>
        /// 
        public string pais_Endereco_Filial { get; set; }

        /// <summary>
        /// Sigla do Pais do Endereco da Filial
        /// ini: 
        /// fim: 
        /// default: 
        /// type: String
        /// </summary>
        /// 
        public string sigla_Pais_Endereco_Filial { get; set; }

        /// <summary>
        /// Nome Fantasia da Empresa 
        /// ini: 
        /// fim: 
        /// default: 
        /// type: String
        /// </summary>
        /// 
        public string nome_Fantasia_Empresa { get; set; }

        /// <summary>
        /// Razao Social da Empresa 
        /// ini: 
        /// fim: 
        /// default: 
        /// type: String
        /// </summary>
        /// 
        public string razao_Social_Emprea { get; set; }

        /// <summary>
        /// Logradouro do Endereco da Empresa
        /// ini: 
        /// fim: 
        /// default: 
        /// type: String
        /// </summary>
        /// 
        public string logradouro_Endereco_Empresa { get; set; }

        /// <summary>
        /// CEP do Endereco da Empresa
        /// ini: 
        /// fim: 
        /// default: 
        /// type: String
        /// </summary>
        /// 
        public string cep_Endereco_Empresa { get; set; }

        /// <summary>
        /// Bairro do Endereco da Empresa
        /// ini: 
        /// fim: 
        /// default: 
        /// type: String
        /// </summary>
        /// 
        public string bairro_Endereco_Empresa { get; set; }

        /// <summary>
        /// Cidade do Endereco da Empresa
        /// ini: 
        /// fim: 
        /// default: 
        /// type: String
        /// </summary>
        /// 
        public string cidade_Endereco_Empresa { get; set; }

        /// <summary>
        /// Sigla do Estados do Endereco da Empresa
        /// ini: 
        /// fim: 
        /// default: 
        /// type: String
        /// </summary>
        /// 
        public string sigla_Estado_Endereco_Empresa { get; set; }

        /// <summary>
        /// Estado do Endereco da Empresa
        /// ini: 
        /// fim: 
        /// default: 
        /// type: String
        /// </summary>
        /// 
        public string estado_Endereco_Empresa { get; set; }

        /// <summary>
        /// Pais do Endereco da Empresa
        /// ini: 
        /// fim: 
        /// default: 
        /// type: String
        /// </summary>
        /// 
        public string pais_Endereco_Empresa { get; set; }

        /// <summary>
        /// Sigla do Pais do Endereco da Empresa
        /// ini: 
        /// fim: 
        /// default: 
        /// type: String
        /// </summary>
        /// 
        public string sigla_Pais_Endereco_Empresa { get; set; }

        /// <summary>
        /// The consumer schema. Each name must equal a property name character for character,
        /// including spellings such as enderedo_Email_Filial and razao_Social_Emprea.
        /// </summary>
        public List<SchemaDTO> squemaRetorno { get; set; }

        /// <summary>
        /// The schema lists the properties in the same order they are declared. Keep the two in
        /// step when adding or renaming a field.
        /// </summary>
        public RetornoEmpresaLocalRptDTO()
        {
            squemaRetorno = new List<SchemaDTO>();

            SchemaDTO a = new SchemaDTO();
            // Both identifiers are "number", which covers the long codigo_Filial and the int
            // codigo_Empresa alike.
            a.name = "codigo_Filial";
            a.type = "number";
            squemaRetorno.Add(a);

            a = new SchemaDTO();
            a.name = "codigo_Empresa";
            a.type = "number";
            squemaRetorno.Add(a);

            a = new SchemaDTO();
            // Listed as "string" here, while its XML comment gives a default of 0.
            a.name = "codigo_Interno_Filial";
            a.type = "string";
            squemaRetorno.Add(a);

            a = new SchemaDTO();
            a.name = "nome_Filial";
            a.type = "string";
            squemaRetorno.Add(a);

            a = new SchemaDTO();
            a.name = "cnpj_Filial";
            a.type = "string";
            squemaRetorno.Add(a);

            a = new SchemaDTO();
            a.name = "inscricao_Estadual";
            a.type = "string";
            squemaRetorno.Add(a);

            a = new SchemaDTO();
            a.name = "inscricao_Municipal";
            a.type = "string";
            squemaRetorno.Add(a);

            a = new SchemaDTO();
            a.name = "complemento_Endereco_Filial";
            a.type = "string";
            squemaRetorno.Add(a);

            a = new SchemaDTO();
            a.name = "ponto_Referencia_Endereco_Filial";
            a.type = "string";
            squemaRetorno.Add(a);

            a = new SchemaDTO();
            a.name = "numero_Endereco_Filial";
            a.type = "string";
            squemaRetorno.Add(a);

            a = new SchemaDTO();
            a.name = "numero_telefone_Filial";
            a.type = "string";
            squemaRetorno.Add(a);

            a = new SchemaDTO();
            a.name = "enderedo_Email_Filial";
            a.type = "string";
            squemaRetorno.Add(a);

            a = new SchemaDTO();
            // The flags are sent as "string", so consumers do not get bool values for them.
            a.name = "filial_Ativa";
            a.type = "string";
            squemaRetorno.Add(a);

            a = new SchemaDTO();
            a.name = "nome_Responsavel_Filial";
            a.type = "string";
            squemaRetorno.Add(a);

            a = new SchemaDTO();
            a.name = "cpf_Responsavel_Filial";
            a.type = "string";
            squemaRetorno.Add(a);

            a = new SchemaDTO();
            // matriz is a string, while it is the bool loc_matriz in the branch row.
            a.name = "matriz";
            a.type = "string";
            squemaRetorno.Add(a);

            a = new SchemaDTO();
            a.name = "logradouro_Endereco_Filial";
            a.type = "string";
            squemaRetorno.Add(a);

            a = new SchemaDTO();
            a.name = "cep_Endereco_Filial";
            a.type = "string";
            squemaRetorno.Add(a);

            a = new SchemaDTO();
            a.name = "bairro_Endereco_Filial";
            a.type = "string";
            squemaRetorno.Add(a);

            a = new SchemaDTO();
            a.name = "cidade_Endereco_Filial";
            a.type = "string";
            squemaRetorno.Add(a);

            a = new SchemaDTO();
            a.name = "sigla_Estado_Endereco_Filial";
            a.type = "string";
            squemaRetorno.Add(a);

            a = new SchemaDTO();
            a.name = "estado_Endereco_Filial";
            a.type = "string";
            squemaRetorno.Add(a);

            a = new SchemaDTO();
            a.name = "pais_Endereco_Filial";
            a.type = "string";
            squemaRetorno.Add(a);

            a = new SchemaDTO();
            a.name = "sigla_Pais_Endereco_Filial";
            a.type = "string";
            squemaRetorno.Add(a);

            a = new SchemaDTO();
            a.name = "nome_Fantasia_Empresa";
            a.type = "string";
            squemaRetorno.Add(a);

            a = new SchemaDTO();
            // The name is spelled exactly as the property is; correcting only one of the two would
            // break the match.
            a.name = "razao_Social_Emprea";
            a.type = "string";
            squemaRetorno.Add(a);

            a = new SchemaDTO();
            a.name = "logradouro_Endereco_Empresa";
            a.type = "string";
            squemaRetorno.Add(a);

            a = new SchemaDTO();
            a.name = "cep_Endereco_Empresa";
            a.type = "string";
            squemaRetorno.Add(a);

            a = new SchemaDTO();
            a.name = "bairro_Endereco_Empresa";
            a.type = "string";
            squemaRetorno.Add(a);

            a = new SchemaDTO();
            a.name = "cidade_Endereco_Empresa";
            a.type = "string";
            squemaRetorno.Add(a);

            a = new SchemaDTO();
            a.name = "sigla_Estado_Endereco_Empresa";
            a.type = "string";
            squemaRetorno.Add(a);

            a = new SchemaDTO();
            a.name = "estado_Endereco_Empresa";
            a.type = "string";
            squemaRetorno.Add(a);

            a = new SchemaDTO();
            a.name = "pais_Endereco_Empresa";
            a.type = "string";
            squemaRetorno.Add(a);

            a = new SchemaDTO();
            a.name = "sigla_Pais_Endereco_Empresa";
            a.type = "string";
            squemaRetorno.Add(a);
        }
    }
}
