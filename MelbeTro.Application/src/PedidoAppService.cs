/*
 * Reads and writes pedido data for the application layer. The listing, counting and grouping
 * methods build SQL text and run it through RepositoryBase<T>.ComandoSql or ComandoSqlPaginacao,
 * where each {n} refers to position n of the parameter list passed with it, so the order of the
 * Add calls is part of the query. The write methods load entities through typed repositories,
 * change them with Set methods, and persist with Commit, or with Salvar in the two
 * EditarSituacaoPedidoAposEmissaoNfe overloads. Most methods open a fresh MelbeTroContext per
 * repository and commit each stage separately. ListarPedido and TotalRegistros build the same
 * filter so that a page and its total agree.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.ValueObjects;
using MelbeTro.Data.Context;
using MelbeTro.Domain.DTO.PdvSincro;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Domain.Enuns;
using MelbeTro.Domain.DTO;
using MelbeTro.Helpers;

namespace MelbeTro.Application
{
    /// <summary>
    /// Implements the IPedidoAppService operations and overrides DownloadDados from
    /// EntidadeDownloadAppService for the sync download; apart from _contexto, an instance holds no
    /// state between calls.
    /// </summary>
    public class PedidoAppService : EntidadeDownloadAppService, IPedidoAppService
    {
        /// <summary>
        /// Shared context used only by the two EditarSituacaoPedidoAposEmissaoNfe overloads, so
        /// their pedido, item and status repositories work on one context; every other method
        /// builds its own MelbeTroContext instances and ignores this one.
        /// </summary>
        private MelbeTroContext _contexto;

        /// <summary>
        /// A caller may pass its own MelbeTroContext so that the NFe status updates run on it; when
        /// nothing or null is passed, the service creates a fresh context here.
        /// </summary>
        public PedidoAppService(MelbeTroContext contexto = null)
        {
            _contexto = contexto == null ? new MelbeTroContext() : contexto;
        }

        /// <summary>
        /// Returns one page of the empresa's pedidos within the inclusion date range, each with its
        /// payment forms attached. Filters are appended to the base SQL in a fixed order (status,
        /// active flag, free text, additional filters), and TotalRegistros must stay identical to
        /// them. Placeholders {0} to {2} are always bound; {3} and {4} exist only when filtro is
        /// given.
        /// </summary>
        public IQueryable<ListaPedidoDTO> ListarPedido(int codigoEmpresa, long codigoLocal, DateTime? dataInicial = null, DateTime? dataFinal = null, string status = null, string ativoPedido = null, string filtro = null, int pagina = 0, int nroRegistros = 0, string ordem = null, string filtroAdicional = "")
        {
            List<ListaPedidoDTO> pedidos = new List<ListaPedidoDTO>();

            // These positions are fixed by the order of the Add calls: {0} empresa, {1}
            // dataInicial, {2} dataFinal. The filtro patterns are appended later as positions 3
            // and 4.
            List<object> parametrosSql = new List<object>();
            parametrosSql.Add(codigoEmpresa);
            parametrosSql.Add(dataInicial);
            parametrosSql.Add(dataFinal);

            // This repository runs on its own new context, not on _contexto.
            var repo = new RepositoryBase<ListaPedidoDTO>(new MelbeTroContext());

            // Doubled braces in the interpolated string leave {0}, {1} and {2} as literal
            // placeholders for the repository. ped_valortotal adds each item's total, freight,
            // other expenses, insurance, pdi_valoricmsst and pdi_valoripi, with coalesce turning
            // nulls into 0; an item with total 100, freight 10 and null IPI contributes 110. For a
            // transfer (loc_id_transferencia set), pej_cnpj comes from the destination Local
            // instead of the client's pessoajuridica. The date test casts to date, so both ends
            // count as whole days.
            string sql = $@"select pedido.*,localTransferencia.loc_descricao, pessoa.pes_id, pessoa.pes_nome,pessoa.pes_fisicajuridica, statuspedido.*,pessoafisica.pef_cpf, case when pedido.loc_id_transferencia is not null then localTransferencia.loc_cnpj else pessoajuridica.pej_cnpj end as pej_cnpj,
                           pessoa.pes_cliente, pessoa.pes_fornecedor, pessoa.pes_vendedor, pessoa.pes_transportador, pessoa.pes_funcionario, pessoa.pes_motorista, 
                           vendedor.ven_id,(select count (PedidoItem.pdi_id) from PedidoItem where Pedido.ped_id = PedidoItem.ped_id) as pdi_qtditem,
                           (select sum (coalesce(PedidoItem.pdi_valortotal,0) + coalesce(PedidoItem.pdi_valorfrete,0) + coalesce(PedidoItem.pdi_valoroutrasdespesas,0) + coalesce(PedidoItem.pdi_valorseguro,0) + coalesce(PedidoItem.pdi_valoricmsst,0) + coalesce(PedidoItem.pdi_valoripi,0)) from PedidoItem where Pedido.ped_id = PedidoItem.ped_id) as ped_valortotal, 
                           (select pessoa.pes_nome
                           from vendedor 
                           left join pessoa on(pessoa.pes_id = vendedor.pes_id)
                           where pedido.ven_id = vendedor.ven_id) as ven_nome
                           from pedido 
                           inner join Local on (Pedido.loc_id = Local.loc_id)
                           left outer join statuspedido on(statuspedido.stp_id = pedido.stp_id)
                           left join cliente on(cliente.cli_id = pedido.cli_id)
                           left join pessoa on(pessoa.pes_id = cliente.pes_id)
                           left join vendedor on(vendedor.ven_id = pedido.ven_id)
                           left join pessoafisica on(pessoafisica.pes_id = cliente.pes_id)
                           left join pessoajuridica on(pessoajuridica.pes_id = cliente.pes_id)
                           left join Local localTransferencia on (localTransferencia.loc_id = pedido.loc_id_transferencia)
                           where Local.emp_id = {{0}} and cast(pedido.ped_datainclusao as date) between {{1}} and {{2}} ";

            // status is a comma-separated list. Each non-empty piece goes through
            // TextoHelper.RetornaNumeros and is appended with a trailing comma, which the
            // Substring below drops; results "1" and "3" give "1,3," and then in(1,3). A value
            // made only of commas leaves stpIds null, so that Substring call throws.
            if (!string.IsNullOrEmpty(status))
            {
                string stpIds = null;

                foreach (string stpId in status.Split(','))
                {
                    if (!string.IsNullOrEmpty(stpId))
                    {
                        stpIds = stpIds + MelbeTro.Helpers.TextoHelper.RetornaNumeros(stpId) + ",";
                    }
                }

                sql = sql + $"and pedido.stp_id in({stpIds.Substring(0, stpIds.Length - 1)})";
            }

            // Without a status list, the query is limited to stp_id 0 instead of being left
            // unfiltered. A call with no status therefore returns only pedidos whose stp_id is 0.
            if (string.IsNullOrEmpty(status))
            {
                sql += $"and pedido.stp_id in(0)";
            }

            // With no ativoPedido value, only pedidos with ped_ativo true are listed.
            if (string.IsNullOrEmpty(ativoPedido))
            {
                sql += $"and pedido.ped_ativo in(true)";
            }

            if (!string.IsNullOrEmpty(ativoPedido))
            {
                string pedidoAtivo = null;

                foreach (string pedidoAtiv in ativoPedido.Split(','))
                {
                    if (!string.IsNullOrEmpty(pedidoAtiv))
                    {
                        // Each piece becomes an Int32 and then a bool, so 0 gives False and any
                        // other number gives True. bool.ToString writes "True" or "False", which
                        // the SQL reads as boolean literals; a list "1,0" therefore ends as
                        // in(True,False) and matches both states.
                        pedidoAtivo = pedidoAtivo + Convert.ToBoolean(Convert.ToInt32(MelbeTro.Helpers.TextoHelper.RetornaNumeros(pedidoAtiv))) + ",";
                    }
                }
                sql = sql + $"and pedido.ped_ativo in({pedidoAtivo.Substring(0, pedidoAtivo.Length - 1)})";
            }

            if (!string.IsNullOrEmpty(filtro))
            {
                // Parameter 3 is the RetornaNumeros result plus a trailing %, a prefix match used
                // only on CPF and CNPJ. When that result is empty the parameter is "", which ilike
                // matches only against empty values. Parameter 4 wraps the whole text in % for
                // substring matches on number, names and nickname. Both Adds must come after the
                // three fixed parameters for these positions to hold.
                parametrosSql.Add((!string.IsNullOrEmpty(MelbeTro.Helpers.TextoHelper.RetornaNumeros(filtro)) ? MelbeTro.Helpers.TextoHelper.RetornaNumeros(filtro) + "%" : ""));
                parametrosSql.Add("%" + filtro + "%");

                // This condition opens a parenthesis that only the seller subquery appended in the
                // next statement closes, so the two appends must stay together. The cli_codigo
                // comparison is written as a numeric literal from Convert.ToInt64 of the
                // RetornaNumeros result; a result of "12" gives cli_codigo = 12.
                sql = sql + $@" and ( cast(Pedido.ped_numero as text) ilike {{4}} or pessoa.pes_nome ilike {{4}} or pessoafisica.pef_cpf ilike {{3}} 
                        or pessoajuridica.pej_cnpj ilike {{3}} or pessoajuridica.pej_nomefantasia ilike {{4}} or pessoafisica.pef_apelido ilike {{4}} 
                        or Cliente.cli_codigo = " + Convert.ToInt64(MelbeTro.Helpers.TextoHelper.RetornaNumeros(filtro)).ToString();
                // Matches the seller's name through a correlated subquery limited to a Vendedor of
                // the same Local as the pedido.
                sql += $" or (select Pessoa.pes_nome from Vendedor, Pessoa where Vendedor.loc_id = Pedido.loc_id and Vendedor.ven_id = Pedido.ven_id and Pessoa.pes_id = Vendedor.pes_id) ilike {{4}})";
            }

            // FuncoesFiltrosAdicionaisAppService turns the additional-filter text into SQL, which
            // is appended as is after all other conditions.
            if (!string.IsNullOrEmpty(filtroAdicional))
            {
                FuncoesFiltrosAdicionaisAppService funcoes = new FuncoesFiltrosAdicionaisAppService();
                sql += funcoes.MontarCondicaoFiltrosAdicionais(filtroAdicional);
            }

            // ComandoSqlPaginacao applies pagina, nroRegistros and the ordem text. Only
            // result.dados is used here; the caller gets the total from TotalRegistros.
            var result = repo.ComandoSqlPaginacao(sql, parametrosSql, pagina, nroRegistros, ordem);

            // For each pedido on the page, a separate query on a new context loads its
            // PedidoFormaPgto rows with the payment form and condition descriptions. A page of n
            // pedidos therefore runs n extra queries.
            foreach (ListaPedidoDTO pedido in result.dados)
            {
                ListaPedidoDTO p = pedido;
                p.formaPgto = new List<PedidoFormaPgtoDTO>();

                var repoPedidoFormaPgto = new RepositoryBase<PedidoFormaPgtoDTO>(new MelbeTroContext());

                string sqlFormaPgto = $@" select  PedidoFormaPgto.pfp_id, PedidoFormaPgto.ped_id,PedidoFormaPgto.fpg_id,PedidoFormaPgto.cpg_id,PedidoFormaPgto.pfp_valor, FormaPagamento.fpg_descricao, CondicaoPagamento.cpg_descricao, FormaPagamento.fpg_tipopagamento
                             from PedidoFormaPgto 
                             left join FormaPagamento on (FormaPagamento.fpg_id = PedidoFormaPgto.fpg_id)
                             left join CondicaoPagamento on (CondicaoPagamento.cpg_id = PedidoFormaPgto.cpg_id) 
                             where PedidoFormaPgto.ped_id = " + p.ped_id;

                var resultFormaPgto = repoPedidoFormaPgto.ComandoSql(sqlFormaPgto);

                foreach (var formapgto in resultFormaPgto)
                {
                    p.formaPgto.Add(formapgto);
                }
                pedidos.Add(p);
           }

            // The page is already in memory, so AsQueryable only wraps the list; any further LINQ
            // on the result runs in memory, not in the database.
            return pedidos.AsQueryable();
        }

        /// <summary>
        /// Counts the pedidos that ListarPedido would list across all pages. The base joins,
        /// parameter positions and filter appends mirror ListarPedido, and a change to one filter
        /// must be made in both places or the paging total will disagree with the rows.
        /// </summary>
        public int TotalRegistros(int codigoEmpresa, long codigoLocal, DateTime? dataInicial = null, DateTime? dataFinal = null, string status = null, string ativoPedido = null, string filtro = null, string filtroAdicional = "")
        {
            List<object> parametrosSql = new List<object>();
            parametrosSql.Add(codigoEmpresa);
            parametrosSql.Add(dataInicial);
            parametrosSql.Add(dataFinal);

            var repo = new RepositoryBase<NroRegistrosDTO>(new MelbeTroContext());

            // count(distinct ped_id) counts each pedido once, however many rows the joins produce.
            // The left joins supply the tables named by the filter conditions appended below, such
            // as pessoa, pessoafisica, pessoajuridica and Cliente.
            string sql = $@"SELECT count(distinct pedido.ped_id) as TotalRegistros from pedido
                           inner join local on (pedido.loc_id = local.loc_id)
                           left outer join statuspedido on(statuspedido.stp_id = pedido.stp_id)
                           left join cliente on(cliente.cli_id = pedido.cli_id)
                           left join pessoa on(pessoa.pes_id = cliente.pes_id)
                           left join vendedor on(vendedor.ven_id = pedido.ven_id)
                           left join pessoafisica on(pessoafisica.pes_id = cliente.pes_id)
                           left join pessoajuridica on(pessoajuridica.pes_id = cliente.pes_id)
                           left join Local localTransferencia on (localTransferencia.loc_id = pedido.loc_id_transferencia)

                           where Local.emp_id = {{0}} and cast(pedido.ped_datainclusao as date) between {{1}} and {{2}} ";

            // Same status rule as ListarPedido: the digits of each piece are joined into an in()
            // list, and stp_id 0 is used when status is empty.
            if (!string.IsNullOrEmpty(status))
            {
                string stpIds = null;

                foreach (string stpId in status.Split(','))
                {
                    if (!string.IsNullOrEmpty(stpId))
                    {
                        stpIds = stpIds + MelbeTro.Helpers.TextoHelper.RetornaNumeros(stpId) + ",";
                    }
                }

                sql = sql + $"and pedido.stp_id in({stpIds.Substring(0, stpIds.Length - 1)})";
            }

            if (string.IsNullOrEmpty(status))
            {
                sql += $"and pedido.stp_id in(0)";
            }

            // Same active-flag rule as ListarPedido: true only by default, otherwise the listed
            // 0/1 values read as booleans.
            if (string.IsNullOrEmpty(ativoPedido))
            {
                sql += $"and pedido.ped_ativo in(true)";
            }

            if (!string.IsNullOrEmpty(ativoPedido))
            {
                string pedidoAtivo = null;

                foreach (string pedidoAtiv in ativoPedido.Split(','))
                {
                    if (!string.IsNullOrEmpty(pedidoAtiv))
                    {
                        pedidoAtivo = pedidoAtivo + Convert.ToBoolean(Convert.ToInt32(MelbeTro.Helpers.TextoHelper.RetornaNumeros(pedidoAtiv))) + ",";
                    }
                }
                sql = sql + $"and pedido.ped_ativo in({pedidoAtivo.Substring(0, pedidoAtivo.Length - 1)})";
            }           

            // Parameters 3 and 4 and the literal cli_codigo comparison are built exactly as in
            // ListarPedido.
            if (!string.IsNullOrEmpty(filtro))
            {
                parametrosSql.Add((!string.IsNullOrEmpty(MelbeTro.Helpers.TextoHelper.RetornaNumeros(filtro)) ? MelbeTro.Helpers.TextoHelper.RetornaNumeros(filtro) + "%" : ""));
                parametrosSql.Add("%" + filtro + "%");

                sql = sql + $@" and ( cast(Pedido.ped_numero as text) ilike {{4}} or pessoa.pes_nome ilike {{4}} or pessoafisica.pef_cpf ilike {{3}} 
                        or pessoajuridica.pej_cnpj ilike {{3}} or pessoajuridica.pej_nomefantasia ilike {{4}} or pessoafisica.pef_apelido ilike {{4}} 
                        or Cliente.cli_codigo = " + Convert.ToInt64(MelbeTro.Helpers.TextoHelper.RetornaNumeros(filtro)).ToString();
                sql += $" or (select Pessoa.pes_nome from Vendedor, Pessoa where Vendedor.loc_id = Pedido.loc_id and Vendedor.ven_id = Pedido.ven_id and Pessoa.pes_id = Vendedor.pes_id) ilike {{4}})";
            }

            if (!string.IsNullOrEmpty(filtroAdicional))
            {
                FuncoesFiltrosAdicionaisAppService funcoes = new FuncoesFiltrosAdicionaisAppService();
                sql += funcoes.MontarCondicaoFiltrosAdicionais(filtroAdicional);
            }

            var result = repo.ComandoSql(sql, parametrosSql);

            // A count query always yields one row, so First finds it; TotalRegistros is the column
            // alias mapped onto NroRegistrosDTO.
            return result.First().TotalRegistros;
        }

        /// <summary>
        /// Builds pedidos grouped by status: one StatusPedidoDTO per active status of the empresa,
        /// ordered by stp_statusanterior, each holding the pedidos of codigoLocal in that status.
        /// Unlike ListarPedido, the filter here is on pedido.loc_id, and the empresa is used only
        /// to pick the statuses. One pedido query runs per status.
        /// </summary>
        public IEnumerable<StatusPedidoDTO> ListarPedidosStatus(int codigoEmpresa, long codigoLocal, DateTime? dataInicial = null, DateTime? dataFinal = null, string ativoPedido = null, string filtro = null)
        {
            // Positions differ from ListarPedido: {0} dataInicial, {1} dataFinal, {2} empresa and
            // {3} local; with filtro, {4} is the prefix pattern and {5} the substring pattern. The
            // status query uses only {2} from this same list.
            List<object> parametrosSql = new List<object>();
            parametrosSql.Add(dataInicial);
            parametrosSql.Add(dataFinal);
            parametrosSql.Add(codigoEmpresa);
            parametrosSql.Add(codigoLocal);
            var repoStatus = new RepositoryBase<StatusPedidoDTO>(new MelbeTroContext());

            string sqlstatus = "select * from statuspedido where statuspedido.stp_ativo = true and statuspedido.emp_id = {2} order by statuspedido.stp_statusanterior";

            List<StatusPedidoDTO> statusPedidos = new List<StatusPedidoDTO>();

            foreach (var status in repoStatus.ComandoSql(sqlstatus, parametrosSql))
            {
                // The current status's stp_id is concatenated into the text, while the local is
                // bound as {3}. ped_valortotal is summed the same way as in ListarPedido.
                string sql = $@"select localTransferencia.loc_descricao, pedido.ped_id, pedido.ped_numero, pedido.loc_id, pedido.cli_id, pedido.ven_id, pedido.ped_datainclusao, pedido.ped_modalidadefrete,
                                    pessoa.pes_id, pessoa.pes_nome, pessoa.emp_id, pessoa.pes_fisicajuridica, pessoa.pes_datainclusao, pessoa.pes_ativo, pessoa.pes_dataalteracao, 
                                    pessoa.pes_cliente, pessoa.pes_fornecedor, pessoa.pes_vendedor, pessoa.pes_transportador, pessoa.pes_funcionario, pessoa.pes_motorista,
                                    pedido.pes_cidade, pedido.pes_cep, pessoafisica.pef_cpf, case when pedido.loc_id_transferencia is not null then localTransferencia.loc_cnpj else pessoajuridica.pej_cnpj end as pej_cnpj, 
                                    pedido.pes_uf, pedido.pes_nroestabelecimento, pedido.pes_endereco, pedido.pes_bairro, pedido.pes_telefone, pedido.ped_ativo, pedido.stp_id, 
                                    (select sum(coalesce(PedidoItem.pdi_valortotal,0) + coalesce(PedidoItem.pdi_valorfrete,0) + coalesce(PedidoItem.pdi_valoroutrasdespesas,0) + coalesce(PedidoItem.pdi_valorseguro,0) + coalesce(PedidoItem.pdi_valoricmsst,0) + coalesce(PedidoItem.pdi_valoripi,0)) from PedidoItem where Pedido.ped_id = PedidoItem.ped_id) as ped_valortotal 
                                    from pedido 
                                    left join cliente on(cliente.cli_id = pedido.cli_id)
                                    left join pessoa on(pessoa.pes_id = cliente.pes_id)
                                    left join pessoafisica on(pessoafisica.pes_id = cliente.pes_id)
                                    left join pessoajuridica on(pessoajuridica.pes_id = cliente.pes_id)
                                    left join Local localTransferencia on (localTransferencia.loc_id = pedido.loc_id_transferencia)
                                    where pedido.stp_id = " + status.stp_id.ToString() + " and pedido.loc_id = {3}";

                // Dates are optional here. With both dates the range covers whole days
                // inclusively; with only dataInicial it covers that single day; with only
                // dataFinal, or neither, the date is not filtered.
                if (dataInicial != null && dataFinal != null)
                {
                    sql = sql + " and cast(pedido.ped_datainclusao as date) between {0} and {1} ";
                }
                else if (dataInicial != null)
                {
                    sql = sql + " and cast(pedido.ped_datainclusao as date) = {0} ";
                }

                if (string.IsNullOrEmpty(ativoPedido))
                {
                    sql += $" and pedido.ped_ativo in(true)";
                }

                if (!string.IsNullOrEmpty(ativoPedido))
                {

                    string pedidoAtivo = null;

                    foreach (string pedidoAtiv in ativoPedido.Split(','))
                    {
                        if (!string.IsNullOrEmpty(pedidoAtiv))
                        {
                            pedidoAtivo = pedidoAtivo + Convert.ToBoolean(Convert.ToInt32(MelbeTro.Helpers.TextoHelper.RetornaNumeros(pedidoAtiv))) + ",";
                        }
                    }

                    sql = sql + " and pedido.ped_ativo in(" + pedidoAtivo.Substring(0, pedidoAtivo.Length - 1) + ")";
                }

                if (!string.IsNullOrEmpty(filtro))
                {
                    // This list lives outside the status loop, so with filtro it grows by two
                    // entries per status. {4} and {5} keep pointing at the first pair, and because
                    // every pair holds the same values, each status query still gets the right
                    // patterns.
                    parametrosSql.Add((!string.IsNullOrEmpty(MelbeTro.Helpers.TextoHelper.RetornaNumeros(filtro)) ? MelbeTro.Helpers.TextoHelper.RetornaNumeros(filtro) + "%" : ""));
                    parametrosSql.Add("%" + filtro + "%");

                    sql = sql + $@" and (cast(Pedido.ped_numero as text) ilike {{5}} or pessoa.pes_nome ilike {{5}} or pessoafisica.pef_cpf ilike {{4}} 
                                    or pessoajuridica.pej_cnpj ilike {{4}} or pessoajuridica.pej_nomefantasia ilike {{5}} or pessoafisica.pef_apelido ilike {{5}} 
                                    or Cliente.cli_codigo = " + Convert.ToInt64(MelbeTro.Helpers.TextoHelper.RetornaNumeros(filtro)).ToString();
                    sql += $" or (select Pessoa.pes_nome from Vendedor, Pessoa where Vendedor.loc_id = Pedido.loc_id and Vendedor.ven_id = Pedido.ven_id and Pessoa.pes_id = Vendedor.pes_id) ilike {{5}})";
                }

                // Ordering by the boolean column puts inactive pedidos (false) before active ones
                // (true).
                sql += $" order by pedido.ped_ativo";

                var repo = new RepositoryBase<ListaPedidoDTO>(new MelbeTroContext());
                var pedidos = repo.ComandoSql(sql, parametrosSql);

                // A new DTO is filled from the status row field by field, and its Pedidos
                // collection then receives copies of the rows found for this status.
                var s = new StatusPedidoDTO();
                s.emp_id = status.emp_id;
                s.stp_ativo = status.stp_ativo;
                s.stp_corstatus = status.stp_corstatus;
                s.stp_descricao = status.stp_descricao;
                s.stp_id = status.stp_id;
                s.stp_pedidocancelado = status.stp_pedidocancelado;
                s.stp_pedidoconcluido = status.stp_pedidoconcluido;
                s.stp_permiteeditarpedido = status.stp_permiteeditarpedido;
                s.stp_permiteemissaonf = status.stp_permiteemissaonf;
                s.stp_statusanterior = status.stp_statusanterior;

                foreach (ListaPedidoDTO ped in pedidos)
                {
                    ListaPedidoDTO p = new ListaPedidoDTO();
                    p.cli_id = ped.cli_id;
                    p.emp_id = ped.emp_id;
                    p.loc_id = ped.loc_id;
                    p.ped_numero = ped.ped_numero;
                    p.ped_datainclusao = ped.ped_datainclusao;
                    p.peh_datahora = ped.peh_datahora;
                    p.ped_dataprevisaoentrega = ped.ped_dataprevisaoentrega;
                    p.ped_datavalidade = ped.ped_datavalidade;
                    p.ped_id = ped.ped_id;
                    p.ven_id = ped.ven_id;
                    p.peh_id = ped.peh_id;
                    p.usu_id = ped.usu_id;
                    p.peh_observacao = ped.peh_observacao;
                    p.pes_id = ped.pes_id;
                    p.pes_nome = ped.pes_nome;
                    p.pes_cidade = ped.pes_cidade;
                    p.pes_cep = ped.pes_cep;
                    p.pes_uf = ped.pes_uf;
                    p.pes_nroestabelecimento = ped.pes_nroestabelecimento;
                    p.pes_endereco = ped.pes_endereco;
                    p.pes_bairro = ped.pes_bairro;
                    p.pes_telefone = ped.pes_telefone;
                    p.ped_valortotal = ped.ped_valortotal;
                    p.ped_ativo = ped.ped_ativo;
                    p.pes_fisicajuridica = ped.pes_fisicajuridica;
                    p.pes_datainclusao = ped.pes_datainclusao;
                    p.pes_dataalteracao = ped.pes_dataalteracao;
                    p.loc_id_transferencia = ped.loc_id_transferencia;
                    p.loc_descricao = ped.loc_descricao;
                    p.ope_id = ped.ope_id;
                    p.ped_precoutilizado = ped.ped_precoutilizado;
                    p.ped_modalidadefrete = ped.ped_modalidadefrete;
                    p.pef_cpf = ped.pef_cpf;
                    p.pej_cnpj = ped.pej_cnpj;
                    p.stp_id = ped.stp_id;
                    // Each copied pedido carries the concluded flag of the status it is grouped
                    // under, taken from s rather than from the pedido row.
                    p.stp_pedidoconcluido = s.stp_pedidoconcluido;
                    s.Pedidos.Add(p);
                }

                // A status with no pedidos is still added to the result, with nothing added to its
                // Pedidos.
                statusPedidos.Add(s);
            }

            return statusPedidos;
        }

        /// <summary>
        /// Loads one pedido by ped_id with its items, the grade attributes of items that have a
        /// prg_id, and its payment forms. The item and payment SQL are built once and run again for
        /// each pedido row the main query returns.
        /// </summary>
        public IEnumerable<PedidoDTO> ListaPedido(long codigoLocal, long codigoPedido)
        {

            var repo = new RepositoryBase<PedidoDTO>(new MelbeTroContext());

           // The vendor and transporter names come from correlated subqueries that read the joined
           // Vendedor and Transportador rows; they are null when the pedido has no ven_id or
           // trn_id. For a transfer pedido, pej_cnpj is the destination Local's CNPJ.
           string sql = $@" select pedido.*, localTransferencia.loc_descricao, pessoa.pes_id ,pessoa.pes_nome as pes_nomecliente,pessoafisica.pef_cpf, case when pedido.loc_id_transferencia is not null then localTransferencia.loc_cnpj else pessoajuridica.pej_cnpj end as pej_cnpj, TransportadorVeiculo.trv_placa, vendedor.pes_id as pes_idvendedor,
                         (select Pessoa.pes_nome from Pessoa where Pedido.ven_id = Vendedor.ven_id and Vendedor.pes_id = Pessoa.pes_id) as pes_nomevendedor, Transportador.pes_id as pes_idtransportador, 
                         (select Pessoa.pes_nome from Pessoa where Pedido.trn_id = Transportador.trn_id and Transportador.pes_id = Pessoa.pes_id) as pes_nometransportador 
                         from pedido 
                         left join vendedor on (vendedor.ven_id = pedido.ven_id)
                         left join cliente on (cliente.cli_id = pedido.cli_id) 
                         left join Transportador on (Transportador.trn_id = pedido.trn_id) 
                         left join TransportadorVeiculo on (TransportadorVeiculo.trv_id = Pedido.trv_id) 
                         left join pessoa on (pessoa.pes_id = cliente.pes_id) 
                         left join pessoafisica on (pessoafisica.pes_id = cliente.pes_id) 
                         left join pessoajuridica on (pessoajuridica.pes_id = cliente.pes_id) 
                         left join Local localTransferencia on (localTransferencia.loc_id = pedido.loc_id_transferencia)
                         where Pedido.ped_id = {codigoPedido.ToString()}";

            List<PedidoDTO> pedidos = new List<PedidoDTO>();


            var PedidoItemRepository = new RepositoryBase<PedidoItemDTO>(new MelbeTroContext());
            // Items come with product description, code, the EAN of both product and grade, and
            // the unit with its decimal places. The inner joins on Produto and UnidadeMedida drop
            // any item whose product or unit row is missing.
            string sqlItens = $@" select PedidoItem.pdi_id, PedidoItem.ped_id, Produto.pro_descricao, Produto.pro_codigo,Produto.pro_ean,ProdutoGrade.prg_ean, Produto.ump_id, PedidoItem.pro_id, PedidoItem.prg_id,
                             PedidoItem.pdi_basecalculoipi, PedidoItem.pdi_valoripi, PedidoItem.pdi_percentualipi, PedidoItem.pdi_basecalculoicms, PedidoItem.pdi_valoricms, PedidoItem.pdi_percentualicms, PedidoItem.pdi_basecalculoicmsst, PedidoItem.pdi_valoricmsst, PedidoItem.pdi_percentualicmsst, 
                             PedidoItem.pdi_quantidade, UnidadeMedida.ump_casasdecimais, PedidoItem.pdi_valorunitario, PedidoItem.pdi_valortotal, PedidoItem.pdi_valoracrescimo, PedidoItem.pdi_valordesconto, PedidoItem.pdi_valorfrete, PedidoItem.pdi_valoroutrasdespesas
                             from PedidoItem 
                             inner join Produto on (Produto.pro_id = PedidoItem.pro_id)
                             inner join UnidadeMedida on (Produto.ump_id = UnidadeMedida.ump_id) 
                             left join ProdutoGrade on (PedidoItem.prg_id = ProdutoGrade.prg_id)
                             where PedidoItem.ped_id =" + codigoPedido.ToString();

            var PedidoFormaPgtoRepository = new RepositoryBase<PedidoFormaPgtoDTO>(new MelbeTroContext());
            string sqlPgto = $@" select  PedidoFormaPgto.pfp_id, PedidoFormaPgto.ped_id,PedidoFormaPgto.fpg_id,PedidoFormaPgto.cpg_id,PedidoFormaPgto.pfp_valor, FormaPagamento.fpg_descricao, CondicaoPagamento.cpg_descricao
                             from PedidoFormaPgto 
                             left join FormaPagamento on (FormaPagamento.fpg_id = PedidoFormaPgto.fpg_id)
                             left join CondicaoPagamento on (CondicaoPagamento.cpg_id = PedidoFormaPgto.cpg_id) 
                             where PedidoFormaPgto.ped_id = " + codigoPedido.ToString();


            // Each pedido row gets its item rows. Items with a prg_id also get atributos, the
            // ModalidadeGrade entries linked to that grade through produto_modalidadegrade, and
            // the continue keeps such an item from being added a second time below.
            foreach (PedidoDTO pedido in repo.ComandoSql(sql))
            {
                foreach(PedidoItemDTO itensPedido in PedidoItemRepository.ComandoSql(sqlItens))
                {
                    if(itensPedido.prg_id != null)
                    {
                        itensPedido.atributos = new List<AtributosGradeProdutoDTO>();
                        var ModalidadeGradeRepository = new RepositoryBase<AtributosGradeProdutoDTO>(new MelbeTroContext());
                        // One attribute query runs per graded item, each on its own context, and
                        // only mgp_id and mgp_descricao are copied into new DTOs.
                        string sqlModalidadeGrade = @"select ModalidadeGrade.mgp_id,ModalidadeGrade.mgp_descricao from ModalidadeGrade inner join produto_modalidadegrade on(ModalidadeGrade.mgp_id = produto_modalidadegrade.mgp_id) where produto_modalidadegrade.prg_id =" + itensPedido.prg_id;
                        foreach (AtributosGradeProdutoDTO atributo in ModalidadeGradeRepository.ComandoSql(sqlModalidadeGrade).ToList())
                        {
                            AtributosGradeProdutoDTO a = new AtributosGradeProdutoDTO();
                            a.mgp_id = atributo.mgp_id;
                            a.mgp_descricao = atributo.mgp_descricao;
                            itensPedido.atributos.Add(a);
                        }


                        pedido.PedidoItem.Add(itensPedido);
                        continue;

                    }
                    pedido.PedidoItem.Add(itensPedido);
                }
                // Payment rows carry the form and condition descriptions; unlike the ListarPedido
                // query, this select does not include fpg_tipopagamento.
                foreach(PedidoFormaPgtoDTO formaPgto in PedidoFormaPgtoRepository.ComandoSql(sqlPgto))
                {
                    pedido.PedidoFormaPgto.Add(formaPgto);
                }
                pedidos.Add(pedido);
            }

            return pedidos;

        }


        /// <summary>
        /// Counts one local's pedidos per ped_datainclusao value. The range compares the stored
        /// values without casting to date, and the grouping uses the full value too. If the column
        /// keeps the time of day, pedidos saved at different times of the same day fall into
        /// separate groups, and a dataFinal at midnight leaves out the rest of that day.
        /// </summary>
        public IEnumerable<PedidoEvolucaoDTO> ListarEvolucaoPedidos(long codigoLocal, DateTime? dataInicial = null, DateTime? dataFinal = null)
        {
            
            var repo = new RepositoryBase<PedidoEvolucaoDTO>(new MelbeTroContext());
            string sql = $@"select pedido.ped_datainclusao, count(pedido.ped_id) as totalPedidos 
                         from pedido where pedido.ped_datainclusao between {{0}} and {{1}} and pedido.loc_id = {{2}}
                         group by pedido.ped_datainclusao, pedido.loc_id";
                  
            // Positions: {0} dataInicial, {1} dataFinal, {2} codigoLocal.
            List<object> parametrosSql = new List<object>() { dataInicial, dataFinal, codigoLocal };
            return repo.ComandoSql(sql, parametrosSql);
        }



        /// <summary>
        /// Records a status change from a dynamic payload. A PedidoHistorico row is inserted and
        /// committed first; then the pedido is loaded and its address, seller, observation and
        /// status are overwritten from the payload. Because the history commit comes first, a
        /// failure in the lookup or update still leaves the history row stored. Each payload member
        /// read here must be castable to the type used.
        /// </summary>
        public Pedido EditarStatusPedido(dynamic pedido)
        {
            var pedidoRepository = new PedidoRepository(new MelbeTroContext());

            long stp_id = (long)pedido.stp_id;
            long ped_id = (long)pedido.ped_id;
            long usuario_id = (long)pedido.usu_id;

            // History is stamped with today's date, with no time of day.
            DateTime data = DateTime.Today;

            PedidoHistorico ped_hist = new PedidoHistorico(stp_id, ped_id, usuario_id, data, (string)pedido.peh_observacao);
            var repoHist = new PedidoHistoricoRepository(new MelbeTroContext());
            repoHist.Inserir(ped_hist);
            repoHist.Commit();

            long codigoPedido = (long)pedido.ped_id;
            long codigoCliente = (long)pedido.cli_id;
            CEP ped_cep = new CEP((string)pedido.pes_cep);

            // The lookup matches both ped_id and cli_id from the payload, so the pedido is found
            // only when the payload carries its current client.
            var pe = pedidoRepository.Buscar(x => x.ped_id == codigoPedido && x.cli_id == codigoCliente);
            pe.SetCli_id(codigoCliente);
            pe.SetLoc_id((long)pedido.loc_id);
            pe.SetPed_dataInclusao((DateTime)pedido.ped_datainclusao);
            pe.SetPed_observacao((string)pedido.ped_observacao);
            pe.SetPed_responsavelPedido((string)pedido.ped_responsavelpedido);
            pe.SetPes_bairro((string)pedido.pes_bairro);
            pe.SetPes_cep(ped_cep);
            pe.SetPes_cidade((string)pedido.pes_cidade);
            pe.SetPes_endereco((string)pedido.pes_endereco);
            pe.SetPes_nroEstabelecimento((string)pedido.pes_nroestabelecimento);
            pe.SetPes_telefone((string)pedido.pes_telefone);
            pe.SetPes_uf((string)pedido.pes_uf);
            pe.SetVen_id((long)pedido.ven_id);
            pe.SetStp_id((long)pedido.stp_id);
                

            // Editar followed by Commit persists the pedido on this repository's own context,
            // separately from the history commit above.
            pedidoRepository.Editar(pe);
            pedidoRepository.Commit();



            return pe;

        }

        /// <summary>
        /// Sets ped_ativo to the payload value, so the same call can also reactivate a pedido, and
        /// then logs a history row with the fixed text "Pedido Cancelado" under the payload's
        /// stp_id. Here the pedido is saved before the history row, the reverse of the order in
        /// EditarStatusPedido.
        /// </summary>
        public Pedido CancelarPedido(dynamic pedido)
        {
            var pedidoRepository = new PedidoRepository(new MelbeTroContext());
            long codigoPedido = (long)pedido.ped_id;
            long codigoCliente = (long)pedido.cli_id;

            // This lookup uses ped_id alone, without the client.
            var pe = pedidoRepository.Buscar(x => x.ped_id == codigoPedido);
            pe.SetPed_ativo((bool)pedido.ped_ativo);

            pedidoRepository.Editar(pe);
            pedidoRepository.Commit();


            long stp_id = (long)pedido.stp_id;
            long ped_id = (long)pedido.ped_id;
            long usuario_id = (long)pedido.usu_id;

            DateTime data = DateTime.Today;

            PedidoHistorico ped_hist = new PedidoHistorico(stp_id, ped_id, usuario_id, data, "Pedido Cancelado");
            var repoHist = new PedidoHistoricoRepository(new MelbeTroContext());
            repoHist.Inserir(ped_hist);
            repoHist.Commit();

            return pe;

        }

        /// <summary>
        /// Replaces a pedido's header, items and payment forms from the API DTO. The header is
        /// updated and committed; then every existing item is deleted and the payload items
        /// inserted; then every payment form is deleted and the payload faturas inserted. Each
        /// stage commits separately. Order-level discount, surcharge, freight and other expenses
        /// are spread over the items in proportion to each item's pdi_valortotal.
        /// </summary>
        public Pedido EditarPedido(int codigoEmpresa, MelbeTro.Domain.DTO.API.Pedido pedido)
        {
            var pedidoRepository = new PedidoRepository(new MelbeTroContext());
            long? codigoPessoa = pedido.pes_id;
            long? codigoCliente = null;
            long codigoPedido = pedido.ped_id;

            decimal pdp_valorfrete = pedido.ped_valorfrete;
            decimal ped_valoroutrasdespesas = pedido.ped_valoroutrasdespesas;
            decimal ped_valorItem = pedido.ped_valorTotalitens;
            decimal ped_valordesc = pedido.ped_valorTotalDesc;
            decimal ped_valoracre = pedido.ped_valorTotalAcre;


            // A client is required unless the pedido is a transfer to another local
            // (loc_id_transferencia set); in that case pes_id may be null and cli_id is stored as
            // null.
            if (pedido.loc_id_transferencia == null)
            {
                if (pedido.pes_id == null)
                {
                    throw new ArgumentException("Cliente não informado no Pedido!");
                }
                    
            }

            
            ClienteAppService clienteSrv = new ClienteAppService();

            // This lookup runs even when pes_id is null, but its result is used only inside the
            // pes_id check below.
            var repoCli = new ClienteRepository(new MelbeTroContext());
            //busca o codigo do cliente se a pessoa ja existir.
            var cliente = repoCli.Buscar(c => c.pes_id == codigoPessoa);

            // A pessoa not yet registered as a cliente is made one through
            // ClienteAppService.Incluir for this empresa, and the new cli_id is used.
            if(pedido.pes_id != null)
            {
                //Verifica se é novo cliente e inclui
                if (cliente == null)
                {
                    //Insere cliente e cria vinculo  
                    var clienteNovo = clienteSrv.Incluir(codigoEmpresa, codigoPessoa.Value);
                    codigoCliente = clienteNovo.cli_id;
                }
                else
                {
                    //Apenas seta o codigo na variavel
                    codigoCliente = cliente.cli_id;
                }
                
            }

            DateTime ped_dataPrevisaoEntrega = pedido.ped_dataprevisaoentrega;
            DateTime ped_dataVencimento = pedido.ped_datavalidade;
            CEP ped_cep = new CEP(pedido.pes_cep);
            var pe = pedidoRepository.BuscarPorId(pedido.ped_id);
            pe.SetLoc_id(pedido.loc_id);
            // codigoCliente may be null here for a transfer without pes_id, which clears the
            // pedido's cli_id.
            pe.SetCli_id(codigoCliente);
            pe.SetVen_id(pedido.ven_id);
            // Only the Date part of the delivery forecast and validity dates is stored.
            pe.SetPed_dataPrevisaoEntrega(ped_dataPrevisaoEntrega.Date);
            pe.SetPed_dataValidade(ped_dataVencimento.Date);
            pe.SetPed_observacao(pedido.ped_observacao);
            pe.SetPed_responsavelPedido(pedido.ped_responsavelpedido);
            pe.SetPes_cep(ped_cep);
            pe.SetPes_cidade(pedido.pes_cidade);
            pe.SetPes_uf(pedido.pes_uf);
            pe.SetPes_bairro(pedido.pes_bairro);
            pe.SetPes_nroEstabelecimento(pedido.pes_nroestabelecimento);
            pe.SetPes_endereco(pedido.pes_endereco);
            pe.SetTrn_id(pedido.trn_id);
            pe.SetTrv_id(pedido.trv_id);
            pe.SetLoc_id_transferencia(pedido.loc_id_transferencia);
            pe.SetPed_precoutilizado(pedido.ped_precoutilizado);
            pe.SetOpe_id(pedido.ope_id);
            pe.SetPed_ModalidadeFrete(pedido.ped_modalidadefrete);


            pedidoRepository.Editar(pe);
            pedidoRepository.Commit();


            //Deleta Itens do pedido
            PedidoItemRepository pedidoItemRepository = new PedidoItemRepository(new MelbeTroContext());
            // All current items of the pedido are deleted and committed before any payload item is
            // inserted, so items are replaced, not merged. An empty itensPedido list leaves the
            // pedido with no items.
            var deletaPedItem = pedidoItemRepository.Consultar(i => i.ped_id == codigoPedido);

            if (deletaPedItem.Count() > 0)
            {
                foreach (var pedItem in deletaPedItem)
                {
                    pedidoItemRepository.Deletar(pedItem);
                }

                pedidoItemRepository.Commit();
            }

            if (pedido.itensPedido.Count > 0)
            {
                foreach (MelbeTro.Domain.DTO.API.ItemPedido item in pedido.itensPedido)
                {
                    long codigoProduto = item.pro_id;

                    decimal dec_quantidade_venda = item.pdi_quantidade;
                    decimal dec_valor_venda = item.pdi_valorunitario;
                    decimal pdi_valortotal = item.pdi_valortotal;
                    decimal pdi_baseCalculoIpi = item.pdi_basecalculoipi;
                    decimal pdi_valorIpi = item.pdi_valoripi;
                    decimal pdi_percentualIpi = item.pdi_percentualipi;
                    decimal pdi_baseCalculoIcms = item.pdi_basecalculoicms;
                    decimal pdi_valorIcms = item.pdi_valoricms;
                    decimal pdi_percentualIcms = item.pdi_percentualicms;
                    decimal pdi_baseCalculoIcmsSt = item.pdi_basecalculoicmsst;
                    decimal pdi_valorIcmsSt = item.pdi_valoricmsst;
                    decimal pdi_percentualIcmsSt = item.pdi_percentualicmsst;
                    long? codigoGrade = item.prg_id;

                    decimal valordesc = 0;
                    decimal valoracre = 0;
                    decimal valortotalFrete = 0;
                    decimal valortotalOutrasDesp = 0;

                    // Each item's share of an order-level value is that value times pdi_valortotal
                    // divided by ped_valorTotalitens. With ped_valorTotalDesc 10,
                    // ped_valorTotalitens 200 and an item total of 50, the share is 10 / 200 * 50
                    // = 2.5. A ped_valorTotalitens of 0 makes the decimal division throw
                    // DivideByZeroException.
                    valordesc = ped_valordesc / ped_valorItem * pdi_valortotal;
                    valoracre = ped_valoracre / ped_valorItem * pdi_valortotal;
                    // The freight and other-expenses shares are rounded to three decimals at once,
                    // and Math.Round on a decimal rounds midpoints to even. Because each item is
                    // rounded separately, the shares need not add up to the order value: 10 split
                    // over three equal items gives 3.333 each, 9.999 in all.
                    valortotalFrete = Math.Round(pdp_valorfrete / ped_valorItem * pdi_valortotal, 3);
                    valortotalOutrasDesp = Math.Round(ped_valoroutrasdespesas / ped_valorItem * pdi_valortotal, 3);

                    // The item's own discount and surcharge are added after the share is rounded;
                    // an own discount of 1 plus the 2.5 share above stores 3.5.
                    valordesc = item.pdi_valordesconto + Math.Round(valordesc, 3);
                    valoracre = item.pdi_valoracrescimo + Math.Round(valoracre, 3);

                    // The stored total is recomputed from unit price and quantity rather than
                    // taken from pdi_valortotal: unit 25, quantity 2, discount 3.5 and no
                    // surcharge give 50 - 3.5 = 46.5. The freight and other-expenses shares are
                    // stored separately and not added here.
                    decimal valortotal_item = item.pdi_valorunitario * item.pdi_quantidade - valordesc + valoracre;

                    // Every item gets these fixed NCM, CFOP, observation and origin values,
                    // whatever the product.
                    NCM pdi_ncm = new NCM("99999999");
                    string pdi_cfop = "00";
                    string pdi_observacao = "0";
                    int pdi_origemproduto = 0;
                    decimal? pdi_minutosparaproducao = null;


                    // The PedidoItem constructor is positional, so the argument order must match
                    // its parameter list exactly, including the decimal.Zero and empty-string
                    // positions.
                    PedidoItem ped = new PedidoItem(codigoPedido, codigoProduto, codigoGrade, dec_quantidade_venda, dec_valor_venda, valoracre, valordesc, valortotal_item, decimal.Zero, decimal.Zero, pdi_observacao, pdi_origemproduto, pdi_baseCalculoIcms, pdi_percentualIcms, pdi_valorIcms, pdi_baseCalculoIcmsSt, pdi_percentualIcmsSt, pdi_valorIcmsSt, pdi_baseCalculoIpi, pdi_percentualIpi, pdi_valorIpi, pdi_ncm, pdi_cfop, valortotalFrete, decimal.Zero, valortotalOutrasDesp, "", pdi_minutosparaproducao);
                    pedidoItemRepository.Inserir(ped);
                    // Each item is committed on its own, so a failure partway through leaves the
                    // earlier items stored.
                    pedidoItemRepository.Commit();

                }
            }


            // Payment forms are replaced the same way as items: all existing rows are deleted and
            // committed, then one row is inserted per fatura.
            var pedidoFormaPgtoRepository = new PedidoFormaPgtoRepository(new MelbeTroContext());

            var deletaPedidoFormaPgto = pedidoFormaPgtoRepository.Consultar(p => p.ped_id == codigoPedido);
            if (deletaPedidoFormaPgto.Count() > 0)
            {
                foreach (var pedidoFormaPgto in deletaPedidoFormaPgto)
                {
                    pedidoFormaPgtoRepository.Deletar(pedidoFormaPgto);
                }

                pedidoFormaPgtoRepository.Commit();
            }

            if(pedido.fatura.Count > 0)
            {
                foreach (MelbeTro.Domain.DTO.API.FaturaPedido fatura in pedido.fatura)
                {
                    long fpg_id = fatura.fpg_id;
                    long? cpg_id = fatura.cpg_id;
                    decimal pfp_valor = fatura.pfp_valor;

                    // Each fatura gets its own repository and context and is committed
                    // immediately.
                    var formaPgtoRepository = new PedidoFormaPgtoRepository(new MelbeTroContext());
                    PedidoFormaPgto formaPagamento = new PedidoFormaPgto(codigoPedido, fpg_id, cpg_id, pfp_valor);
                    formaPgtoRepository.Inserir(formaPagamento);
                    formaPgtoRepository.Commit();
                }
            }

            // Returns the header entity edited above; the item and payment changes were written
            // through other repositories.
            return pe;

        }

        /// <summary>
        /// Creates a pedido from the API DTO. It picks the next ped_numero for the local, resolves
        /// or creates the cliente, and picks the empresa's starting status, creating an ABERTO one
        /// when none exists. It then inserts the pedido and a first history row, then the items
        /// with apportioned values and the payment forms, and finally writes a log document of the
        /// pedido and its items to MongoDB. Every stage commits on its own.
        /// </summary>
        public Pedido IncluirPedido(MelbeTro.Domain.DTO.API.Pedido pedido)
        {

            var pedRepository = new PedidoRepository(new MelbeTroContext());

            long? codigoPessoa = pedido.pes_id;
            long? codigoCliente = null;
            long usuario = pedido.usu_id;
            int codigoEmpresa = pedido.emp_id;
            long codigoLocal = pedido.loc_id;
            long codigoPedido;
            long codigoStatusPedido = 0;

            decimal ped_valordesc = pedido.ped_valorTotalDesc;
            decimal ped_valoracre = pedido.ped_valorTotalAcre;
            decimal ped_valorFrete = pedido.ped_valorfrete;
            decimal ped_valorOutrasDesp = pedido.ped_valoroutrasdespesas;
            decimal ped_valorItem = pedido.ped_valorTotalitens;

            if (pedido.loc_id_transferencia == null)
            {
                if (pedido.pes_id == null)
                {
                    throw new ArgumentException("Cliente não informado no Pedido!");
                }
            }

            //encontra o ultimo numero de pedido disponivel para gerar um novo pedido.
            string sqlNroPedido = "select case when max(Pedido.ped_numero)+1 is null then 1 else max(Pedido.ped_numero)+1 end as ped_numero from Pedido where pedido.loc_id =" + codigoLocal;
            // Numbers run per local: the highest ped_numero of the local plus one, or 1 when the
            // local has none and max is null. A local whose last number is 41 gets 42.
            var a = new RepositoryBase<PedidoDTO>(new MelbeTroContext()).ComandoSql(sqlNroPedido).First();
            // The value is converted through ToString and long.Parse into a long.
            long ped_numeroPedido = long.Parse(a.ped_numero.ToString());

            ClienteAppService clienteSrv = new ClienteAppService();

            var repoCli = new ClienteRepository(new MelbeTroContext());
            //busca o codigo do cliente se a pessoa ja existir.
            if(pedido.pes_id != null)
            {
                // As in EditarPedido, a pessoa without a cliente row is registered through
                // ClienteAppService.Incluir; for a transfer with no pes_id, codigoCliente stays
                // null.
                var cliente = repoCli.Buscar(c => c.pes_id == codigoPessoa);

                if (cliente == null)
                {
                    //Insere cliente e cria vinculo  
                    var clienteNovo = clienteSrv.Incluir(codigoEmpresa, codigoPessoa.Value);
                    codigoCliente = clienteNovo.cli_id;
                }
                else
                {
                    //Apenas seta o codigo na variavel
                    codigoCliente = cliente.cli_id;
                }
            }


            //Pedido

            var statusrepo = new StatusPedidoRepository(new MelbeTroContext());
            // The starting status is the empresa's active status with no stp_statusanterior, the
            // head of the chain that ListarPedidosStatus orders by.
            var status = statusrepo.Buscar(s => s.emp_id == codigoEmpresa && s.stp_ativo == true && s.stp_statusanterior == null);

            //Se retornar nulo... inserir um pedido status padrao!
            if (status != null)
            {
                codigoStatusPedido = status.stp_id;
            }
            else
            {
                // When the empresa has no such status, one named ABERTO is inserted with fixed
                // colour and flag values and used as the start. Its stp_id is read after Commit.
                long? nulo = null;
                //Pedido aberto
                status = new StatusPedido(codigoEmpresa, nulo, "ABERTO", true, "#00BFFF", false, true, false, false);
                statusrepo.Inserir(status);
                statusrepo.Commit();

                codigoStatusPedido = status.stp_id;
            }

            CEP ped_cep = new CEP(pedido.pes_cep);
            DateTime ped_dataPrevisaoEntrega = pedido.ped_dataprevisaoentrega;
            DateTime ped_dataVencimento = pedido.ped_datavalidade;
            // ped_datainclusao is the current local time; DateTime.Now is already local, so
            // ToLocalTime leaves it unchanged. The forecast and validity dates keep only their
            // Date part.
            var p = new Pedido(pedido.loc_id, ped_numeroPedido, codigoCliente, pedido.ven_id, System.DateTime.Now.ToLocalTime(), Convert.ToDateTime(ped_dataPrevisaoEntrega.Date), Convert.ToDateTime(ped_dataVencimento.Date), pedido.ped_observacao, pedido.ped_responsavelpedido, ped_cep, pedido.pes_cidade, pedido.pes_uf, pedido.pes_bairro, pedido.pes_nroestabelecimento, pedido.pes_endereco, pedido.pes_telefone, codigoStatusPedido, pedido.trn_id, pedido.trv_id, true, pedido.ped_precoutilizado, pedido.loc_id_transferencia, pedido.ope_id, pedido.ped_modalidadefrete);
            pedRepository.Inserir(p);
            pedRepository.Commit();
            // ped_id is read after Commit has run the insert, and it is the key for the history,
            // items and payment forms below.
            codigoPedido = p.ped_id;

            var repoHistorico = new PedidoHistoricoRepository(new MelbeTroContext());
            // The first history row records the starting status with today's date and an empty
            // observation.
            PedidoHistorico pedido_Hist = new PedidoHistorico(codigoStatusPedido, codigoPedido, usuario, System.DateTime.Today, "");
            repoHistorico.Inserir(pedido_Hist);
            repoHistorico.Commit();


            //Pedido Item

            List<PedidoItem> itemPedidoLog = new List<PedidoItem>();

            if (pedido.itensPedido.Count > 0)
            {
                foreach (MelbeTro.Domain.DTO.API.ItemPedido Item in pedido.itensPedido)
                {
                    long codigoProduto = Item.pro_id;

                    decimal dec_quantidade_venda = Item.pdi_quantidade;
                    decimal dec_valor_venda = Item.pdi_valorunitario;
                    decimal pdi_valortotal = Item.pdi_valortotal;
                    decimal pdi_baseCalculoIpi = Item.pdi_basecalculoipi;
                    decimal pdi_valorIpi = Item.pdi_valoripi;
                    decimal pdi_percentualIpi = Item.pdi_percentualipi;
                    decimal pdi_baseCalculoIcms = Item.pdi_basecalculoicms;
                    decimal pdi_valorIcms = Item.pdi_valoricms;
                    decimal pdi_percentualIcms = Item.pdi_percentualicms;
                    decimal pdi_baseCalculoIcmsSt = Item.pdi_basecalculoicmsst;
                    decimal pdi_valorIcmsSt = Item.pdi_valoricmsst;
                    decimal pdi_percentualIcmsSt = Item.pdi_percentualicmsst;
                    long? codigoGrade = Item.prg_id;

                    decimal valordesc = 0;
                    decimal valoracre = 0;
                    decimal valortotalFrete = 0;
                    decimal valortotalOutrasDesp = 0;

                    // Apportioning and rounding match EditarPedido: each share is the order value
                    // times the item total over ped_valorTotalitens, rounded to three decimals,
                    // with the item's own discount or surcharge added on top.
                    valordesc = ped_valordesc / ped_valorItem * pdi_valortotal;
                    valoracre = ped_valoracre / ped_valorItem * pdi_valortotal;
                    valortotalFrete = Math.Round(ped_valorFrete / ped_valorItem * pdi_valortotal, 3);
                    valortotalOutrasDesp = Math.Round(ped_valorOutrasDesp / ped_valorItem * pdi_valortotal, 3);

                    valordesc = Item.pdi_valordesconto + Math.Round(valordesc, 3);
                    valoracre = Item.pdi_valoracrescimo + Math.Round(valoracre, 3);

                    decimal valortotal_item = Item.pdi_valorunitario * Item.pdi_quantidade - valordesc + valoracre;


                    NCM pdi_ncm = new NCM("99999999");

                    string pdi_cfop = "00";


                    // Each item gets a new repository and context; each PedidoItem is committed
                    // individually and also kept in itemPedidoLog for the MongoDB log.
                    var repoItem = new PedidoItemRepository(new MelbeTroContext());

                    PedidoItem ped = new PedidoItem(codigoPedido, codigoProduto, codigoGrade, dec_quantidade_venda, dec_valor_venda, valoracre, valordesc, valortotal_item, decimal.Zero, decimal.Zero, "0", 0, pdi_baseCalculoIcms, pdi_percentualIcms, pdi_valorIcms, pdi_baseCalculoIcmsSt, pdi_percentualIcmsSt, pdi_valorIcmsSt, pdi_baseCalculoIpi, pdi_percentualIpi, pdi_valorIpi, pdi_ncm, pdi_cfop, valortotalFrete, decimal.Zero, valortotalOutrasDesp, "", null);
                    repoItem.Inserir(ped);
                    repoItem.Commit();

                    itemPedidoLog.Add(ped);

                }
            }
   


            //Faturas do Pedido

            
            if(pedido.fatura.Count > 0)
            {
                foreach (MelbeTro.Domain.DTO.API.FaturaPedido fatura in pedido.fatura)
                {
                    long formaPgtoId = fatura.fpg_id;
                    long? codigoCondicaoPgto = fatura.cpg_id;
                    decimal pfp_valor = fatura.pfp_valor;

                    // Each fatura becomes one PedidoFormaPgto row, committed immediately on its
                    // own context.
                    var repoPedFormaPgt = new PedidoFormaPgtoRepository(new MelbeTroContext());
                    PedidoFormaPgto formaPagamento = new PedidoFormaPgto(codigoPedido, formaPgtoId, codigoCondicaoPgto, pfp_valor);
                    repoPedFormaPgt.Inserir(formaPagamento);
                    repoPedFormaPgt.Commit();

                }
            }

            // The log document holds only the pedido entity and its items, not the payment forms.
            // It is written last, so it exists only when every SQL stage before it succeeded.
            var pedidoLog = new MelbeTro.Domain.Entities.Logs.Pedido();
            pedidoLog.PedidoLog = p;
            pedidoLog.ItensLog = itemPedidoLog;

            var logPed = new MongoDbRepository<MelbeTro.Domain.Entities.Logs.Pedido>();

            logPed.Incluir(pedidoLog);

            // Returns the inserted entity, whose ped_id and ped_numero are set by this point.
            return p;

        }

        /// <summary>
        /// Feeds the sync download with codigoLocal's pedidos that have a client. With dataSincro,
        /// only pedidos whose data_sincro is strictly later are included, so a row stamped exactly
        /// at dataSincro is not sent again. Pages come from ComandoSqlPaginacao with the ordem text
        /// "+PED_ID", and the result keeps both the rows and the total.
        /// </summary>
        public override RetornoSincroDTO DownloadDados(int codigoEmpresa, long codigoLocal, DateTime? dataSincro = null, int pagina = 0, int nroRegistros = 0)
        {
            var repo = new RepositoryBase<PedidoPdvDTO>(new MelbeTroContext());
            List<object> parametrosSql = new List<object>();
            parametrosSql.Add(codigoLocal);

            string sql = @"SELECT Pedido.* FROM Pedido, Local  WHERE Local.loc_id = Pedido.loc_id and pedido.cli_id is not null AND Local.loc_id = {0}";

            if (dataSincro.HasValue)
            {
                parametrosSql.Add(dataSincro);
                sql = sql + @" AND Pedido.data_sincro > {1}";
            }


            var result = repo.ComandoSqlPaginacao(sql, parametrosSql, pagina, nroRegistros, "+PED_ID");
            return new RetornoSincroDTO { dados = result.dados, total = result.total };
        }

        /// <summary>
        /// After an NFe is issued, moves a pedido to a status chosen by its remaining quantity,
        /// working entirely on the shared _contexto and saving with Salvar. When no pedido matches
        /// codigoLocal and the id, it returns null and changes nothing.
        /// </summary>
        public Pedido EditarSituacaoPedidoAposEmissaoNfe(int codigoEmpresa, long codigoLocal, dynamic dadosPedido)
        {
            // The dynamic payload is read by indexer, so it must support ["ped_id"] with a value
            // castable to long.
            long codigoPedido = (long)dadosPedido["ped_id"];

            var pedidoRepository = new PedidoRepository(_contexto);
            var pedido = pedidoRepository.Buscar(p => p.loc_id == codigoLocal && p.ped_id == codigoPedido);

            var statusrepo = new StatusPedidoRepository(_contexto);

            if (pedido != null)
            {
                var pedidoItemRepository = new PedidoItemRepository(_contexto);
                var pedidoItens = pedidoItemRepository.Consultar(i => i.ped_id == pedido.ped_id).ToList();

                var statusPedido = (int)MelbeTro.Domain.Enuns.SituacaoPedido.PendenteFaturamento;

                // Remaining quantity is the sum over items of pdi_quantidade minus delivered plus
                // returned, with CheckValue.CheckDecimal given decimal.Zero as its second argument
                // for each column. Quantity 10 with 4 delivered leaves 6, which keeps
                // PendenteFaturamento; with 10 delivered the sum is 0 and FaturadoParcial is
                // chosen. A pedido with no items sums to 0 and also gets FaturadoParcial.
                if (pedidoItens.Sum(i => i.pdi_quantidade - (CheckValue.CheckDecimal(i.pdi_qtdeentregue, decimal.Zero) + CheckValue.CheckDecimal(i.pdi_qtdedevolvido, decimal.Zero))) <= 0)
                {
                    statusPedido = (int)MelbeTro.Domain.Enuns.SituacaoPedido.FaturadoParcial;
                }

                foreach(MelbeTro.Domain.Entities.PedidoItem item in pedidoItens)
                {
                    // Items whose NCM code is null get NCM "00000000". These items are loaded
                    // through the same _contexto as the pedido, and this method makes no separate
                    // save for them.
                    if(item.pdi_ncm.CodigoNcm == null)
                    {
                        item.SetPdi_ncm(new NCM("00000000"));
                    }
                }

                // The status used is the empresa's active status whose stp_situacao equals the
                // chosen SituacaoPedido value.
                var statusIdPedido = statusrepo.Buscar(s => s.emp_id == codigoEmpresa && s.stp_situacao == (MelbeTro.Domain.Enuns.SituacaoPedido)statusPedido && s.stp_ativo == true);
                pedido.SetStp_id(statusIdPedido.stp_id);

                pedidoRepository.Editar(pedido);
                pedidoRepository.Salvar();
            }

            return pedido;
        }

        /// <summary>
        /// Marks a pedido as concluded by assigning the empresa's active status flagged
        /// stp_pedidoconcluido and saving through _contexto. The status lookup runs whether or not
        /// the pedido exists, and the method returns true whenever it does not throw, including
        /// when the pedido is not found.
        /// </summary>
        public bool EditarSituacaoPedidoAposEmissaoNfe(int codigoEmpresa, long codigoLocal, long codigoPedido)
        {
            var pedidoRepository = new PedidoRepository(_contexto);
            var pedido = pedidoRepository.Buscar(p => p.loc_id == codigoLocal && p.ped_id == codigoPedido);

            var statusrepo = new StatusPedidoRepository(_contexto);
            var statusIdPedido = statusrepo.Buscar(s => s.emp_id == codigoEmpresa && s.stp_pedidoconcluido == true && s.stp_ativo == true);

            if(pedido != null)
            {
                pedido.SetStp_id(statusIdPedido.stp_id);
                pedidoRepository.Editar(pedido);
                pedidoRepository.Salvar();
            }

            return true;
        }

        /// <summary>
        /// Summarises one pessoa's pedidos at a local for CRM. The CTE groups active pedidos of
        /// that pessoa's cliente that have items within the date range, and the outer select
        /// derives a percentage from its counts. A missing start date falls back to
        /// DateTime.MinValue converted to local time, and a missing end date to the current local
        /// time. FirstOrDefault gives null when no pedido with items matches.
        /// </summary>
        public MelbeTro.Domain.DTO.ClienteCRM.PedidoDTO RetornaDadosPedidoCRM(int codigoEmpresa, long codigoLocal, long codigoPessoa, DateTime? dataInicial = null, DateTime? dataFinal = null)
        {
            var repo = new RepositoryBase<MelbeTro.Domain.DTO.ClienteCRM.PedidoDTO>(new MelbeTroContext());

            List<object> parametrosSql = new List<object>();
            parametrosSql.Add(codigoEmpresa);
            parametrosSql.Add(codigoLocal);
            parametrosSql.Add(codigoPessoa);
            // Positions: {0} empresa, {1} local, {2} pessoa, {3} start date, {4} end date.
            parametrosSql.Add(dataInicial == null ? DateTime.MinValue.ToLocalTime() : dataInicial);
            parametrosSql.Add(dataFinal == null ? DateTime.Now.ToLocalTime() : dataFinal);

            // Vlr_Total_Pedidos sums quantity times unit price over the joined items only, without
            // item discounts, freight or taxes. The three counting subqueries count pedidos of the
            // same cliente and local in the date range without the outer ped_ativo filter.
            // Grouping is per cli_id, so a pessoa tied to more than one cliente yields several
            // rows, of which FirstOrDefault keeps one.
            string sql = $@" with CRMPedidos as (
                             select Pessoa.pes_id as CodigoPessoa,
                                 cast((select COUNT(ped.ped_id) as Total from Pedido as ped where Pedido.cli_id = ped.cli_id
                                     and Pedido.loc_id = ped.loc_id and cast(ped.ped_datainclusao as date) between {{3}} and {{4}}) as numeric(15,2)) as Qtde_Pedidos,
                             
                             	(select COUNT(ped.ped_id) as Total from Pedido as ped where Pedido.cli_id = ped.cli_id
                                     and Pedido.loc_id = ped.loc_id and cast(ped.ped_datainclusao as date) between {{3}} and {{4}}) as Qtde_Venda_Realizada,
                             
                                 coalesce(sum(PedidoItem.pdi_quantidade * PedidoItem.pdi_valorunitario),0) as Vlr_Total_Pedidos,
                                 
                                 (select COUNT(ped.ped_id) as Total from Pedido as ped where Pedido.cli_id = ped.cli_id
                                     and Pedido.loc_id = ped.loc_id and cast(ped.ped_datainclusao as date) between {{3}} and {{4}}) as Qtde_Pedidos_Abertos
                             
                             from Pedido
                             inner join PedidoItem on (Pedido.ped_id = PedidoItem.ped_id)
                             inner join Local on (Pedido.loc_id = Local.loc_id)
                             inner join Cliente on (Pedido.cli_id = Cliente.cli_id)
                             inner join Pessoa on (Cliente.pes_id = Pessoa.pes_id) 
                             where Local.emp_id = {{0}} and Pedido.loc_id = {{1}} and Pedido.ped_ativo = true
                             and Pessoa.pes_id = {{2}} and cast(Pedido.ped_datainclusao as date) between {{3}} and {{4}}
                             group by Pedido.cli_id,Pedido.loc_id, Pessoa.pes_id 
                             ) select cast(((Qtde_Venda_Realizada*100) / Qtde_Pedidos) as numeric(15,2)) as Percentual_Vendas_Pedidos, Qtde_Pedidos, Vlr_Total_Pedidos, Qtde_Pedidos_Abertos
                            from CRMPedidos";

            return repo.ComandoSql(sql, parametrosSql).FirstOrDefault();
        }

        /// <summary>
        /// Lists the pedidos that contain one product within the date range, with the client name
        /// and that product's value in each pedido. Positions are {0} product, {1} start and {2}
        /// end, with the same date fallbacks as RetornaDadosPedidoCRM.
        /// </summary>
        public List<MelbeTro.Domain.DTO.ProdutoCRM.PedidoDTO> RetornaDadosPedidoCRMProduto(int codigoEmpresa, long codigoLocal, long codigoProduto, DateTime? dataInicial = null, DateTime? dataFinal = null)
        {
            var repo = new RepositoryBase<MelbeTro.Domain.DTO.ProdutoCRM.PedidoDTO>(new MelbeTroContext());

            List<object> parametrosSql = new List<object>() { codigoProduto};
            parametrosSql.Add(dataInicial == null ? DateTime.MinValue.ToLocalTime() : dataInicial);
            parametrosSql.Add(dataFinal == null ? DateTime.Now.ToLocalTime() : dataFinal);

            // valorTotal is quantity times unit price summed over this product's items in the
            // pedido. The outer joins produce one row per matching item, so a pedido with the
            // product on two items yields two identical rows, which DISTINCT collapses into one.
            // The inner joins on Cliente and Pessoa leave out pedidos without a client.
            string sql = $@" SELECT DISTINCT
                            pedidoPai.ped_id as codigoPedido,
                            pedidoPai.ped_numero as numeroPedido,
                            Pessoa.pes_nome as pessoaNome,
                            pedidoPai.ped_datainclusao as dataPedido,

                            (
                                select sum(PedidoItem.pdi_quantidade * PedidoItem.pdi_valorunitario) from Pedido pedidoFilho
                                join PedidoItem on (PedidoItem.ped_id = pedidoFilho.ped_id)
                                where EXISTS (SELECT 1 FROM produto WHERE PedidoItem.pro_id = produto.pro_id) and 
                                pedidoPai.ped_id = pedidoFilho.ped_id and PedidoItem.pro_id = {{0}}
                            ) as valorTotal

                            from Pedido pedidoPai
                            join PedidoItem on(pedidoPai.ped_id = PedidoItem.ped_id)
                            join Cliente on(pedidoPai.cli_id = Cliente.cli_id)
                            join Pessoa on(Cliente.pes_id = Pessoa.pes_id)
                            WHERE EXISTS (
                            SELECT 1
                            FROM produto
                            WHERE PedidoItem.pro_id = produto.pro_id 
                            AND PedidoItem.pro_id = {{0}} 
                            and cast(pedidoPai.ped_datainclusao as date) between {{1}} and {{2}})";

            return repo.ComandoSql(sql, parametrosSql).ToList();

        }

        /// <summary>
        /// Lists one client's open pedidos at one local; the status join keeps only statuses whose
        /// concluded and cancelled flags are not true. A status with either flag null is left out
        /// too, because &lt;&gt; true on null does not evaluate to true in SQL.
        /// </summary>
        public List<ListarPedidosAbertosCrmDTO> RetornaDadosPedidosAberto(long codigoLocal, long codigoCliente, DateTime? dataInicial = null, DateTime? dataFinal = null)
        {
            List<object> parametrosSql = new List<object>();
            parametrosSql.Add(codigoLocal);
            parametrosSql.Add(codigoCliente);
            parametrosSql.Add(dataInicial == null ? DateTime.MinValue.ToLocalTime() : dataInicial);
            parametrosSql.Add(dataFinal == null ? DateTime.Now.ToLocalTime() : dataFinal);

            // Rows are per item, not per pedido: pdi_valortotal is the item's value, and
            // ped_totalitens repeats the pedido's summed quantity on every row. Items with
            // quantities 2 and 3 give two rows, each showing 5.
            string sql = @"select pedido.ped_id, ped_numero, pedido.stp_id, pedido.ped_datainclusao, pedido.ped_dataprevisaoentrega, 
                            pedidoitem.pdi_valortotal, (select sum(pedidoitem.pdi_quantidade) from pedidoitem where pedidoitem.ped_id = pedido.ped_id) as ped_totalitens
                            from pedido
                            inner join pedidoitem on(pedidoitem.ped_id = pedido.ped_id)
                            inner join cliente on (cliente.cli_id = pedido.cli_id)
                            inner join pessoa on (pessoa.pes_id = cliente.pes_id)
                            inner join statuspedido on (statuspedido.stp_id = pedido.stp_id and statuspedido.stp_pedidoconcluido <> true and statuspedido.stp_pedidocancelado <> true)
                            where pedido.loc_id = {0} and pedido.cli_id = {1} and cast(pedido.ped_datainclusao as date) between {2} and {3}";

            var repo = new RepositoryBase<ListarPedidosAbertosCrmDTO>(new MelbeTroContext());
            return repo.ComandoSql(sql, parametrosSql).ToList();
        }

    }
}
