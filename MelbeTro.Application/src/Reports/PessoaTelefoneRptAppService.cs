/*
 * Produces a report of people's phone numbers for one company. Listar turns a list of dynamic
 * filters into extra where clauses with numbered placeholders, each pointing at its value in a
 * parameter list. It then runs the query joining phones, phone types and people through a
 * repository and maps each row to a display record. When nothing matches, it returns the single
 * blank record from RetornarSquema instead of an empty result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MelbeTro.Domain.DTO.Reports;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application.Reports;

namespace MelbeTro.Application.Reports
{
    public class PessoaTelefoneRptAppService : IPessoaTelefoneRptAppService
    {
        /// <summary>
        /// Each filter carries a nome and a model whose Value (and, for tipoTelefone, Type) shapes
        /// the clause; filters with an empty or unrecognised nome add nothing.
        /// </summary>
        public IQueryable<RetornoPessoaTelefoneRptDTO> Listar(int codigoEmpresa, dynamic filtros)
        {
            var repositoryPessoaTelefone = new Data.Repositories.RepositoryBase<PessoaTelefoneRptDTO>(new Data.Context.MelbeTroContext());
            var parametros = new List<object>();

            string where = "";

            foreach (dynamic filtro in filtros)
            {
                if (!string.IsNullOrEmpty((string)(filtro.nome)))
                {
                    if ((string)(filtro.nome) == "telefoneAtivo")
                    {
                        // Only a true value adds a clause, so this filter can narrow the report to
                        // active phones but never to inactive ones.
                        if (!!filtro.model.Value)
                        {
                            // The placeholder number is the index of the value just added: if
                            // telefonePrincipal came first and this filter second, this clause
                            // reads {1}.
                            parametros.Add(filtro.model.Value == true ? true : false);
                            where = where + " and (PessoaTelefone.psc_ativo = {" + (parametros.Count - 1).ToString() + "}) ";
                        }
                    }
                    else if ((string)(filtro.nome) == "telefonePrincipal")
                    {
                        // Unlike telefoneAtivo, a clause is added for both true and false, so
                        // false selects the phones that are not the main one.
                        parametros.Add(filtro.model.Value == true ? true : false);
                        where = where + " and (PessoaTelefone.psc_principal = {" + (parametros.Count - 1).ToString() + "}) ";
                    }
                    else if ((string)(filtro.nome) == "tipoTelefone")
                    {
                        // With no Type the value is an object carrying tpt_id; otherwise the value
                        // itself is the id. If neither branch adds, no clause is added.
                        int quantidadeParametros = parametros.Count;
                        if (string.IsNullOrEmpty(filtro.model.Type))
                            parametros.Add(filtro.model.Value.tpt_id);
                        else if (!!filtro.model.Value)
                            parametros.Add(filtro.model.Value);

                        if (parametros.Count > quantidadeParametros)
                            where = where + " and (TipoTelefone.tpt_id = {" + (parametros.Count - 1).ToString() + "}) ";
                    }
                }
            }

            // The company id is written into the text directly while filter values stay as
            // placeholders; each filter clause starts with " and ", so it follows the company
            // condition as is.
            string sql = " select PessoaTelefone.psc_id, Pessoa.pes_id, " +
                " PessoaTelefone.tpt_id, TipoTelefone.tpt_descricao, " +
                " PessoaTelefone.psc_numero, PessoaTelefone.psc_ramal,  " +
                " PessoaTelefone.psc_principal, PessoaTelefone.psc_observacao, " +
                " PessoaTelefone.psc_ativo  " +
                " from PessoaTelefone  " +
                " inner join TipoTelefone on(TipoTelefone.tpt_id = PessoaTelefone.tpt_id)  " +
                " inner join Pessoa on (Pessoa.pes_id = PessoaTelefone.pes_id)  " +
                " where Pessoa.emp_id = " + codigoEmpresa.ToString() + " " + where;

            var listar = new List<RetornoPessoaTelefoneRptDTO>();

            foreach (var pessoa in repositoryPessoaTelefone.ComandoSql(sql, parametros))
            {
                RetornoPessoaTelefoneRptDTO r = new RetornoPessoaTelefoneRptDTO();
                r.psc_id = pessoa.psc_id;
                r.codigo_Pessoa = pessoa.pes_id;
                r.tpt_id = pessoa.tpt_id;
                r.descricao_Tipo_Telefone = pessoa.tpt_descricao;
                r.numero_Telefone = pessoa.psc_numero;
                r.numero_Ramal = pessoa.psc_ramal;
                // Flags become display labels: a true psc_principal gives "Principal" and anything
                // else "Outros"; psc_ativo maps the same way to "Ativo" or "Inativo".
                r.telefone_Principal = (pessoa.psc_principal == true ? "Principal" : "Outros");
                r.telefone_Ativo = (pessoa.psc_ativo == true ? "Ativo" : "Inativo");
                r.observacao_Telefone = pessoa.psc_observacao;

                listar.Add(r);
            };

            // An empty result is replaced by one record whose properties all keep their defaults,
            // so the caller still gets a row carrying the report's fields.
            if (listar.Count() == 0)
                return RetornarSquema();
            else
                return listar.AsQueryable();
        }

        /// <summary>
        /// Returns a one-element query holding a default-constructed record, with no database
        /// access.
        /// </summary>
        public IQueryable<RetornoPessoaTelefoneRptDTO> RetornarSquema()
        {
            return new List<RetornoPessoaTelefoneRptDTO>() {
            new RetornoPessoaTelefoneRptDTO
            {
            }}.AsQueryable();
        }

    }
}
