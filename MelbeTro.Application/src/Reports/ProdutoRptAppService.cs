/*
 * Builds a product report for one company from a list of optional filters and returns it as
 * display-ready rows. Listar turns each recognised filter into an "and" clause with a numbered
 * placeholder, collecting the values in a parallel list. It then runs one SQL query through the
 * repository and maps each row, turning boolean flags into text. When nothing matches, it returns
 * a single blank row from RetornarSquema instead of an empty sequence.
 */
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.DTO.Reports;
using MelbeTro.Domain.Interfaces.Application.Reports;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace MelbeTro.Application.Reports
{
    public class ProdutoRptAppService : IProdutoRptAppService
    {
        public IQueryable<RetornoProdutoRptDTO> Listar(Int32 codigoEmpresa, dynamic filtros)
        {
            // A new context and repository are created on every call, and query rows are read back
            // as ProdutoRptDTO.
            var produtoRepositorio = new RepositoryBase<ProdutoRptDTO>(new MelbeTroContext());

            // A value's position in this list is the number used in its {n} placeholder, so values
            // must be added in the same order as their clauses.
            List<object> parametros = new List<dynamic>();

            string filtroTemp = "";
            // filtros is dynamic and only enumerated; an item with an empty nome, or a nome that
            // no case handles, adds nothing.
            foreach (var item in filtros)
            {
                if (!String.IsNullOrEmpty((string)item.nome))
                {
                    switch ((string)item.nome)
                    {
                        case "codigoBarras":
                            {
                                if (!String.IsNullOrEmpty((string)item.model.Value))
                                {
                                    parametros.Add(item.model.Value);
                                    // The index is read right after Add, so it always points at
                                    // the value just added. For example, if this is the first
                                    // filter, "789" gives parametros ["789"] and the clause " and
                                    // (Produto.pro_ean = {0}) ".
                                    filtroTemp = filtroTemp + " and (Produto.pro_ean = {" + (parametros.Count - 1).ToString() + "}) ";
                                }

                                break;
                            }

                        case "descricaoProduto":
                            {
                                if (!String.IsNullOrEmpty((string)item.model.Value))
                                {
                                    // The wildcards go into the parameter value, not the SQL text.
                                    // ilike is PostgreSQL's case-insensitive LIKE, so "caneta"
                                    // becomes "%caneta%" and matches the text anywhere in the
                                    // description.
                                    parametros.Add("%" + item.model.Value + "%");
                                    filtroTemp = filtroTemp + " and (Produto.pro_descricao ilike {" + (parametros.Count - 1).ToString() + "}) ";
                                }

                                break;
                            }

                        case "codigoProduto":
                            {
                                // When Type is null or empty, the id is read from the model's
                                // pro_id member. Otherwise Value is used only if !!Value is true;
                                // if not, the break skips both the parameter and the clause,
                                // keeping the two in step.
                                if (String.IsNullOrEmpty(item.model.Type))
                                    parametros.Add(item.model.pro_id.Value);
                                else if (!!item.model.Value)
                                    parametros.Add(item.model.Value);
                                else
                                    break;

                                filtroTemp = filtroTemp + " and (Produto.pro_id = {" + (parametros.Count - 1).ToString() + "}) ";

                                break;
                            }

                        case "codigoSubGrupo":
                            {
                                // Same two model shapes as codigoProduto, reading sgp_id when Type
                                // is empty.
                                if (String.IsNullOrEmpty(item.model.Type))
                                    parametros.Add(item.model.sgp_id.Value);
                                else if (!!item.model.Value)
                                    parametros.Add(item.model.Value);
                                else
                                    break;

                                filtroTemp = filtroTemp + " and (Produto.sgp_id = {" + (parametros.Count - 1).ToString() + "}) ";

                                break;
                            }

                        case "codigoGrupo":
                            {
                                // Same pattern, reading gru_id. The clause compares
                                // Produto.gru_id, not the SubGrupo's group column that the query
                                // selects.
                                if (String.IsNullOrEmpty(item.model.Type))
                                    parametros.Add(item.model.gru_id.Value);
                                else if (!!item.model.Value)
                                    parametros.Add(item.model.Value);
                                else
                                    break;

                                filtroTemp = filtroTemp + " and (Produto.gru_id = {" + (parametros.Count - 1).ToString() + "}) ";

                                break;
                            }

                        case "codigoMarca":
                            {
                                // Same pattern, reading mar_id.
                                if (String.IsNullOrEmpty(item.model.Type))
                                    parametros.Add(item.model.mar_id.Value);
                                else if (!!item.model.Value)
                                    parametros.Add(item.model.Value);
                                else
                                    break;

                                filtroTemp = filtroTemp + " and (Produto.mar_id = {" + (parametros.Count - 1).ToString() + "}) ";

                                break;
                            }
                    }
                }
            }

            // The company id is appended as literal text, and filtroTemp follows it directly. This
            // works because every clause starts with " and ".
            String textoComando = @" select Produto.pro_id, Produto.pro_descricao, Produto.sgp_id, SubGrupo.sgp_nome, SubGrupo.gru_id, Grupo.gru_nome, 
                         Produto.mar_id, Marca.mar_nome, Produto.ump_id, UnidadeMedida.ump_descricao, Produto.pro_codigo, Produto.pro_ean, 
                         Produto.pro_codigoetiqueta, Produto.pro_referencia, Produto.pro_modelo, Produto.pro_produto, Produto.pro_servico, 
                         Produto.pro_materiaprima, Produto.pro_ativo, Produto.pro_observacao, Produto.pro_kitcomposicao
                         from Produto
                         left join SubGrupo on (Produto.sgp_id = SubGrupo.sgp_id)
                         left join Grupo on (SubGrupo.gru_id = Grupo.gru_id)
                         left join Marca on (Produto.mar_id = Marca.mar_id)
                         left join UnidadeMedida on (Produto.ump_id = UnidadeMedida.ump_id)
                         where Produto.emp_id = " + codigoEmpresa.ToString() + " " + filtroTemp;

            List<RetornoProdutoRptDTO> listaRetorno = new List<RetornoProdutoRptDTO>();
            // ComandoSql receives the SQL text and the ordered value list. Each returned row is
            // copied field by field into a report row.
            foreach (ProdutoRptDTO l in produtoRepositorio.ComandoSql(textoComando, parametros))
            {
                var itemRetorno = new RetornoProdutoRptDTO();
                itemRetorno.codigo_Produto = l.pro_id;
                itemRetorno.descricao_Produto = l.pro_descricao;
                itemRetorno.codigo_Sub_Grupo = l.sgp_id;
                itemRetorno.nome_Sub_Grupo = l.sgp_nome;
                itemRetorno.codigo_Grupo = l.gru_id;
                itemRetorno.nome_Grupo = l.gru_nome;
                itemRetorno.codigo_Marca = l.mar_id;
                itemRetorno.nome_Marca = l.mar_nome;
                // The unit id is stored in the field named sigla_Unidade_Medida.
                itemRetorno.sigla_Unidade_Medida = l.ump_id;
                itemRetorno.descricao_Unidade_Medida = l.ump_descricao;
                itemRetorno.codigo_Interno_Produto = l.pro_codigo;
                itemRetorno.codigo_de_Barras = l.pro_ean;
                itemRetorno.codigo_Etiqueta = l.pro_codigoetiqueta;
                itemRetorno.codigo_Referencia = l.pro_referencia;
                itemRetorno.descricao_Modelo = l.pro_modelo;
                // Flags become "Sim" or "Não", and pro_ativo becomes "Ativo" or "Inativo".
                itemRetorno.produto_Mercadoria = l.pro_produto ? "Sim" : "Não";
                itemRetorno.produto_Servico = l.pro_servico ? "Sim" : "Não";
                itemRetorno.produto_Materia_Prima = l.pro_materiaprima ? "Sim" : "Não";
                itemRetorno.produto_Kit_Composicao = l.pro_kitcomposicao ? "Sim" : "Não";
                itemRetorno.produto_Ativo = l.pro_ativo ? "Ativo" : "Inativo";
                itemRetorno.observacao_Produto = l.pro_observacao;

                listaRetorno.Add(itemRetorno);
            }

            // With no matching rows, the caller still gets one default row rather than an empty
            // sequence.
            if (listaRetorno.Count() == 0)
                return RetornarSquema();
            else
                return listaRetorno.AsQueryable();

        }

        /// <summary>
        /// Returns a sequence holding a single RetornoProdutoRptDTO whose members all have default
        /// values, giving callers the row shape even when there is no data.
        /// </summary>
        public IQueryable<RetornoProdutoRptDTO> RetornarSquema()
        {
            var retorno = new List<RetornoProdutoRptDTO>();
            retorno.Add(new RetornoProdutoRptDTO());

            return retorno.AsQueryable();
        }
    }
}
