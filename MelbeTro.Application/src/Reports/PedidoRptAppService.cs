/*
 * Builds an order report for one location from the filter entries sent by a screen. Listar turns
 * each recognised filter into an " and (...)" condition whose {n} marker is the index of its value
 * in a parameter list. It appends these conditions to a fixed select that joins orders with
 * status, seller, carrier and vehicle, and runs it through RepositoryBase.ComandoSql together with
 * that list. Each returned PedidoRptDTO row is copied into a RetornoPedidoRptDTO with formatted
 * date, time and active text. When no row comes back, RetornarSquema supplies a single row instead
 * of an empty sequence.
 */
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.DTO.Reports;
using MelbeTro.Domain.Interfaces.Application.Reports;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace MelbeTro.Application.Reports
{
    public class PedidoRptAppService : IPedidoRptAppService
    {
        /// <summary>
        /// filtros is iterated dynamically, so each entry must expose nome and model, and the shape
        /// of model depends on the filter name. codigoLocal is always applied as the first where
        /// condition, ahead of any filter condition.
        /// </summary>
        public IQueryable<RetornoPedidoRptDTO> Listar(long codigoLocal, dynamic filtros)
        {                       
            //Fábrica de qualquer Entidade.
            RepositoryBase<PedidoRptDTO> repositoryBase = new RepositoryBase<PedidoRptDTO>(new MelbeTroContext());
            // Values and conditions must stay in step: each condition's {n} is param.Count - 1
            // taken right after its value is added. Example: numeroPedido 10 followed by
            // codigoCliente with cli_id 5 gives param [10, 5] and conditions using {0} and then
            // {1}.
            List<Object> param = new List<Object>();
            string condicoesFiltro = "";

            //Laço que percorre cada filtro enviado pela tela.
            foreach (var filtro in filtros)
            {
                // Entries with a null or empty name add neither a value nor a condition.
                if (string.IsNullOrEmpty((string)filtro.nome))
                    continue;

                switch ((string)filtro.nome)
                {
                    case ("numeroPedido"):
                        // The value is added only when its double negation, evaluated at runtime
                        // on the dynamic value, is true; otherwise this filter is dropped.
                        if (!!filtro.model.Value)
                        {
                            param.Add(filtro.model.Value);
                            condicoesFiltro = condicoesFiltro + " and (Pedido.ped_numero = {" + (param.Count - 1).ToString() + "}) ";
                        }
                        break;
                    case ("codigoCliente"):
                        // With an empty Type, model is read as an object carrying cli_id;
                        // otherwise model.Value is used directly.
                        if (string.IsNullOrEmpty(filtro.model.Type))
                        {
                            param.Add(filtro.model.cli_id.Value);
                        }
                        else if (!!filtro.model.Value)
                        {
                            param.Add(filtro.model.Value);
                        }
                        else
                        {
                            break;
                        }
                        // This condition is appended only when one of the branches added a value,
                        // so {Count - 1} refers to that value.
                        condicoesFiltro = condicoesFiltro + " and (Pedido.cli_id = {" + (param.Count - 1).ToString() + "}) ";
                        break;
                    case ("codigoVendedor"):
                        // Same three-way choice as the client filter, but reading ven_id; the
                        // break in the last branch leaves both param and the conditions untouched.
                        if (string.IsNullOrEmpty(filtro.model.Type))
                        {
                            param.Add(filtro.model.ven_id.Value);
                        }
                        else if (!!filtro.model.Value)
                        {
                            param.Add(filtro.model.Value);
                        }
                        else
                        {
                            break;
                        }
                        condicoesFiltro = condicoesFiltro + " and (Pedido.ven_id = {" + (param.Count - 1).ToString() + "}) ";
                        break;
                    // Compares the whole stored inclusion value for equality with the given value,
                    // using the same placeholder numbering as the other filters.
                    case ("dataInclusao"):
                        if (!!filtro.model.Value)
                        {
                            param.Add(filtro.model.Value);
                            condicoesFiltro = condicoesFiltro + " and (Pedido.ped_datainclusao = {" + (param.Count - 1).ToString() + "}) ";
                        }
                        break;

                    // Unrecognised filter names are ignored, just like the empty names above.
                    default:
                        continue;
                }
            }

            //Montagem da SQL respectiva ao relatório e junção com as condições enviadas para o Where da SQL.
            //Os aliases presentes na seleção da SQL devem receber o mesmo nome da propriedade da classe que recebe o retorno da seleção (PedidoRptDTO).

            string sql = " select Pedido.ped_id, Pedido.loc_id, Pedido.cli_id, Pedido.ven_id, PessoaVendedor.pes_nome as nome_Vendedor, " +
                          " Pedido.ped_datainclusao, Pedido.ped_dataprevisaoentrega, " +
                          " Pedido.ped_datavalidade, Pedido.ped_observacao, Pedido.ped_responsavelpedido, " +
                          " Pedido.pes_cep, Pedido.pes_cidade, Pedido.pes_uf, Pedido.pes_bairro, Pedido.pes_nroestabelecimento, Pedido.pes_endereco, Pedido.pes_telefone, " +
                          " Pedido.ped_ativo, Pedido.ped_numero, Pedido.stp_id, StatusPedido.stp_descricao, " +
                          " Pedido.trn_id, PessoaTransportador.pes_nome as nome_Transportador, " +
                          "Pedido.trv_id, TransportadorVeiculo.trv_placa " +
                          " from Pedido " +
                          " inner join StatusPedido on(Pedido.stp_id = StatusPedido.stp_id) " +
                          " inner join Vendedor on (Pedido.ven_id = Vendedor.ven_id) " +
                          " inner join Pessoa as PessoaVendedor on(PessoaVendedor.pes_id = Vendedor.pes_id) " +
                          " left join Transportador on(Pedido.trn_id = Transportador.trn_id) " +
                          " left join Pessoa as PessoaTransportador on(PessoaTransportador.pes_id = Transportador.pes_id) " +
                          " left join TransportadorVeiculo on(Pedido.trv_id = TransportadorVeiculo.trv_id) " +
                          " where Pedido.loc_id = " + codigoLocal.ToString() + " " + condicoesFiltro; 

            List<RetornoPedidoRptDTO> consulta = new List<RetornoPedidoRptDTO>();
            var resultado = repositoryBase.ComandoSql(sql, param);
            // Each row is cast to PedidoRptDTO, and its fields are copied one by one into the
            // output shape with renamed properties.
            foreach(PedidoRptDTO valor in resultado)
            {
                RetornoPedidoRptDTO myFactory = new RetornoPedidoRptDTO();
                myFactory.codigo_Pedido = valor.ped_id; 
                myFactory.codigo_Local = valor.loc_id;
                myFactory.codigo_Cliente = valor.cli_id; 
                myFactory.codigo_Vendedor = valor.ven_id;
                myFactory.nome_Vendedor = valor.nome_Vendedor;
                // Date and time of inclusion are split into two strings taken from the same value,
                // each formatted with the current culture's short pattern.
                myFactory.data_Inclusao = valor.ped_datainclusao.ToShortDateString();
                myFactory.hora_Inclusao = valor.ped_datainclusao.ToShortTimeString();
                myFactory.data_Previsao_Entrega = valor.ped_dataprevisaoentrega;
                myFactory.data_Validade = valor.ped_datavalidade;
                myFactory.observacao = valor.ped_observacao;
                myFactory.responsavel_Pedido = valor.ped_responsavelpedido;
                myFactory.numero_Cep = valor.pes_cep;
                myFactory.nome_Cidade = valor.pes_cidade;
                myFactory.sigla_Estado = valor.pes_uf;
                myFactory.descricao_Bairro = valor.pes_bairro;
                myFactory.numero_Estabelecimento = valor.pes_nroestabelecimento;
                myFactory.descricao_Endereco = valor.pes_endereco;
                myFactory.numero_Telefone = valor.pes_telefone;
                myFactory.codigo_Status_Pedido = valor.stp_id; 
                myFactory.descricao_Status_Pedido = valor.stp_descricao; 
                myFactory.codigo_Transportador = valor.trn_id;
                myFactory.nome_Transportador = valor.nome_Transportador;
                myFactory.codigo_Transportador_Veiculo = valor.trv_id; 
                myFactory.placa_Veiculo_Transportador = valor.trv_placa;
                // Any value other than true gives "Inativo".
                myFactory.pedido_Ativo = valor.ped_ativo == true ? "Ativo" : "Inativo";
                myFactory.numero_Pedido = valor.ped_numero;

                consulta.Add(myFactory);
            }

            // An empty result is replaced by one freshly constructed row, so Listar never returns
            // an empty sequence.
            if (consulta.Count() == 0)
            {
                return RetornarSquema();
            }

            return consulta.AsQueryable();
        }

        /// <summary>
        /// Returns a one-element queryable holding a newly constructed RetornoPedidoRptDTO with
        /// none of its properties assigned here.
        /// </summary>
        public IQueryable<RetornoPedidoRptDTO> RetornarSquema()
        {
            List<RetornoPedidoRptDTO> lista = new List<RetornoPedidoRptDTO>();
            RetornoPedidoRptDTO myFactory = new RetornoPedidoRptDTO();
            lista.Add(myFactory);

            return lista.AsQueryable(); 
        }
    }
}
