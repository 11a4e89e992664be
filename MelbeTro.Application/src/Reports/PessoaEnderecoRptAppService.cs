/*
 * Builds an address report for the people of one company. Listar turns a list of named filters
 * into extra SQL conditions with numbered placeholders, runs one joined query through a
 * repository, and maps each row to a display record with text labels. When nothing matches,
 * RetornarSquema supplies a single blank record so callers still get a one-row result.
 */
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.DTO.Reports;
using MelbeTro.Domain.Interfaces.Application.Reports;
using MelbeTro.Domain.Interfaces.Repositories;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace MelbeTro.Application.Reports
{
    public class PessoaEnderecoRptAppService : IPessoaEnderecoRptAppService
    {
        public IQueryable<RetornoPessoaEnderecoRptDTO> Listar(int codigoEmpresa, dynamic filtros)
        {
            // Each call builds its own repository over a new context, so no state is shared
            // between calls.
            MelbeTro.Data.Repositories.RepositoryBase<PessoaEnderecoRptDTO> repo = new RepositoryBase<PessoaEnderecoRptDTO>(new MelbeTroContext());
            // Holds the values for the placeholders; a value's position in this list is the number
            // in its placeholder.
            List<Object> listaparametros = new List<Object>();
            String parametrosDinamicos = @"";

            // Each filter needs a nome; unknown names and empty names add nothing to the query.
            foreach (dynamic x in filtros)
            {

                if (!string.IsNullOrEmpty((string)x.nome))
                {
                    switch ((String)x.nome)
                    {
                        case "enderecoAtivo":
                            // A clause is added only when the value is true, so this filter can
                            // only narrow the report to active addresses; false adds no condition.
                            if (!!x.model.Value)
                            {
                                listaparametros.Add(x.model.Value == true);
                                // The placeholder number is the index of the value just added: if
                                // this is the first filter applied, the list holds one item and
                                // the clause uses {0}.
                                parametrosDinamicos += " and (PessoaEndereco.pee_ativo = {" + (listaparametros.Count - 1).ToString() + "}) ";
                            }
                            break;
                        case "enderecoPrincipal":
                            // Unlike enderecoAtivo, this filter is always applied, so a false
                            // value keeps only addresses not marked as principal.
                            listaparametros.Add(x.model.Value == true);
                            parametrosDinamicos += " and (PessoaEndereco.pee_enderecoprincipal = {" + (listaparametros.Count - 1).ToString() + "}) ";
                            break;
                        case "tipoEndereco":
                            // When the model has no Type text, the id is read from its tpe_id
                            // member; otherwise the model's own Value is used, and only if it is
                            // truthy.
                            if (String.IsNullOrEmpty(x.model.Type))
                            {
                                listaparametros.Add(x.model.tpe_id.Value);
                                parametrosDinamicos += " and (TipoEndereco.tpe_id = {" + (listaparametros.Count - 1).ToString() + "}) ";
                            }
                            else if (!!x.model.Value)
                            {
                                listaparametros.Add(x.model.Value);
                                parametrosDinamicos += " and (TipoEndereco.tpe_id = {" + (listaparametros.Count - 1).ToString() + "}) ";
                            }
                            break;
                    }
                }
            }

            // Inner joins drop addresses without a person or address type, while the left joins
            // keep addresses whose street, city, state or country data is missing, leaving those
            // columns null. The filter clauses each begin with "and", so they must follow the
            // company condition.
            String comandoSQL = @" select PessoaEndereco.pee_id, PessoaEndereco.pes_id, PessoaEndereco.lcd_id, PessoaEndereco.tpe_id, TipoEndereco.tpe_descricao, 
                                 PessoaEndereco.pee_complemento, PessoaEndereco.pee_localreferencia, PessoaEndereco.pee_ativo, PessoaEndereco.pee_enderecoprincipal, 
                                 PessoaEndereco.pee_numero, PessoaEndereco.pee_latitude, PessoaEndereco.pee_longitude, PessoaFisicaInscEstadual.pie_inscricaoestadual, 
                                 Cep.cep_cep, Cidade.cid_id, Cidade.cid_descricao, Cidade.cid_ibge, Estado.est_descricao, Estado.est_sigla, 
                                 Logradouro.log_id, Logradouro.log_logradouro, Bairro.bai_nome, Pais.pse_codigobacen, Pais.pse_nome, Pais.pse_sigla 
                                 from PessoaEndereco 
                                 inner join pessoa on (pessoa.pes_id = pessoaendereco.pes_id) 
                                 inner join TipoEndereco on(TipoEndereco.tpe_id = PessoaEndereco.tpe_id) 
                                 left join PessoaFisicaInscEstadual on (PessoaFisicaInscEstadual.pee_id = PessoaEndereco.pee_id) 
                                 left join LogradouroCidade on(LogradouroCidade.lcd_id = PessoaEndereco.lcd_id) 
                                 left join Logradouro on(LogradouroCidade.log_id = Logradouro.log_id) 
                                 left join Cep on(LogradouroCidade.cep_id = Cep.cep_id) 
                                 left join Cidade on(LogradouroCidade.cid_id = Cidade.cid_id) 
                                 left join Estado on(Cidade.est_id = Estado.est_id) 
                                 left join Bairro on(LogradouroCidade.bai_id = Bairro.bai_id) 
                                 left join Pais on(Pais.pse_id = Estado.pse_id) 
                                 where pessoa.emp_id = " + codigoEmpresa + " " + parametrosDinamicos;

            // The parameter list is passed in the order the placeholders were numbered, so that
            // order must not change between building and running the query.
            List<PessoaEnderecoRptDTO> relatoriodb = repo.ComandoSql(comandoSQL, listaparametros).ToList();
            List<RetornoPessoaEnderecoRptDTO> relatorio = new List<RetornoPessoaEnderecoRptDTO>();

            foreach (PessoaEnderecoRptDTO x in relatoriodb)
            {
                RetornoPessoaEnderecoRptDTO retorno = new RetornoPessoaEnderecoRptDTO();

                retorno.pee_id = x.pee_id;
                retorno.codigo_Pessoa = x.pes_id;
                retorno.lcd_id = x.lcd_id;
                retorno.tpe_id = x.tpe_id;
                retorno.descricao_Tipo_Endereco = x.tpe_descricao;
                retorno.complemento = x.pee_complemento;
                retorno.local_de_Referencia = x.pee_localreferencia;
                // Booleans become display text, so the report shows "Ativo"/"Inativo" and
                // "Principal"/"Outros" rather than true/false.
                retorno.ativo = x.pee_ativo ? "Ativo" : "Inativo";
                retorno.endereco_Principal = x.pee_enderecoprincipal ? "Principal" : "Outros";
                retorno.numero = x.pee_numero;
                retorno.latitude = x.pee_latitude;
                retorno.longitude = x.pee_longitude;
                retorno.log_id = x.log_id;
                retorno.logradouro = x.log_logradouro;
                retorno.cep = x.cep_cep;
                retorno.bairro = x.bai_nome;
                retorno.cid_id = x.cid_id;
                retorno.cidade = x.cid_descricao;
                retorno.codigo_ibge = x.cid_ibge;
                retorno.sigla_Estado = x.est_sigla;
                retorno.estado = x.est_descricao;
                retorno.inscricao_Estadual = x.pie_inscricaoestadual;
                retorno.pais = x.pse_nome;
                retorno.sigla_pais = x.pse_sigla;
                retorno.codigo_Bacen_Pais = x.pse_codigobacen;

                relatorio.Add(retorno);
            }

            // An empty result is replaced by one blank record instead of an empty sequence.
            if (relatorio.Count() == 0)
            {
                return RetornarSquema();
            }

            return relatorio.AsQueryable();

        }


        /// <summary>
        /// Returns a one-element sequence holding a record with every property at its default
        /// value, so consumers always get at least one row even when no data matches.
        /// </summary>
        public IQueryable<RetornoPessoaEnderecoRptDTO> RetornarSquema()
        {

            return new List<RetornoPessoaEnderecoRptDTO>()
            {
                new RetornoPessoaEnderecoRptDTO
                {
                }
            }.AsQueryable();
        }
    }
}
