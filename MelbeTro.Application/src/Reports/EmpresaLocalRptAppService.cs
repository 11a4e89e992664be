/*
 * Builds the rows of the company and location report for one location of one company. Listar runs
 * two raw SQL queries, each through its own RepositoryBase over a new MelbeTroContext. The first
 * reads the company's head office and the second reads the requested location, both with their
 * address joined through LogradouroCidade. Each location row is flattened into a
 * RetornoEmpresaLocalRptDTO, and the head-office name and address are copied onto it. When no
 * location row comes back, RetornarSquema supplies a single new row instead, so the caller never
 * receives an empty sequence.
 */
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.DTO.Reports;
using MelbeTro.Domain.Interfaces.Application.Reports;
using System.Linq;

namespace MelbeTro.Application.Reports
{
    public class EmpresaLocalRptAppService : IEmpresaLocalRptAppService
    {
        /// <summary>
        /// codigoEmpresa and codigoLocal are concatenated into the SQL as numbers. For
        /// codigoEmpresa 3 and codigoLocal 7, the second query ends in "where Local.emp_id = 3 and
        /// Local.loc_id = 7". A location that belongs to another company therefore matches nothing
        /// and falls through to RetornarSquema.
        /// </summary>
        public IQueryable<RetornoEmpresaLocalRptDTO> Listar(int codigoEmpresa, long codigoLocal)
        {
            RepositoryBase<EmpresaEnderecoRptDTO> repEmpresaEndereco = new RepositoryBase<EmpresaEnderecoRptDTO>(new MelbeTroContext());

            // The inner join on Empresa means a head-office Local whose emp_id has no Empresa row
            // yields nothing. The query has no order by, so when several Local rows have
            // loc_matriz set, FirstOrDefault keeps whichever one the database returns first.
            string strSelectEmpresa =
                                @" select Local.emp_id, Empresa.emp_nomefantasia, Empresa.emp_razaosocial,
                                Local.loc_cnpj, Local.lcd_id, Local.loc_complemento, Local.loc_pontoreferencia, Local.loc_numeroestabelecimento, Local.loc_telefone, Local.loc_email,
                                Cep.cep_cep, Cidade.cid_descricao, Estado.est_descricao, Estado.est_sigla,
                                Logradouro.log_logradouro, Bairro.bai_nome, Pais.pse_nome, Pais.pse_sigla
                                from Local
                                inner join Empresa on(Local.emp_id = Empresa.emp_id)
                                left join LogradouroCidade on(LogradouroCidade.lcd_id = Local.lcd_id)
                                left join Logradouro on(LogradouroCidade.log_id = Logradouro.log_id)
                                left join Bairro on(LogradouroCidade.bai_id = Bairro.bai_id)
                                left join Cep on(LogradouroCidade.cep_id = Cep.cep_id)
                                left join Cidade on(LogradouroCidade.cid_id = Cidade.cid_id)
                                left join Estado on(Cidade.est_id = Estado.est_id)
                                left join Pais on(Pais.pse_id = Estado.pse_id)
                                where Local.emp_id = " + codigoEmpresa.ToString() + " and Local.loc_matriz = true";

            // A company with no Local with loc_matriz true gets an empty head office, so its
            // company columns stay blank in the branch rows.
            var enderecoEmpresa = repEmpresaEndereco.ComandoSql(strSelectEmpresa).FirstOrDefault() ?? new EmpresaEnderecoRptDTO();

            RepositoryBase<LocalEnderecoRptDTO> repLocalEndereco = new RepositoryBase<LocalEnderecoRptDTO>(new MelbeTroContext());

            // This query does not join Empresa, so the company names come only from
            // enderecoEmpresa. The left joins keep the location even when its lcd_id points to no
            // address, leaving its address fields null.
            string strSelect =
                      @" select Local.loc_id, Local.emp_id, Local.loc_codigo, Local.loc_descricao, Local.loc_cnpj, Local.loc_inscricaoestadual,  Local.loc_inscricaomunicipal,
                               Local.lcd_id, Local.loc_complemento, Local.loc_pontoreferencia, Local.loc_numeroestabelecimento, Local.loc_telefone, Local.loc_email,
                               Local.loc_ativo, Local.loc_responsavelestabelecimento, Local.loc_cpfresponsavel, Local.loc_matriz,
                               Cep.cep_cep, Cidade.cid_descricao, Estado.est_descricao, Estado.est_sigla,
                               Logradouro.log_logradouro, Bairro.bai_nome, Pais.pse_nome, Pais.pse_sigla
                               from Local
                               left join LogradouroCidade on(LogradouroCidade.lcd_id = Local.lcd_id)
                               left join Logradouro on(LogradouroCidade.log_id = Logradouro.log_id)
                               left join Bairro on(LogradouroCidade.bai_id = Bairro.bai_id)
                               left join Cep on(LogradouroCidade.cep_id = Cep.cep_id)
                               left join Cidade on(LogradouroCidade.cid_id = Cidade.cid_id)
                               left join Estado on(Cidade.est_id = Estado.est_id)
                               left join Pais on(Pais.pse_id = Estado.pse_id)
                               where Local.emp_id = " + codigoEmpresa.ToString() + " and Local.loc_id = " + codigoLocal.ToString();
            var result = repLocalEndereco.ComandoSql(strSelect);
            var listRetorno = new System.Collections.Generic.List<RetornoEmpresaLocalRptDTO>();
            // Produces one report row per returned location, and the same head-office values are
            // repeated on every row.
            foreach (var item in result)
            {
                var retornoItem = new RetornoEmpresaLocalRptDTO();
                retornoItem.codigo_Filial = item.loc_id;
                retornoItem.codigo_Empresa = item.emp_id;
                retornoItem.codigo_Interno_Filial = item.loc_codigo;
                retornoItem.nome_Filial = item.loc_descricao;
                retornoItem.cnpj_Filial = item.loc_cnpj;
                retornoItem.inscricao_Estadual = item.loc_inscricaoestadual;
                retornoItem.inscricao_Municipal = item.loc_inscricaomunicipal;
                retornoItem.complemento_Endereco_Filial = item.loc_complemento;
                retornoItem.ponto_Referencia_Endereco_Filial = item.loc_pontoreferencia;
                retornoItem.numero_Endereco_Filial = item.loc_numeroestabelecimento;
                retornoItem.numero_telefone_Filial = item.loc_telefone;
                retornoItem.enderedo_Email_Filial = item.loc_email;
                // Turns the two booleans into display text: true gives "Ativa" and "Sim", and
                // false gives "Inativa" and "Não".
                retornoItem.filial_Ativa = item.loc_ativo == true ? "Ativa" : "Inativa";
                retornoItem.nome_Responsavel_Filial = item.loc_responsavelestabelecimento;
                retornoItem.cpf_Responsavel_Filial = item.loc_cpfresponsavel;
                retornoItem.matriz = item.loc_matriz == true ? "Sim" : "Não";

                retornoItem.logradouro_Endereco_Filial = item.log_logradouro;
                retornoItem.cep_Endereco_Filial = item.cep_cep;
                retornoItem.bairro_Endereco_Filial = item.bai_nome;
                retornoItem.cidade_Endereco_Filial = item.cid_descricao;
                retornoItem.sigla_Estado_Endereco_Filial = item.est_sigla;
                retornoItem.estado_Endereco_Filial = item.est_descricao;
                retornoItem.pais_Endereco_Filial = item.pse_nome;
                retornoItem.sigla_Pais_Endereco_Filial = item.pse_sigla;

                // The company name and address come from the head-office row, not from this
                // location, so they stay null when enderecoEmpresa is the empty fallback.
                retornoItem.nome_Fantasia_Empresa = enderecoEmpresa.emp_nomefantasia;
                retornoItem.razao_Social_Emprea = enderecoEmpresa.emp_razaosocial;

                retornoItem.logradouro_Endereco_Empresa = enderecoEmpresa.log_logradouro;
                retornoItem.cep_Endereco_Empresa = enderecoEmpresa.cep_cep;
                retornoItem.bairro_Endereco_Empresa = enderecoEmpresa.bai_nome;
                retornoItem.cidade_Endereco_Empresa = enderecoEmpresa.cid_descricao;
                retornoItem.sigla_Estado_Endereco_Empresa = enderecoEmpresa.est_sigla;
                retornoItem.estado_Endereco_Empresa = enderecoEmpresa.est_descricao;
                retornoItem.pais_Endereco_Empresa = enderecoEmpresa.pse_nome;
                retornoItem.sigla_Pais_Endereco_Empresa = enderecoEmpresa.pse_sigla;

                listRetorno.Add(retornoItem);
            }

            // Replaces an empty list with RetornarSquema's single row, so the caller always gets
            // at least one element.
            if (listRetorno.Count() == 0)
            {
                return RetornarSquema();
            }
            return listRetorno.AsQueryable();

        }

        /// <summary>
        /// Returns a one-element sequence holding a newly constructed RetornoEmpresaLocalRptDTO,
        /// whose fields are only what its constructor sets.
        /// </summary>
        public IQueryable<RetornoEmpresaLocalRptDTO> RetornarSquema()
        {
            return new System.Collections.Generic.List<RetornoEmpresaLocalRptDTO>() { new RetornoEmpresaLocalRptDTO() }.AsQueryable();
        }

    }
}
