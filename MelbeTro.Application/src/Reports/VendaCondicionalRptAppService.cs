/*
 * Builds a conditional-sales report for one location. Listar walks a dynamic list of filters and,
 * for each one it recognises, adds a value to a parameter list and appends an "and" clause with a
 * numbered placeholder. It runs the resulting SQL through a repository and maps each row onto a
 * return DTO, turning the delivery flag and the status into readable text. When no rows come back,
 * it returns RetornarSquema's single blank DTO instead of an empty sequence.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using MelbeTro.Domain.Interfaces.Application.Reports;
using MelbeTro.Domain.DTO.Reports;
using MelbeTro.Data.Repositories;
using MelbeTro.Helpers;
using MelbeTro.Domain.Enuns;

namespace MelbeTro.Application.Reports

{
    public class VendaCondicionalRptAppService : IVendaCondicionalRptAppService
    {

        public IQueryable<RetornoVendaCondicionalRptDTO> Listar(long codigoLocal, dynamic filtros)
        {
            RepositoryBase<VendaCondicionalRptDTO> repo = new RepositoryBase<VendaCondicionalRptDTO>(new Data.Context.MelbeTroContext());

            // Placeholder numbers are positions in this list. Each clause reads _p.Count - 1 right
            // after its Add, so the first accepted filter gets {0} and the second gets {1}.
            List<object> _p = new List<object>();

            string _w1 = "";

            foreach (var filtro in filtros)
            {
                // Filters with an empty name are skipped, and names not matched by the switch add
                // nothing.
                if (string.IsNullOrEmpty((string)filtro.nome))
                    continue;

                switch ((string)filtro.nome)
                {
                    case "numeroCondicional":
                        if (!!filtro.model.Value)
                        {
                            _p.Add(filtro.model.Value);
                            // The tripled braces in the interpolated string produce literal braces
                            // around the index, giving text such as "{0}" for the repository to
                            // bind.
                            _w1 += $" and ( VendaCondicional.vnc_numero = {{{_p.Count - 1}}}) ";
                        }
                        break;
                    case "codigoCliente":
                        // An empty model.Type means the model is an object, so the id is read from
                        // its cli_id. Otherwise model.Value itself is used, and only when the
                        // check on it passes.
                        if (string.IsNullOrEmpty(filtro.model.Type))
                        {
                            _p.Add(filtro.model.cli_id.Value);
                            _w1 += $" and ( VendaCondicional.cli_id = {{{_p.Count - 1}}}) ";
                        }
                        else
                        {
                            if (!!filtro.model.Value)
                            {
                                _p.Add(filtro.model.Value);
                                _w1 += $" and ( VendaCondicional.cli_id = {{{_p.Count - 1}}}) ";
                            }
                        }
                        break;
                    case "codigoVendedor":
                        // This follows the same two-way rule as the client filter, reading ven_id
                        // when model.Type is empty.
                        if (string.IsNullOrEmpty(filtro.model.Type))
                        {
                            _p.Add(filtro.model.ven_id.Value);
                            _w1 += $" and ( VendaCondicional.ven_id = {{{_p.Count - 1}}}) ";
                        }
                        else
                        {
                            if (!!filtro.model.Value)
                            {
                                _p.Add(filtro.model.Value);
                                _w1 += $" and ( VendaCondicional.ven_id = {{{_p.Count - 1}}}) ";
                            }
                        }
                        break;
                }
            }

            // The location always restricts the rows. Each filter clause starts with "and", so the
            // clauses chain after it in any order.
            string sql = $@"select * from VendaCondicional where VendaCondicional.loc_id = {codigoLocal} {_w1}";

            var result = repo.ComandoSql(sql, _p);
            List<RetornoVendaCondicionalRptDTO> listRetorno = new List<RetornoVendaCondicionalRptDTO>();

            foreach (var venda in result)
            {
                RetornoVendaCondicionalRptDTO retorno = new RetornoVendaCondicionalRptDTO();

                retorno.codigo_Condicional = venda.vnc_id;
                retorno.codigo_Local = venda.loc_id;
                retorno.codigo_Vendedor = venda.ven_id;
                retorno.codigo_Cliente = venda.cli_id;
                retorno.codigo_Condicional_Interno = venda.vnc_numero;
                retorno.data_Lancamento_Condicional = venda.vnc_datalancamento;
                retorno.data_de_entrega_condicional_agendado = venda.vnc_entregaagendada;
                retorno.data_Retorno_Condicional = venda.vnc_prazoretorno;
                retorno.endereco_Para_Entrega_Do_Condicional = venda.vnc_enderecoentrega;
                retorno.telefone_Do_Cliente = venda.vnc_telefonecliente;
                retorno.observacao_Do_Condicional = venda.vnc_observacao;
                // Only a value equal to true gives "Sim"; any other value gives "Não".
                retorno.levar_Condicional_Para_Cliente = venda.vnc_levarparacliente == true ? "Sim" : "Não";
                // The stored status number is cast to SituacaoVendaCondicional, and its
                // description from EnumHelper is used.
                retorno.situacao_Do_Condicional = EnumHelper.retornaDescricao((SituacaoVendaCondicional)venda.vnc_situacao);

                listRetorno.Add(retorno);
            }

            // An empty result is replaced by one blank row, so callers always receive at least one
            // element.
            if (listRetorno.Count() == 0)
            {
                return RetornarSquema();
            }

            return listRetorno.AsQueryable();

        }
        /// <summary>
        /// Returns a one-element sequence holding a DTO with default values.
        /// </summary>
        public IQueryable<RetornoVendaCondicionalRptDTO> RetornarSquema()
        {
            return (new List<RetornoVendaCondicionalRptDTO>()
            {
                new RetornoVendaCondicionalRptDTO()
                {
                }
            }).AsQueryable();
        }

    }
}
