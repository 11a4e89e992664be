/*
 * Builds a customer report for one company. A dynamic list of filters becomes extra SQL conditions
 * with numbered placeholders, and their values are collected separately in listaSql. The
 * repository then runs a join of Cliente and Pessoa, and each row is mapped to a
 * RetornoClienteDTO. When no row comes back, the caller still gets a list holding one blank DTO.
 */
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.DTO.Reports;
using MelbeTro.Domain.Enuns;
using MelbeTro.Domain.Interfaces.Application.Reports;
using MelbeTro.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MelbeTro.Application.Reports
{
    public class ClienteRptAppService : IClienteRptAppService
    {
        public IQueryable<RetornoClienteDTO> Listar(int codigoEmpresa, dynamic filtros)
        {
            var repositoryClienteRpt = new RepositoryBase<ClienteDTO>(new MelbeTroContext());
            List<dynamic> listaSql = new List<dynamic>();

            string filtroSql = "";
            // Each filter item is read through its nome and model.Value members. Items with an
            // empty nome, or a nome other than "nome" or "codigo", add no condition.
            foreach (var Value in filtros)
            {
                if (!string.IsNullOrEmpty((string)Value.nome))
                {
                    switch ((string)Value.nome)
                    {
                        case "nome":
                            // Wrapping the value in % makes ilike match the text anywhere in the
                            // name, ignoring case.
                            listaSql.Add("%" + Value.model.Value + "%");
                            // The placeholder number is the index the value just got in listaSql,
                            // so the Add must come before the string is built. For example,
                            // filters nome "ana" then codigo 5 give listaSql ["%ana%", 5] and the
                            // conditions {0} and {1}.
                            filtroSql = filtroSql + " and (Pessoa.pes_nome ilike {" + (listaSql.Count - 1).ToString() + "}) ";
                            break;
                        case "codigo":
                            listaSql.Add(Value.model.Value);
                            filtroSql = filtroSql + " and (Pessoa.pes_id = {" + (listaSql.Count - 1).ToString() + "}) ";
                            break;
                        default:
                            break;
                    }
                }
            }

            // The company id is joined into the text directly, while filter values go only through
            // placeholders. Only persons whose pes_fisicajuridica is 0, 1 or 2 are listed.
            var codigo = " select Pessoa.pes_id, Pessoa.pes_nome, Pessoa.pes_fisicajuridica, Pessoa.pes_idestrangeiro, " +
                                " Cliente.cli_id, Cliente.cli_codigo, Cliente.cli_naoprotestar, " +
                                " Cliente.cli_valorlimitecredito, Cliente.cli_datainiciallimitecred, " +
                                " Cliente.cli_datafinallimitecred, Cliente.cli_observacao, Cliente.cli_regimetributariofiscal, " +
                                " Cliente.cli_ativo, Cliente.cli_vendasomenteavista " +
                           " from Cliente " +
                           " inner join Pessoa on(Pessoa.pes_id = Cliente.pes_id) " +
                           " where Pessoa.emp_id = " + codigoEmpresa.ToString() +
                           "  and (Pessoa.pes_fisicajuridica in (0, 1, 2)) " +
                          filtroSql;

            PessoaEnderecoRptAppService repositorioEndereco = new PessoaEnderecoRptAppService();
            var listaCliente = new List<RetornoClienteDTO>();
            foreach (var dto in repositoryClienteRpt.ComandoSql(codigo, listaSql))
            {
                RetornoClienteDTO retornoClienteDTO = new RetornoClienteDTO();

                retornoClienteDTO.codigo_Cliente = dto.cli_id;
                retornoClienteDTO.codigo_Interno_Cliente = dto.cli_codigo;
                retornoClienteDTO.nao_Protestar = dto.cli_naoprotestar;
                retornoClienteDTO.valor_Limite_Credito = dto.cli_valorlimitecredito;
                retornoClienteDTO.data_Inicial_Limite_Credito = dto.cli_datainiciallimitecred;
                retornoClienteDTO.data_Final_Limite_Credito = dto.cli_datafinallimitecred;
                retornoClienteDTO.observacao = dto.cli_observacao;
                retornoClienteDTO.regime_Tributario_Fiscal = dto.cli_regimetributariofiscal;
                retornoClienteDTO.venda_Somente_A_Vista = dto.cli_vendasomenteavista;
                // The boolean flag is turned into the display text "Ativo" or "Inativo".
                retornoClienteDTO.cliente_Ativo = (dto.cli_ativo ? "Ativo" : "Inativo");
                retornoClienteDTO.codigo_Pessoa = dto.pes_id;
                retornoClienteDTO.nome_Cliente = dto.pes_nome;
                // The stored number is cast to FisicaJuridica, and EnumHelper turns it into its
                // description text.
                retornoClienteDTO.fisica_Juridica = EnumHelper.retornaDescricao((FisicaJuridica)dto.pes_fisicajuridica);
                retornoClienteDTO.cliente_Estrangeiro = dto.pes_idestrangeiro;

                listaCliente.Add(retornoClienteDTO);
            }

            // An empty result is replaced by the single-row schema list rather than returned
            // empty.
            if (listaCliente.Count() == 0)
                return RetornarSquema();
            else
                return listaCliente.AsQueryable();
        }

        /// <summary>
        /// Returns one DTO with all default values, so consumers always receive at least one row
        /// with the report's shape.
        /// </summary>
        public IQueryable<RetornoClienteDTO> RetornarSquema()
        {
            return new List<RetornoClienteDTO>() {
                new RetornoClienteDTO() }.AsQueryable();
        }

    }
}
