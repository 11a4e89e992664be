/*
 * Reads and writes sales targets (MetaVenda) for salespeople, using raw SQL for the reports and a
 * repository for inserts, edits and deletes. Each listing method builds a parameter list whose
 * positions match the {0}..{n} placeholders in its SQL, runs it through RepositoryBase.ComandoSql,
 * and copies each row into a new ListarMetasDTO. Where a report includes sales, it sums invoice
 * totals and works out the percentage of the target reached. Incluir walks a batch of selected
 * salespeople and either creates a target or hands an existing one to Editar. A missing start date
 * defaults to the first day of the current month.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Domain.Interfaces.Repositories;
using MelbeTro.Domain.DTO;
using System.Data.Entity.SqlServer;
namespace MelbeTro.Application
{
    /// <summary>
    /// Sales targets per salesperson; each method opens its own MelbeTroContext, so changes made in
    /// one call are not tracked by another.
    /// </summary>
    public class MetasVendasAppService : IMetasVendasAppService
    {

        /// <summary>
        /// Lists targets of a company and location that start on or after dataInicial, optionally
        /// for one salesperson, each with the amount sold inside that target's own period.
        /// </summary>
        public IQueryable<ListarMetasDTO> ListarMetas(int codigoEmpresa, long codigoLocal, long? codigoVendedor, DateTime? dataInicial)
        {
            int FATOR_MULTIPLICACAO = 100;
            RepositoryBase<ListarMetasDTO> repositoryBd = new RepositoryBase<ListarMetasDTO>(new MelbeTroContext());

            List<Object> param = new List<Object>();
            // A null start date becomes the first day of the current month; any day in March gives
            // March 1 of the same year.
            if (dataInicial == null)
            {
                DateTime dataAtual = DateTime.Now;
                dataInicial = new DateTime(dataAtual.Year, dataAtual.Month, 1);
            }
            // All four values are always added so their indexes match {0} to {3}. codigoVendedor
            // keeps index 2 even when null, because {2} is only written into the SQL when it has a
            // value.
            param.Add(codigoEmpresa);
            param.Add(codigoLocal);
            param.Add(codigoVendedor);
            param.Add(dataInicial);

            // The subquery sums F_ValorTotalNota over invoices with ntf_tiponota 0 and ntf_status
            // 1 for the same salesperson. Only invoices whose emission date, compared as a date
            // only, lies between the target's start and end dates count. coalesce turns "no
            // matching invoices" into 0.
            string query = @"select MetaVenda.mtv_id, MetaVenda.mtv_valor, MetaVenda.ven_id, MetaVenda.mtv_datainicial, MetaVenda.mtv_datafinal,MetaVenda.mtv_observacao,
                       Pessoa.pes_nome,
                         (select coalesce(sum(F_ValorTotalNota(NotaFiscal.ntf_id)),0)
                                from NotaFiscal
                       where NotaFiscal.ntf_tiponota = 0 and NotaFiscal.ntf_status = 1 and NotaFiscal.ven_id = MetaVenda.ven_id
                       and cast(NotaFiscal.ntf_dataemissao as date) between cast(MetaVenda.mtv_datainicial as date) and cast(MetaVenda.mtv_datafinal as date)) as mtv_totalvendido
                       from MetaVenda
                       inner join Vendedor on(Vendedor.ven_id = MetaVenda.ven_id)
                       inner join Pessoa on(Pessoa.pes_id = Vendedor.pes_id)
                       where Pessoa.emp_id = {0} and Vendedor.loc_id = {1}
                       and cast(MetaVenda.mtv_datainicial as date) >= {3}";
            // Nullable<long>.ToString returns an empty string when there is no value, so the
            // salesperson filter is appended only when codigoVendedor is set.
            if (!string.IsNullOrEmpty(codigoVendedor.ToString()))
            {
                query += " and MetaVenda.ven_id = {2}";
            }
            var metasDTO = repositoryBd.ComandoSql(query, param);
            List<ListarMetasDTO> resultado = new List<ListarMetasDTO>();
            foreach (ListarMetasDTO item in  metasDTO)
            {
                ListarMetasDTO metaDTO = new ListarMetasDTO();
                metaDTO.mtv_id = item.mtv_id;
                metaDTO.ven_id = item.ven_id;
                metaDTO.mtv_valor = item.mtv_valor;
                metaDTO.mtv_datainicial = Convert.ToDateTime(item.mtv_datainicial);
                metaDTO.mtv_datafinal = Convert.ToDateTime(item.mtv_datafinal);
                metaDTO.mtv_observacao = item.mtv_observacao;
                // The percentage is total sold times 100 divided by the target value: 1500 sold
                // against 2000 gives 75. Here it is not capped at 100. When nothing was sold, both
                // fields are set to 0 and no division happens.
                if (item.mtv_totalvendido != 0)
                {
                    metaDTO.mtv_totalvendido = item.mtv_totalvendido;
                    metaDTO.mtv_percentualatingido = (item.mtv_totalvendido * FATOR_MULTIPLICACAO) / (item.mtv_valor);
                }
                else
                {
                    metaDTO.mtv_totalvendido = 0;
                    metaDTO.mtv_percentualatingido = 0;
                }
                metaDTO.pes_nome = item.pes_nome;
                resultado.Add(metaDTO);
            }
            // The result is an in-memory list wrapped with AsQueryable, so any further query
            // operators run in memory, not in the database.
            return resultado.AsQueryable();
        }

        /// <summary>
        /// The inner join to NotaFiscal gives one row per target and qualifying invoice pair, so
        /// the count is of those pairs. Targets with no qualifying invoice are not counted.
        /// </summary>
        public int TotalRegistros(int codigoEmpresa, long codigoLocal, long? codigoVendedor, DateTime? dataInicial, DateTime? dataFinal = null)
        {

            RepositoryBase<Object> repositoryBd = new RepositoryBase<Object>(new MelbeTroContext());

            List<Object> param = new List<Object>();

            param.Add(codigoEmpresa);
            param.Add(codigoLocal);
            param.Add(codigoVendedor);
            param.Add(dataInicial);
            param.Add(dataFinal);

            // coalesce({3}, ntf_dataemissao) makes a null bound compare the emission date with
            // itself, which leaves that side of the date range open.
            string query = @"select MetaVenda.mtv_id from MetaVenda  inner join NotaFiscal on(NotaFiscal.ntf_tiponota = 0 and NotaFiscal.ntf_status = 1 and NotaFiscal.ven_id = MetaVenda.ven_id and NotaFiscal.ntf_dataemissao between coalesce({3}, NotaFiscal.ntf_dataemissao) and coalesce({4}, NotaFiscal.ntf_dataemissao))
                        inner join Vendedor on(Vendedor.ven_id = MetaVenda.ven_id)  inner join Pessoa on(Pessoa.pes_id = Vendedor.pes_id)  where Pessoa.emp_id = {0} and Vendedor.loc_id = {1}";

            if (!string.IsNullOrEmpty(codigoVendedor.ToString()))
            {
                query += " and MetaVenda.ven_id = {2}";
            } 
            
            return repositoryBd.ComandoSql(query, param).Count();
        }

        /// <summary>
        /// Lists active salespeople of a company and location with valor 1 when their summed target
        /// values are positive and 0 otherwise. The left join keeps salespeople with no targets;
        /// their sum is null, the case test fails, and valor is 0.
        /// </summary>
        public IQueryable<ListarMetasDTO> ListarMetasVendedor(int codigoEmpresa, long codigoLocal, long? codigoMeta, DateTime? dataInicial)
        {
            RepositoryBase<ListarMetasDTO> repositoryBd = new RepositoryBase<ListarMetasDTO>(new MelbeTroContext());

            List<Object> param = new List<Object>();
            if (dataInicial == null)
            {
                DateTime dataAtual = DateTime.Now;
                dataInicial = new DateTime(dataAtual.Year, dataAtual.Month, 1);
            }
            param.Add(codigoEmpresa);
            param.Add(codigoLocal);

            string query = @"select distinct 
                         Vendedor.ven_id,
                         Pessoa.pes_nome,
                         case when sum(MetaVenda.mtv_valor) > 0  then 1 else 0 end as valor
                         from Vendedor
                         left join MetaVenda on (Vendedor.ven_id = MetaVenda.ven_id)
                         inner join Pessoa on (Pessoa.pes_id = Vendedor.pes_id)
                         where Pessoa.emp_id = {0} and Vendedor.loc_id = {1} and Vendedor.ven_ativo = true";

            // The mtv_id filter and its parameter are added together, so {2} exists exactly when
            // the SQL refers to it. Filtering on the left-joined MetaVenda drops salespeople who
            // do not have that target.
            if (!string.IsNullOrEmpty(codigoMeta.ToString()))
            {
                param.Add(codigoMeta);
                query += " and MetaVenda.mtv_id = {2}";
            }
            // The group by is appended last so that it follows the optional where condition.
            query += " group by Vendedor.ven_id, Pessoa.pes_nome";

            var metasDTO = repositoryBd.ComandoSql(query, param);
            List<ListarMetasDTO> resultado = new List<ListarMetasDTO>();
            foreach (ListarMetasDTO item in metasDTO)
            {
                ListarMetasDTO metaDTO = new ListarMetasDTO();
                metaDTO.mtv_id = item.mtv_id;
                metaDTO.ven_id = item.ven_id;
                metaDTO.mtv_valor = item.mtv_valor;
                metaDTO.mtv_datainicial = Convert.ToDateTime(item.mtv_datainicial);
                metaDTO.mtv_datafinal = Convert.ToDateTime(item.mtv_datafinal);
                metaDTO.pes_nome = item.pes_nome;
                metaDTO.mtv_observacao = item.mtv_observacao;
                // Every returned row is marked selecionado regardless of its valor flag.
                metaDTO.selecionado = true;
                metaDTO.valor = item.valor;
                resultado.Add(metaDTO);
            }
            return resultado.AsQueryable();
        }

        /// <summary>
        /// For each selected item, creates a new target when the item has no mtv_id or its dates
        /// differ from the batch dates; otherwise it updates the existing target with the batch
        /// value, note and dates. Unselected items are skipped. Returns the target handled for the
        /// last selected item, or null when no item was selected.
        /// </summary>
        public MetaVenda Incluir(Domain.DTO.API.MetaVenda metas)
        {
            MetaVendaRepository metaRepository = new MetaVendaRepository(new MelbeTroContext());
            MetaVenda metaVendaRetorno = null;
            foreach (Domain.DTO.API.VendedoresMetas item in metas.listaVendedoresMetas)
            {
                if (item.selecionado == true)
                {
                    if (item.mtv_id == null || (metas.mtv_datainicial != item.mtv_datainicial || metas.mtv_datafinal != item.mtv_datafinal))
                    {
                        var metaVenda = new MetaVenda(item.ven_id, metas.mtv_valor, metas.mtv_observacao, metas.mtv_datainicial, metas.mtv_datafinal);
                        // Insert and Commit run once per item, so earlier items stay saved if a
                        // later one throws.
                        metaRepository.Inserir(metaVenda);
                        metaRepository.Commit();
                        metaVendaRetorno = metaVenda;
                    }
                    else
                    {


                        // A one-item DTO carries the existing mtv_id and ven_id together with the
                        // batch value, note and dates. A separate service instance's Editar then
                        // saves it in its own context.
                        Domain.DTO.API.MetaVenda meta = new Domain.DTO.API.MetaVenda();
                        List<Domain.DTO.API.VendedoresMetas> vendedorMeta = new List<Domain.DTO.API.VendedoresMetas>();
                        Domain.DTO.API.VendedoresMetas vendedor = new Domain.DTO.API.VendedoresMetas();

                        vendedor.ven_id = item.ven_id;
                        vendedor.mtv_id = item.mtv_id;

                        vendedorMeta.Add(vendedor);

                        meta.mtv_id = item.mtv_id;
                        meta.ven_id = item.ven_id;
                        meta.mtv_valor = metas.mtv_valor;
                        meta.mtv_observacao = metas.mtv_observacao;
                        meta.mtv_datainicial = metas.mtv_datainicial;
                        meta.mtv_datafinal = metas.mtv_datafinal;
                        meta.listaVendedoresMetas = vendedorMeta;

                        MetasVendasAppService metasApp = new MetasVendasAppService();
                        var metaVendaedit = metasApp.Editar(meta);
                        metaVendaRetorno = metaVendaedit;
                    }
                }

        
            }
           
            return metaVendaRetorno;
        }

        /// <summary>
        /// Loads the target by mtv_id, overwrites salesperson, value, note and both dates through
        /// its setters, then saves and commits. Both mtv_id and ven_id must have values, because
        /// .Value on an empty nullable throws InvalidOperationException.
        /// </summary>
        public MetaVenda Editar(Domain.DTO.API.MetaVenda metas)
        {
            MetaVendaRepository metaRepository = new MetaVendaRepository(new MelbeTroContext());
            MetaVenda metaEditada = null;
           
            {
               metaEditada = metaRepository.BuscarPorId(metas.mtv_id.Value);
               metaEditada.SetVen_Id(metas.ven_id.Value);
                metaEditada.SetMtv_Valor(metas.mtv_valor);
                metaEditada.SetMtv_Observacao(metas.mtv_observacao);
                metaEditada.SetMtv_DataInicial(metas.mtv_datainicial);
                metaEditada.SetMtv_DataFinal(metas.mtv_datafinal);
                
            }
         
            metaRepository.Editar(metaEditada);
            metaRepository.Commit();
            return metaEditada;
        }

        /// <summary>
        /// Lists targets whose start date falls between dataInicial and dataFinal, each with sales
        /// inside the target's own period. The percentage reached is capped at 100.
        /// </summary>
        public IQueryable<ListarMetasDTO> ListarVendedoresMetas(int codigoEmpresa, long codigoLocal, DateTime? dataInicial, DateTime? dataFinal = null)
        {
            int FATOR_MULTIPLICACAO = 100;
            RepositoryBase<ListarMetasDTO> repositoryBd = new RepositoryBase<ListarMetasDTO>(new MelbeTroContext());

            List<Object> param = new List<Object>();
            // A missing end date becomes one month after the start, minus one day; a start of
            // March 1 gives March 31. When both dates are missing, the range is the current
            // calendar month.
            if (dataInicial == null || dataFinal == null)
            {
                DateTime dataAtual = DateTime.Now;
                if (dataInicial == null)
                {
                    dataInicial = new DateTime(dataAtual.Year, dataAtual.Month, 1);
                }
                if (dataFinal == null)
                {
                    var am = dataInicial.Value.AddMonths(+1);
                    dataFinal = am.AddDays(-1);
                }
            }
            // Order matters: {0} company, {1} location, {2} start date, {3} end date.
            param.Add(codigoEmpresa);
            param.Add(codigoLocal);
            param.Add(dataInicial);
            param.Add(dataFinal);
            // Unlike ListarMetas, the invoice subquery compares ntf_dataemissao with the target
            // dates directly, without casting to date.
            string query = @"select MetaVenda.mtv_id, MetaVenda.mtv_valor, MetaVenda.ven_id, MetaVenda.mtv_datainicial, MetaVenda.mtv_datafinal,MetaVenda.mtv_observacao,
                       Pessoa.pes_nome,
                         (select coalesce(sum(F_ValorTotalNota(NotaFiscal.ntf_id)),0)
                                from NotaFiscal
                       where NotaFiscal.ntf_tiponota = 0 and NotaFiscal.ntf_status = 1 and NotaFiscal.ven_id = MetaVenda.ven_id
                       and NotaFiscal.ntf_dataemissao between MetaVenda.mtv_datainicial and MetaVenda.mtv_datafinal) as mtv_totalvendido
                       from MetaVenda
                       inner join Vendedor on(Vendedor.ven_id = MetaVenda.ven_id)
                       inner join Pessoa on(Pessoa.pes_id = Vendedor.pes_id)
                       where Pessoa.emp_id = {0} and Vendedor.loc_id = {1}
                       and cast(MetaVenda.mtv_datainicial as date) >= {2}
                       and cast(MetaVenda.mtv_datainicial as date) <= {3}";
            
            var metasDTO = repositoryBd.ComandoSql(query, param);
            List<ListarMetasDTO> resultado = new List<ListarMetasDTO>();
            foreach (ListarMetasDTO item in metasDTO)
            {
                ListarMetasDTO metaDTO = new ListarMetasDTO();
                metaDTO.mtv_id = item.mtv_id;
                metaDTO.ven_id = item.ven_id;
                metaDTO.mtv_valor = item.mtv_valor;
                // Each row carries the requested range dates, not the target's own mtv_datainicial
                // and mtv_datafinal, and mtv_observacao is not copied.
                metaDTO.mtv_datainicial = Convert.ToDateTime(dataInicial);
                metaDTO.mtv_datafinal = Convert.ToDateTime(dataFinal);
                if (item.mtv_totalvendido != 0)
                {
                    metaDTO.mtv_totalvendido = item.mtv_totalvendido;
                    // 2500 sold against a 2000 target gives 125, which is stored as 100; 1500
                    // against 2000 stays 75.
                    var FatorAtingido = (item.mtv_totalvendido * FATOR_MULTIPLICACAO) / (item.mtv_valor);

                    if (FatorAtingido > FATOR_MULTIPLICACAO)
                    {
                        metaDTO.mtv_percentualatingido = FATOR_MULTIPLICACAO;
                    }
                    else 
                    { 
                    metaDTO.mtv_percentualatingido = FatorAtingido;
                    }
                }
                else
                {
                    metaDTO.mtv_totalvendido = 0;
                    metaDTO.mtv_percentualatingido = 0;
                }
                metaDTO.pes_nome = item.pes_nome;
                resultado.Add(metaDTO);
            }
            return resultado.AsQueryable();
        }

        /// <summary>
        /// Loads the target by id, then deletes it and commits in the same context. Returns true
        /// whenever no exception is thrown.
        /// </summary>
        public bool Excluir(long codigoMeta)
        {
            MetaVendaRepository metaRepository = new MetaVendaRepository(new MelbeTroContext());
            MetaVenda meta = metaRepository.BuscarPorId(codigoMeta);
            metaRepository.Deletar(meta);
            metaRepository.Commit();
            return true;
        }
    }
}
