/*
 * Maintains and reports bank account (ContaCorrente) balances. A rebuild pass, started by
 * ContaCorrente() or ReprocessarSaldoContaCorrentes, walks each active account. For each one,
 * MontarSaldoContaCorrente writes one SaldosContaCorrente snapshot per day window, holding a
 * running total of MovimentoContaCorrente credits minus debits, and then stores the account's last
 * closing date. The reporting queries read the newest snapshot and add the movements dated from it
 * onward, so they depend on those snapshots being current; removerSaldoContaCorrente rolls
 * snapshots back so the next pass recomputes them. The remaining methods create, edit, look up,
 * deactivate and delete accounts, and most of them open a fresh MelbeTroContext per call.
 */
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Enuns;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using API = MelbeTro.Domain.DTO.API;

namespace MelbeTro.Application
{
    /// <summary>
    /// Application service for bank accounts that also supplies account rows through the
    /// DownloadDados override of EntidadeDownloadAppService.
    /// </summary>
    public class ContaCorrenteAppService : EntidadeDownloadAppService, IContaCorrenteAppService
    {
        /// <summary>
        /// Context used only by removerSaldoContaCorrente; every other method builds its own
        /// MelbeTroContext, so entities loaded elsewhere are not tracked by this one.
        /// </summary>
        private MelbeTroContext _contexto;
        public ContaCorrenteAppService(MelbeTroContext contexto = null)
        {
            // A caller may pass a context to share its unit of work with
            // removerSaldoContaCorrente; with no argument a new one is created.
            _contexto = contexto != null ? contexto : new MelbeTroContext();
        }
        /// <summary>
        /// Rebuilds the daily balance snapshots of every account whose ctc_ativo is true, one
        /// account at a time.
        /// </summary>
        public void ContaCorrente()
        {
            // The account list is read through its own context, separate from the contexts
            // MontarSaldoContaCorrente opens for each account.
            var contasAtivas = new ContaCorrenteRepository(new MelbeTroContext()).ListarTodos().Where(c => c.ctc_ativo == true);
            foreach (var item in contasAtivas)
            {
                // An exception on one account is caught here, so the pass continues with the next
                // account, and whatever that account had already committed stays in place.
                try
                {
                    MontarSaldoContaCorrente(item.ctc_id);
                }
                catch (Exception e)
                {

                }
            }
        }

        /// <summary>
        /// Brings an account's snapshots up to yesterday. It first makes sure a zero snapshot
        /// exists. It then picks the start of the first window: the stored closing date, or a
        /// recomputed start when the account has never really been closed. It walks day windows,
        /// adding each window's net movement to a running balance and inserting a snapshot per
        /// window. Finally it stores the last window end as the closing date, so a later run
        /// resumes from there.
        /// </summary>
        public void MontarSaldoContaCorrente(long codigoContaCorrente)
        {
            // Each repository gets its own context, and the snapshots written later by
            // IncluirSaldosContaCorrente use yet another one; they only see each other's work once
            // it has been committed.
            var movCCRepository = new MovimentoContaCorrenteRepository(new MelbeTroContext());
            var ctcRepository = new ContaCorrenteRepository(new MelbeTroContext());
            var sccRepository = new SaldosContaCorrenteRepository(new MelbeTroContext());
            // agora is taken once, so the fallback start and the "yesterday" limit of the loop
            // come from the same instant.
            var agora = DateTime.Now;
            //Verificando se existe o primeiro saldo na conta-corrente
            var saldoInicial = sccRepository.Buscar(c => c.ctc_id == codigoContaCorrente);
            // An account without any snapshot gets a zero-balance row dated 1753-01-01, which this
            // method and Incluir treat as the starting marker.
            if (saldoInicial == null)
            {
                saldoInicial = new SaldosContaCorrente(codigoContaCorrente, new DateTime(1753, 01, 01), 0);
                sccRepository.Inserir(saldoInicial);
                sccRepository.Commit();
            }
            var contaCorrente = ctcRepository.BuscarPorId(codigoContaCorrente);
            var dataHoraAtual = DataHelpers.RetornaDataComHoraAtual();
            // Picks the snapshot that OrdenarPor("-scc_datahora") puts first among those before
            // dataHoraAtual; its balance seeds the running total. First() throws when no snapshot
            // qualifies, which the 1753 row inserted above normally prevents.
            var ultimoFechamentoSaldo = sccRepository.Consultar(c => c.ctc_id == codigoContaCorrente && c.scc_datahora < dataHoraAtual).OrdenarPor("-scc_datahora").First();
            // By default the computation resumes from the closing date stored on the account.
            var dataNovoFechamento = contaCorrente.ctc_dataultimofechamento;
            // The start is recomputed when the chosen snapshot is the 1753 marker or the stored
            // closing date is before 2000. A new account from Incluir meets both conditions,
            // because its closing date is set to 1753.
            if(ultimoFechamentoSaldo.scc_datahora == new DateTime(1753, 01, 01) || contaCorrente.ctc_dataultimofechamento < new DateTime(2000,1,1))
            {
                RepositoryBase<SaldosContaCorrente> _repSaldoContaCorrente = new RepositoryBase<SaldosContaCorrente>(new MelbeTroContext());
                // Newest snapshot of the account, read by raw SQL and limited to one row.
                var comandoSaldo = "select * from saldoscontacorrente where ctc_id = " + codigoContaCorrente.ToString() + " order by scc_datahora desc limit 1 ";
                var possuiSaldoContaCorrente = _repSaldoContaCorrente.ComandoSql(comandoSaldo);
                if(possuiSaldoContaCorrente.Count() > 0)
                {
                    // When even the newest snapshot is the marker or is dated before 2000, the
                    // start comes from the first movement rather than from a snapshot.
                    if (possuiSaldoContaCorrente.First().scc_datahora == new DateTime(1753, 01, 01) || possuiSaldoContaCorrente.First().scc_datahora < new DateTime(2000, 1, 1))
                    {
                        RepositoryBase<MovimentoContaCorrenteDTO> _repMovimentoContaCorrente = new RepositoryBase<MovimentoContaCorrenteDTO>(new MelbeTroContext());
                        // Earliest cash-moving movement (mcc_naomovimentacaixa false) dated before
                        // dataHoraAtual, oldest first, one row.
                        var comandoMovimentoContaCorrete = "select * from movimentoContaCorrente where ctc_id = " + codigoContaCorrente.ToString() + " and mcc_naomovimentacaixa = false and MovimentoContaCorrente.mcc_dataHora < '" + dataHoraAtual.ToString("yyyy-MM-dd HH:mm:ss") + "' order by MovimentoContaCorrente.mcc_dataHora asc limit 1 ";
                        var buscarMovimentoContaCorrete = _repMovimentoContaCorrente.ComandoSql(comandoMovimentoContaCorrete);
                        if (buscarMovimentoContaCorrete.Count() > 0)
                        {                                                       
                            // Starts one day before that movement so the first window covers it.
                            // For example, a first movement on day 10 at 14:00 gives a start of
                            // day 9 at 14:00, and the first window then runs from day 9 14:00:00
                            // to day 10 23:59:59.
                            dataNovoFechamento = buscarMovimentoContaCorrete.First().mcc_dataHora.AddDays(-1);
                        }
                        else
                        {
                            // With no movement at all the start is two days ago. With agora on day
                            // 10 at 14:00 the start is day 8 14:00, and the loop runs a single
                            // window ending day 9 23:59:59.
                            dataNovoFechamento = agora.AddDays(-2);
                        }
                    }
                    else
                    {
                        // A real snapshot exists, so computation resumes at its timestamp even
                        // though the stored closing date is old.
                        dataNovoFechamento = possuiSaldoContaCorrente.First().scc_datahora;
                    }
                  
                }
                else
                {
                    // Same derivation from the earliest cash-moving movement, for the case where
                    // the raw query returned no snapshot at all.
                    RepositoryBase<MovimentoContaCorrenteDTO> _repMovimentoContaCorrente = new RepositoryBase<MovimentoContaCorrenteDTO>(new MelbeTroContext());
                    var comandoMovimentoContaCorrete = "select * from movimentoContaCorrente where ctc_id = " + codigoContaCorrente.ToString() + " and mcc_naomovimentacaixa = false and MovimentoContaCorrente.mcc_dataHora < '" + dataHoraAtual.ToString("yyyy-MM-dd HH:mm:ss") + "' order by MovimentoContaCorrente.mcc_dataHora asc limit 1 ";
                    var buscarMovimentoContaCorrete = _repMovimentoContaCorrente.ComandoSql(comandoMovimentoContaCorrete);
                    if(buscarMovimentoContaCorrete.Count() > 0)
                    {
                        dataNovoFechamento = buscarMovimentoContaCorrete.First().mcc_dataHora.AddDays(-1);
                    }
                    else
                    {
                        dataNovoFechamento = agora.AddDays(-2);
                    }

                }
            }


            // Seed of the running balance: the balance of the snapshot chosen above, which is 0
            // when that snapshot is the 1753 marker.
            var saldoAnterior = ultimoFechamentoSaldo.scc_saldo;
            //Passo a passo filetando datas até o dia anteior
            var ontem = agora.Date.AddDays(-1);
            // Each iteration handles one window and moves dataNovoFechamento to its end. Example
            // with agora on day 10 at 14:00, so ontem is day 9 00:00, and a start of day 7 00:00.
            // Window one runs day 7 00:00:00 to day 8 23:59:59; window two runs day 8 23:59:59 to
            // day 9 23:59:59. Day 9 23:59:59 is not before day 9 00:00, so the loop stops.
            while (dataNovoFechamento < ontem)
            {
                // The window start keeps the time of dataNovoFechamento, while the end is the next
                // calendar day at 23:59:59. The first window can therefore span more than one day,
                // and each later window begins at the previous end.
                var datainicio = dataNovoFechamento.ToString("yyyy-MM-dd HH:mm:ss");
                var datafim = dataNovoFechamento.AddDays(1).ToString("yyyy-MM-dd 23:59:59");
                var comandoSql = " select ";
                // Net for the window: the sum of valor + juros + multa − desconto over credits,
                // minus the same sum over debits. Nulls count as 0, movements flagged
                // mcc_naomovimentacaixa are left out, and BETWEEN includes both window ends. For
                // example, a credit of 100 with 5 juros and a debit of 30 with 2 desconto give 105
                // − 28 = 77.
                comandoSql += " (((select coalesce(sum(coalesce(mcc_valor,0)+coalesce(mcc_valorjuros,0)+coalesce(mcc_valormulta,0)-coalesce(mcc_valordesconto,0)),0) from movimentoContaCorrente where mcc_entradasaida = '"+(int)CreditoDebito.Credito+ "' and ctc_id = contaCorrente.ctc_id and MovimentoContaCorrente.mcc_naomovimentacaixa = false and MovimentoContaCorrente.mcc_dataHora between '"+datainicio+"' and '"+datafim+ "')) - " +
                    " (select  coalesce(sum(coalesce(mcc_valor,0)+coalesce(mcc_valorjuros,0)+coalesce(mcc_valormulta,0)-coalesce(mcc_valordesconto,0)),0) from movimentoContaCorrente where mcc_entradasaida = '" + (int)CreditoDebito.Debito+ "' and ctc_id = contaCorrente.ctc_id and MovimentoContaCorrente.mcc_naomovimentacaixa = false and MovimentoContaCorrente.mcc_dataHora between '" + datainicio + "' and '" + datafim + "')) as saldo ";
                // Selecting from contaCorrente by id yields one row, which the correlated
                // subqueries reach through contaCorrente.ctc_id.
                comandoSql += " from contaCorrente where contaCorrente.ctc_id =" + codigoContaCorrente.ToString();
                var repoAssitente = new RepositoryBase<ContaCorrenteDTO>(new MelbeTroContext());
                var saldosql = repoAssitente.ComandoSql(comandoSql);
                var dto = saldosql.First();
                // coalesce keeps the SQL saldo from being null, so .Value holds; the window net is
                // added to the previous running total.
                var saldoAtual = saldoAnterior + dto.saldo.Value;
                saldoAnterior = saldoAtual;
                // The end string of the window is parsed back; it becomes both the snapshot
                // timestamp and the next window's start.
                dataNovoFechamento = datafim.ToDateTime();
                // Each window is inserted and committed on its own, so the snapshots already
                // written stay in place if a later window fails.
                IncluirSaldosContaCorrente(saldoInicial.ctc_id, dataNovoFechamento, saldoAtual);
            }
            //Salvando o ultimo fechamento no dia anterior para não recalcular no dia de hoje.
            ctcRepository.BuscarPorId(codigoContaCorrente).SetCtc_dataUltimoFechamento(dataNovoFechamento);
            // Editar and Commit persist the new closing date; when the loop did not run, the date
            // written is the start chosen above.
            ctcRepository.Editar(contaCorrente);
            ctcRepository.Commit();
        }
        /// <summary>
        /// Sums, over a comma-separated list of account ids, each account's newest snapshot balance
        /// dated on a day strictly before dataLancamento at codigoLocal. Accounts with no such
        /// snapshot add nothing, and a null list returns 0. For example, ids "3,7" with prior
        /// balances 150 and -20 return 130.
        /// </summary>
        public decimal? BuscarSaldoAnteriorContaCorrente(int codigoEmpresa, long codigoLocal, DateTime dataLancamento, string codigoContaCorrente, long? contaGerencial = null)
        {
            // Truncating to midnight makes the cast(... as date) < {3} comparison exclude the
            // whole launch day.
            dataLancamento = new DateTime(dataLancamento.Year, dataLancamento.Month, dataLancamento.Day, 0, 0, 0);
            // Placeholders index this list in order: {0} company, {1} codigoLocal, {2} the raw
            // list string, {3} the truncated date, and {4}, added per account, the parsed id.
            var prms = new List<object>();
            prms.Add(codigoEmpresa);
            prms.Add(codigoLocal);
            prms.Add(codigoContaCorrente);
            prms.Add(dataLancamento);
            var repoAssitente = new RepositoryBase<LancamentoCaixaDTO>(new MelbeTroContext());
            decimal? saldoAnterior = 0;
            // A null list becomes an empty array, so the loop is skipped and the starting 0 is
            // returned.
            var contasCorrentes = codigoContaCorrente != null ? codigoContaCorrente.Split(',') : new string[] { };
            //Buscar Saldos das contas correntes           
            foreach (var i in contasCorrentes)
            {
                long codigoConta;
                // An entry that does not parse leaves codigoConta at 0.
                long.TryParse(i, out codigoConta);
                // Copies the shared parameters, so each account appends its own {4} without the
                // list growing across iterations.
                var prmsConta = new List<object>(prms);
                prmsConta.Add(codigoConta);
                // The outer query returns the balance of the snapshot whose timestamp equals the
                // newest prior timestamp found by the inner query for the same account and local.
                var dopSql = @"(select coalesce(scc.scc_saldo,0) as saldoAnterior
                            from SaldosContaCorrente as scc inner join ContaCorrente on(ContaCorrente.ctc_id = scc.ctc_id) where ";
                if (codigoContaCorrente != null)
                {
                    dopSql += "scc.ctc_id in({4}) and ";
                }
                dopSql += "scc.scc_datahora = (select SaldosContaCorrente.scc_datahora from SaldosContaCorrente inner join ContaCorrente on(ContaCorrente.ctc_id = SaldosContaCorrente.ctc_id) where cast(SaldosContaCorrente.scc_datahora as date) < {3}  and contacorrente.loc_id = {1}";
                if (codigoContaCorrente != null)
                {
                    dopSql += " and SaldosContaCorrente.ctc_id in ({4})";
                }
                dopSql += @" order by SaldosContaCorrente.scc_datahora desc limit 1) and ContaCorrente.loc_id = {1} order by scc.scc_datahora desc limit 1)";
                // FirstOrDefault yields null when the account has no snapshot before that day.
                var registrosAssitente = repoAssitente.ComandoSql(dopSql, prmsConta).FirstOrDefault();
                if (registrosAssitente != null)
                {
                    // Adds this account's prior balance to the total across the listed accounts.
                    saldoAnterior = saldoAnterior + registrosAssitente.saldoAnterior;
                }
                else
                {
                    continue;
                }
            }
            return saldoAnterior;
        }

        /// <summary>
        /// Inserts one snapshot in its own context and commits at once. MontarSaldoContaCorrente
        /// uses it for each window, and Incluir uses it for the 1753 marker.
        /// </summary>
        public SaldosContaCorrente IncluirSaldosContaCorrente(long codigoContaCorrente, DateTime dataHoraSaldo, decimal saldoContaCorrente)
        {
            SaldosContaCorrenteRepository repositorio = new SaldosContaCorrenteRepository(new MelbeTroContext());
            SaldosContaCorrente saldoContaCorrenteInicial = new Domain.Entities.SaldosContaCorrente(codigoContaCorrente, dataHoraSaldo, saldoContaCorrente);
            repositorio.Inserir(saldoContaCorrenteInicial);
            repositorio.Commit();
            return saldoContaCorrenteInicial;
        }

        /// <summary>
        /// Deletes every snapshot of the account dated at or after dataInicialExcluir and moves the
        /// closing date back to the newest remaining snapshot, so the next MontarSaldoContaCorrente
        /// run recomputes from there. For example, snapshots on days 1, 2 and 3 with a cut at day 2
        /// leave only day 1, whose timestamp becomes the closing date. When nothing matches,
        /// nothing changes.
        /// </summary>
        public void removerSaldoContaCorrente(long contaCorrenteId, DateTime dataInicialExcluir)
        {
            SaldosContaCorrenteRepository _repSaldosContaCorrente = new SaldosContaCorrenteRepository(_contexto);
            // ToList loads the matches up front, so the deletions inside the loop do not disturb
            // the enumeration.
            var saldos = _repSaldosContaCorrente.Consultar(s => s.ctc_id == contaCorrenteId && s.scc_datahora >= dataInicialExcluir).ToList();

            if(saldos.Count() > 0)
            {

                foreach (var item in saldos)
                {
                    // Each row is reloaded by id through the same context and deleted with its own
                    // commit.
                    var saldoContaCorrente = _repSaldosContaCorrente.BuscarPorId(item.scc_id);
                    _repSaldosContaCorrente.Deletar(saldoContaCorrente);
                    _repSaldosContaCorrente.Commit();
                }
                
                // Newest remaining snapshot. If only the 1753 marker is left, the closing date
                // becomes that marker, and MontarSaldoContaCorrente then takes its recompute
                // branch.
                var ultimoSaldo = _repSaldosContaCorrente.Consultar(c => c.ctc_id == contaCorrenteId).OrdenarPor("-scc_datahora").FirstOrDefault();

                // If every snapshot was deleted, the closing date is left as it was.
                if (ultimoSaldo != null)
                {
                    ContaCorrenteRepository _repCtc = new ContaCorrenteRepository(_contexto);
                    var contaCorrente = _repCtc.BuscarPorId(contaCorrenteId);
                    contaCorrente.SetCtc_dataUltimoFechamento(ultimoSaldo.scc_datahora);
                    _repCtc.Editar(contaCorrente);
                    _repCtc.Commit();
                }
            }
            
        }
        /// <summary>
        /// Returns one account of the company, located at codigoLocal or with no local, with two
        /// computed columns. SaldosConta is the newest snapshot balance. saldo adds to it the
        /// credits minus debits (valor + juros + multa − desconto, cash-moving only) dated at or
        /// after that snapshot. For example, a snapshot of 500 with 120 in credits and 45 in debits
        /// since then gives saldo 575 and SaldosConta 500.
        /// </summary>
        public IQueryable<ContaCorrenteDTO> RetornaSaldoPdv(int codigoEmpresa, long codigoLocal, long contaCorrenteId)
        {
            RepositoryBase<ContaCorrenteDTO> _reploc = new RepositoryBase<ContaCorrenteDTO>(new MelbeTroContext());
            // Placeholder order: {0} local, {1} company, {2} account.
            var prms = new List<object>();
            prms.Add(codigoLocal);
            prms.Add(codigoEmpresa);
            prms.Add(contaCorrenteId);
            // The left join to SaldosContaCorrente repeats the account once per snapshot; distinct
            // collapses those rows back into one.
            string comandoSql = @" select distinct contaCorrente.loc_id, contaCorrente.ctc_id, contaCorrente.ctc_descricao, contaCorrente.ctc_numeroconta, contaCorrente.ctc_numeroagencia, contaCorrente.ctc_cepagencia,ContaCorrente.tcc_id,TipoContaCorrente.tcc_descricao,TipoContaCorrente.tcc_tipoconta,
                        ContaCorrente.ctc_limitecredito, contaCorrente.ctc_ativo, banco.ban_id, banco.ban_descricao,ContaCorrente.ctc_emailgerente,
                         contaCorrente.ctc_observacoes,contacorrente.ctc_ufagencia,ContaCorrente.ctc_cidadeagencia, ContaCorrente.ctc_complementoagencia,ContaCorrente.ctc_bairroagencia,ContaCorrente.ctc_enderecoagencia,ContaCorrente.ctc_nroagencia,
                         ContaCorrente.ctc_gerenteconta,ContaCorrente.ctc_digitoverificadoragencia,ContaCorrente.ctc_digitoverificadorconta, ContaCorrente.ctc_fonegerente, ContaCorrente.ctc_unidadeatendimento,ContaCorrente.ctc_datasaldoinicial,
                         (coalesce((select coalesce(SaldosContaCorrente.scc_saldo,0) from SaldosContaCorrente where ContaCorrente.ctc_id = SaldosContaCorrente.ctc_id order by SaldosContaCorrente.scc_datahora desc limit 1),0) + 
                            ((select coalesce(sum(MovimentoContaCorrente.mcc_valor),0) + coalesce(sum(MovimentoContaCorrente.mcc_valorjuros),0) + coalesce(sum(MovimentoContaCorrente.mcc_valormulta),0) - coalesce(sum(MovimentoContaCorrente.mcc_valordesconto),0)  from MovimentoContaCorrente where MovimentoContaCorrente.mcc_entradasaida = " + (int)CreditoDebito.Credito +
                            @" and MovimentoContaCorrente.ctc_id = contaCorrente.ctc_id and MovimentoContaCorrente.mcc_naomovimentacaixa = false
                            and MovimentoContaCorrente.mcc_dataHora >= (select SaldosContaCorrente.scc_datahora from SaldosContaCorrente where ContaCorrente.ctc_id = SaldosContaCorrente.ctc_id 
                            order by SaldosContaCorrente.scc_datahora desc limit 1)) -
                            (select coalesce(sum(MovimentoContaCorrente.mcc_valor), 0) + coalesce(sum(MovimentoContaCorrente.mcc_valorjuros), 0) + coalesce(sum(MovimentoContaCorrente.mcc_valormulta), 0) - coalesce(sum(MovimentoContaCorrente.mcc_valordesconto), 0) from movimentoContaCorrente where mcc_entradasaida = " + (int)CreditoDebito.Debito + @" and ctc_id = contaCorrente.ctc_id and MovimentoContaCorrente.mcc_naomovimentacaixa = false
                            and MovimentoContaCorrente.mcc_dataHora >= (select SaldosContaCorrente.scc_datahora from SaldosContaCorrente where ContaCorrente.ctc_id = SaldosContaCorrente.ctc_id 
                            order by SaldosContaCorrente.scc_datahora desc limit 1)))) as saldo,
                         coalesce((select coalesce(scc.scc_saldo,0) from SaldosContaCorrente as scc
                         where contaCorrente.ctc_id = scc.ctc_id and scc.scc_datahora = (select SaldosContaCorrente.scc_datahora from SaldosContaCorrente where ContaCorrente.ctc_id = SaldosContaCorrente.ctc_id
                         order by SaldosContaCorrente.scc_datahora desc limit 1)),0) as SaldosConta
                         from contaCorrente 
                         left join SaldosContaCorrente on (ContaCorrente.ctc_id = SaldosContaCorrente.ctc_id)
                         left join banco on (contaCorrente.ban_id = banco.ban_id)
                         inner join TipoContaCorrente on (TipoContaCorrente.tcc_id = ContaCorrente.tcc_id) 
                         WHERE (contaCorrente.emp_id = {1} and (contaCorrente.loc_id = {0} or contaCorrente.loc_id is null) and contaCorrente.ctc_id = {2})";


            return _reploc.ComandoSql(comandoSql, prms); ;

        }

        /// <summary>
        /// Lists the company's accounts at a local with saldo and SaldosConta computed as in
        /// RetornaSaldoPdv, but gated by contacorrente_usuario. When the gate applies, both figures
        /// are counted only through links to codigoUsuario, so a user without a link sees 0. An
        /// optional text filter narrows the list.
        /// </summary>
        public IQueryable<ContaCorrenteDTO> Listar(long codigoUsuario, int codigoEmpresa, long codigoLocal, string filtro = null)
        {
            RepositoryBase<ContaCorrenteDTO> _reploc = new RepositoryBase<ContaCorrenteDTO>(new MelbeTroContext());
            var prms = new List<object>();

            prms.Add(codigoEmpresa);

            // When the given local is a distribution center, {1} becomes the company's
            // non-distribution local with the same CNPJ number; otherwise the given local is used.
            RepositoryBase<Local> repLocal = new RepositoryBase<Local>(new MelbeTroContext());
            var local = repLocal.BuscarPorId(codigoLocal);
            var cnpj = "";
            if (local.loc_centrodistribuicao)
            {
                cnpj = local.loc_cnpj.Numero;
                var localDistribuicao = repLocal.Buscar(c => c.emp_id == codigoEmpresa && c.loc_cnpj.Numero.Equals(cnpj) && c.loc_centrodistribuicao == false);
                prms.Add(localDistribuicao.loc_id);
            }
            else
            {
                prms.Add(codigoLocal);
            }
           
            // {2} is the user whose links decide which balances are visible.
            prms.Add(codigoUsuario);

            // The saldo gate asks whether this account has any user link. The SaldosConta gate
            // asks whether any account at the same loc_id has a link, so an unlinked account at
            // such a local shows SaldosConta 0 to every user. Accounts with a null loc_id never
            // satisfy the loc_id equality and always take the ungated branch.
            string comandoSql = @" 
                select 
                contaCorrente.loc_id, contaCorrente.ctc_id, contaCorrente.ctc_descricao, contaCorrente.ctc_numeroconta, 
                contaCorrente.ctc_numeroagencia, contaCorrente.ctc_cepagencia,ContaCorrente.tcc_id,TipoContaCorrente.tcc_descricao,TipoContaCorrente.tcc_tipoconta,
                ContaCorrente.ctc_limitecredito, contaCorrente.ctc_ativo, banco.ban_id, banco.ban_descricao,ContaCorrente.ctc_emailgerente,
                contaCorrente.ctc_observacoes,contacorrente.ctc_ufagencia,ContaCorrente.ctc_cidadeagencia, ContaCorrente.ctc_complementoagencia,ContaCorrente.ctc_bairroagencia,ContaCorrente.ctc_enderecoagencia,ContaCorrente.ctc_nroagencia,
                ContaCorrente.ctc_gerenteconta,ContaCorrente.ctc_digitoverificadoragencia,ContaCorrente.ctc_digitoverificadorconta, ContaCorrente.ctc_fonegerente, ContaCorrente.ctc_unidadeatendimento,ContaCorrente.ctc_datasaldoinicial,
                 case when 
	                           (select count(contacorrente_usuario.usu_id) from contacorrente_usuario
	                           inner join ContaCorrente as cta on (cta.ctc_id = contacorrente_usuario.ctc_id)
	                           where ContaCorrente.loc_id = cta.loc_id and ContaCorrente.ctc_id = cta.ctc_id) > 0 
                           then     
	                           (coalesce((select coalesce(SaldosContaCorrente.scc_saldo,0) from SaldosContaCorrente 
	                           inner join contacorrente_usuario on (contacorrente_usuario.ctc_id = SaldosContaCorrente.ctc_id) 
	                           where ContaCorrente.ctc_id = SaldosContaCorrente.ctc_id and contacorrente_usuario.usu_id = {2}
	                           and SaldosContaCorrente.scc_datahora = 
	                           (select max(scc.scc_datahora)as scc_datahora  from saldoscontacorrente scc where scc.ctc_id= ContaCorrente.ctc_id
	                           )
	                           ),0) +
	                           ((select coalesce(sum(MovimentoContaCorrente.mcc_valor),0) + coalesce(sum(MovimentoContaCorrente.mcc_valorjuros),0) + coalesce(sum(MovimentoContaCorrente.mcc_valormulta),0) - coalesce(sum(MovimentoContaCorrente.mcc_valordesconto),0)  from MovimentoContaCorrente 
	                           inner join contacorrente_usuario on (contacorrente_usuario.ctc_id = MovimentoContaCorrente.ctc_id)
	                           where MovimentoContaCorrente.mcc_entradasaida = " + (int)CreditoDebito.Credito + @" and MovimentoContaCorrente.mcc_naomovimentacaixa = false
	                           and MovimentoContaCorrente.ctc_id = contaCorrente.ctc_id and contacorrente_usuario.usu_id = {2}
	                           and MovimentoContaCorrente.mcc_dataHora >= (select SaldosContaCorrente.scc_datahora from SaldosContaCorrente where ContaCorrente.ctc_id = SaldosContaCorrente.ctc_id 
	                           order by SaldosContaCorrente.scc_datahora desc limit 1)) -
	                           (select coalesce(sum(MovimentoContaCorrente.mcc_valor),0) + coalesce(sum(MovimentoContaCorrente.mcc_valorjuros),0) + coalesce(sum(MovimentoContaCorrente.mcc_valormulta),0) - coalesce(sum(MovimentoContaCorrente.mcc_valordesconto),0) from movimentoContaCorrente 
	                           inner join contacorrente_usuario on (contacorrente_usuario.ctc_id = MovimentoContaCorrente.ctc_id)
	                           where mcc_entradasaida = " + (int)CreditoDebito.Debito + @" and MovimentoContaCorrente.mcc_naomovimentacaixa = false and contacorrente_usuario.usu_id = {2}
	                           and MovimentoContaCorrente.ctc_id = contaCorrente.ctc_id  and MovimentoContaCorrente.mcc_dataHora >= (select SaldosContaCorrente.scc_datahora from SaldosContaCorrente where ContaCorrente.ctc_id = SaldosContaCorrente.ctc_id 
	                           order by SaldosContaCorrente.scc_datahora desc limit 1)))
	                           )         
                           else
	                           (coalesce((select coalesce(SaldosContaCorrente.scc_saldo,0) from SaldosContaCorrente where ContaCorrente.ctc_id = SaldosContaCorrente.ctc_id order by SaldosContaCorrente.scc_datahora desc limit 1),0) +           
	                           ((select coalesce(sum(MovimentoContaCorrente.mcc_valor),0) + coalesce(sum(MovimentoContaCorrente.mcc_valorjuros),0) + coalesce(sum(MovimentoContaCorrente.mcc_valormulta),0) - coalesce(sum(MovimentoContaCorrente.mcc_valordesconto),0)  from MovimentoContaCorrente where MovimentoContaCorrente.mcc_entradasaida = " + (int)CreditoDebito.Credito +@"
	                           and MovimentoContaCorrente.ctc_id = contaCorrente.ctc_id and MovimentoContaCorrente.mcc_naomovimentacaixa = false
	                           and MovimentoContaCorrente.mcc_dataHora >= (select SaldosContaCorrente.scc_datahora from SaldosContaCorrente where ContaCorrente.ctc_id = SaldosContaCorrente.ctc_id 
	                           order by SaldosContaCorrente.scc_datahora desc limit 1)) -
	                           (select coalesce(sum(MovimentoContaCorrente.mcc_valor),0) + coalesce(sum(MovimentoContaCorrente.mcc_valorjuros),0) + coalesce(sum(MovimentoContaCorrente.mcc_valormulta),0) - coalesce(sum(MovimentoContaCorrente.mcc_valordesconto),0) from movimentoContaCorrente where mcc_entradasaida = " + (int)CreditoDebito.Debito + @"
	                           and ctc_id = contaCorrente.ctc_id and MovimentoContaCorrente.mcc_naomovimentacaixa = false  and MovimentoContaCorrente.mcc_dataHora >= (select SaldosContaCorrente.scc_datahora from SaldosContaCorrente where ContaCorrente.ctc_id = SaldosContaCorrente.ctc_id 
	                           order by SaldosContaCorrente.scc_datahora desc limit 1)))
	                       ) end as saldo,
                           case when 
	                           (select count(contacorrente_usuario.usu_id) from contacorrente_usuario
	                           inner join ContaCorrente as cta on (cta.ctc_id = contacorrente_usuario.ctc_id)
	                           where ContaCorrente.loc_id = cta.loc_id) > 0 
                           then         
	                           coalesce((select coalesce(scc.scc_saldo,0) from SaldosContaCorrente as scc
	                           inner join contacorrente_usuario on (contacorrente_usuario.ctc_id = scc.ctc_id) 
	                           where contaCorrente.ctc_id = scc.ctc_id and contacorrente_usuario.usu_id = {2} and scc.scc_datahora = (select SaldosContaCorrente.scc_datahora from SaldosContaCorrente where ContaCorrente.ctc_id = SaldosContaCorrente.ctc_id
	                           order by SaldosContaCorrente.scc_datahora desc limit 1)),0) 
                           else 
	                           coalesce((select coalesce(scc.scc_saldo,0) from SaldosContaCorrente as scc    
	                           where contaCorrente.ctc_id = scc.ctc_id
	                           order by scc.scc_datahora desc limit 1),0
                           	) end as SaldosConta
    
               from contaCorrente 
               left join SaldosContaCorrente on (ContaCorrente.ctc_id = SaldosContaCorrente.ctc_id)
               left join banco on (contaCorrente.ban_id = banco.ban_id)
               inner join TipoContaCorrente on (TipoContaCorrente.tcc_id = ContaCorrente.tcc_id) 
               left join contacorrente_usuario on (ContaCorrente.ctc_id = contacorrente_usuario.ctc_id and contacorrente_usuario.usu_id = {2})
               WHERE (contaCorrente.emp_id = {0} and (contaCorrente.loc_id = {1} or contaCorrente.loc_id is null))
               ";

            // Matches description, account number or agency number case-insensitively with % on
            // both sides, or an account id equal to the number parsed from
            // filtro.RetornaNumeros(); if that does not parse, idFiltro is 0. For example, filtro
            // "12" matches descriptions containing 12 as well as account id 12.
            if (!string.IsNullOrEmpty(filtro))
            {
                prms.Add('%' + filtro + '%');
                int.TryParse(filtro.RetornaNumeros(), out int idFiltro);
                comandoSql += @" and (contaCorrente.ctc_descricao ilike {3} or contaCorrente.ctc_numeroconta ilike {3} or contaCorrente.ctc_numeroagencia 
                          ilike {3} or contaCorrente.ctc_id = " + idFiltro + ")";
            }
            // Grouping by every selected account column collapses the rows repeated by the
            // snapshot and user joins.
            comandoSql += @" group by contaCorrente.loc_id, contaCorrente.ctc_id, contaCorrente.ctc_descricao, contaCorrente.ctc_numeroconta,ContaCorrente.ctc_digitoverificadoragencia,ContaCorrente.ctc_digitoverificadorconta, contaCorrente.ctc_numeroagencia,contaCorrente.ctc_cepagencia,ContaCorrente.ctc_gerenteconta, ContaCorrente.ctc_fonegerente, 
                      contaCorrente.ctc_observacoes,contaCorrente.ctc_ativo,ContaCorrente.ctc_limitecredito, banco.ban_id, banco.ban_descricao,ContaCorrente.tcc_id,TipoContaCorrente.tcc_descricao,TipoContaCorrente.tcc_tipoconta,ContaCorrente.ctc_emailgerente,
                      ContaCorrente.ctc_ufagencia,ContaCorrente.ctc_cidadeagencia, ContaCorrente.ctc_complementoagencia,ContaCorrente.ctc_bairroagencia,ContaCorrente.ctc_enderecoagencia,ContaCorrente.ctc_nroagencia, ContaCorrente.ctc_unidadeatendimento,ContaCorrente.ctc_datasaldoinicial";
            _reploc.ComandoSql(comandoSql, prms);
            return _reploc.ComandoSql(comandoSql, prms);

        }

        /// <summary>
        /// Active accounts of the company at the local or with no local, without balances.
        /// Placeholders are {0} local and {1} company, with {2} used by the optional filter.
        /// </summary>
        public IQueryable<ContaCorrenteDTO> ListarAtivos(int codigoEmpresa, long codigoLocal, string filtro = null)
        {
            RepositoryBase<ContaCorrenteDTO> _reploc = new RepositoryBase<ContaCorrenteDTO>(new MelbeTroContext());
            var prms = new List<object>();
            prms.Add(codigoLocal);
            prms.Add(codigoEmpresa);

            string comandoSql = @"select contaCorrente.ctc_id, contaCorrente.ctc_descricao, contaCorrente.ctc_numeroconta, contaCorrente.ctc_numeroagencia, 
                        contaCorrente.ctc_ativo, banco.ban_id, banco.ban_descricao
                        from contaCorrente 
						left join banco on (contaCorrente.ban_id = banco.ban_id)
						where ContaCorrente.ctc_ativo = true and contaCorrente.emp_id = {1} and (contaCorrente.loc_id = {0} or contaCorrente.loc_id is null)";
            if (!string.IsNullOrEmpty(filtro))
            {
                prms.Add('%' + filtro + '%');
                int.TryParse(filtro.RetornaNumeros(), out int idFiltro);
                comandoSql += @" and (contaCorrente.ctc_descricao ilike {2} or contaCorrente.ctc_numeroconta ilike {2} or contaCorrente.ctc_numeroagencia ilike {2} or contaCorrente.ctc_id = " + idFiltro + ")";
            }
            return _reploc.ComandoSql(comandoSql, prms);

        }

        /// <summary>
        /// Same as ListarAtivos, limited further to accounts whose type has tcc_tipoconta equal to
        /// tipoConta ({2}), which moves the filter to {3}. Accounts without a type never match the
        /// type condition.
        /// </summary>
        public IQueryable<ContaCorrenteDTO> AtivosTipoConta(int codigoEmpresa, long codigoLocal, int tipoConta, string filtro = null)
        {
            RepositoryBase<ContaCorrenteDTO> _reploc = new RepositoryBase<ContaCorrenteDTO>(new MelbeTroContext());
            var prms = new List<object>();
            prms.Add(codigoLocal);
            prms.Add(codigoEmpresa);            
            prms.Add(tipoConta);

            string comandoSql = @"select contaCorrente.emp_id, contaCorrente.loc_id,contaCorrente.ctc_id, contaCorrente.ctc_descricao, contaCorrente.ctc_numeroconta, contaCorrente.ctc_numeroagencia, 
                           contaCorrente.ctc_ativo, banco.ban_id, banco.ban_descricao
                           from contaCorrente 
                           left join banco on (contaCorrente.ban_id = banco.ban_id)
                           left join tipoContaCorrente on(ContaCorrente.tcc_id = tipocontacorrente.tcc_id)
                           where ContaCorrente.ctc_ativo = true and contaCorrente.emp_id = {1} and (contaCorrente.loc_id = {0} or 
                           contaCorrente.loc_id is null) and tipocontacorrente.tcc_tipoconta = {2}";
            if (!string.IsNullOrEmpty(filtro))
            {
                prms.Add('%' + filtro + '%');
                int.TryParse(filtro.RetornaNumeros(), out int idFiltro);
                comandoSql += @" and (contaCorrente.ctc_descricao ilike {3} or contaCorrente.ctc_numeroconta ilike {3} or contaCorrente.ctc_numeroagencia ilike {3} or contaCorrente.ctc_id = " + idFiltro + ")";
            }
            return _reploc.ComandoSql(comandoSql, prms);

        }

        /// <summary>
        /// Active accounts with saldo and SaldosConta shaped as in RetornaSaldoPdv. Here, though,
        /// the movement sums use mcc_valor alone, without juros, multa or desconto, and no user
        /// gating applies. Placeholders are {0} company and {1} local.
        /// </summary>
        public IQueryable<ContaCorrenteDTO> ListarContaCorrente(int codigoEmpresa, long codigoLocal, string filtro = null)
        {
            RepositoryBase<ContaCorrenteDTO> _reploc = new RepositoryBase<ContaCorrenteDTO>(new MelbeTroContext());
            var prms = new List<object>();
            prms.Add(codigoEmpresa);
            prms.Add(codigoLocal);
            string comandoSql = @"select ContaCorrente.ctc_id, ContaCorrente.ctc_descricao, ContaCorrente.ctc_numeroconta, ContaCorrente.ctc_numeroagencia, 
                         ContaCorrente.ctc_ativo, banco.ban_id, banco.ban_descricao,ContaCorrente.ctc_gerenteconta, ContaCorrente.ctc_limitecredito, ContaCorrente.ctc_fonegerente,
                         (coalesce((select coalesce(SaldosContaCorrente.scc_saldo,0) from SaldosContaCorrente where ContaCorrente.ctc_id = SaldosContaCorrente.ctc_id order by SaldosContaCorrente.scc_datahora desc limit 1),0) + 
                            ((select coalesce(sum(MovimentoContaCorrente.mcc_valor),0) from MovimentoContaCorrente where MovimentoContaCorrente.mcc_entradasaida = " + (int)CreditoDebito.Credito+ " and MovimentoContaCorrente.ctc_id = contaCorrente.ctc_id  and MovimentoContaCorrente.mcc_naomovimentacaixa = false" +
                            " and MovimentoContaCorrente.mcc_dataHora >= (select SaldosContaCorrente.scc_datahora from SaldosContaCorrente where ContaCorrente.ctc_id = SaldosContaCorrente.ctc_id " +
                            "order by SaldosContaCorrente.scc_datahora desc limit 1)) -" +
                                "(select coalesce(sum(MovimentoContaCorrente.mcc_valor),0) from movimentoContaCorrente where mcc_entradasaida = " + (int)CreditoDebito.Debito + " and ctc_id = contaCorrente.ctc_id  and MovimentoContaCorrente.mcc_naomovimentacaixa = false" +
                                " and MovimentoContaCorrente.mcc_dataHora >= (select SaldosContaCorrente.scc_datahora from SaldosContaCorrente where ContaCorrente.ctc_id = SaldosContaCorrente.ctc_id " +
                                "order by SaldosContaCorrente.scc_datahora desc limit 1)))) as saldo,\r\n" +
                         "coalesce((select coalesce(scc.scc_saldo,0) from SaldosContaCorrente as scc\r\n" +
                         "where contaCorrente.ctc_id = scc.ctc_id and scc.scc_datahora = (select SaldosContaCorrente.scc_datahora from SaldosContaCorrente where ContaCorrente.ctc_id = SaldosContaCorrente.ctc_id\r\n" +
                         "order by SaldosContaCorrente.scc_datahora desc limit 1)),0) as SaldosConta\r\n" +
                         @"from ContaCorrente 
                         left join SaldosContaCorrente on (ContaCorrente.ctc_id = SaldosContaCorrente.ctc_id)
                         left join banco on (contaCorrente.ban_id = banco.ban_id)
                         where contaCorrente.emp_id = {0} and (contaCorrente.loc_id = {1} or contaCorrente.loc_id is null) and ContaCorrente.ctc_ativo = true 
						group by contaCorrente.ctc_id, contaCorrente.ctc_descricao, contaCorrente.ctc_numeroconta, contaCorrente.ctc_numeroagencia,
                        ContaCorrente.ctc_gerenteconta, ContaCorrente.ctc_fonegerente,ContaCorrente.ctc_limitecredito,
                        ContaCorrente.ctc_ativo, banco.ban_id, banco.ban_descricao";

            return _reploc.ComandoSql(comandoSql, prms);
        }
        /// <summary>
        /// Active accounts with the user-gated balances of Listar, sorted by saldo from highest to
        /// lowest. tipoLancamento 2 keeps only accounts whose type has tcc_tipoconta 3, and any
        /// other value keeps the rest. Placeholders are {0} company, {1} local and {2} user.
        /// </summary>
        public IQueryable<ContaCorrenteSaldosDTO> ListarSaldoContaCorrente(long codigoUsuario, int codigoEmpresa, long codigoLocal, int tipoLancamento)
        {
            RepositoryBase<ContaCorrenteSaldosDTO> _reploc = new RepositoryBase<ContaCorrenteSaldosDTO>(new MelbeTroContext());
            var prms = new List<object>();
            prms.Add(codigoEmpresa);
            prms.Add(codigoLocal);
            prms.Add(codigoUsuario);

            string comandoSql = @"select contaCorrente.emp_id, contaCorrente.loc_id,contaCorrente.ctc_id, contaCorrente.ctc_descricao,ContaCorrente.ban_id,
                           case when 
	                           (select count(contacorrente_usuario.usu_id) from contacorrente_usuario
	                           inner join ContaCorrente as cta on (cta.ctc_id = contacorrente_usuario.ctc_id)
	                           where ContaCorrente.loc_id = cta.loc_id and ContaCorrente.ctc_id = cta.ctc_id) > 0 
                           then     
	                           (coalesce((select coalesce(SaldosContaCorrente.scc_saldo,0) from SaldosContaCorrente 
	                           inner join contacorrente_usuario on (contacorrente_usuario.ctc_id = SaldosContaCorrente.ctc_id) 
	                           where ContaCorrente.ctc_id = SaldosContaCorrente.ctc_id and contacorrente_usuario.usu_id = {2}
	                           and SaldosContaCorrente.scc_datahora = 
	                           (select max(scc.scc_datahora)as scc_datahora  from saldoscontacorrente scc where scc.ctc_id= ContaCorrente.ctc_id
	                           )
	                           ),0) +
	                           ((select coalesce(sum(MovimentoContaCorrente.mcc_valor),0) + coalesce(sum(MovimentoContaCorrente.mcc_valorjuros),0) + coalesce(sum(MovimentoContaCorrente.mcc_valormulta),0) - coalesce(sum(MovimentoContaCorrente.mcc_valordesconto),0)  from MovimentoContaCorrente 
	                           inner join contacorrente_usuario on (contacorrente_usuario.ctc_id = MovimentoContaCorrente.ctc_id)
	                           where MovimentoContaCorrente.mcc_entradasaida = " + (int)CreditoDebito.Credito+ @" and MovimentoContaCorrente.mcc_naomovimentacaixa = false
	                           and MovimentoContaCorrente.ctc_id = contaCorrente.ctc_id and contacorrente_usuario.usu_id = {2}
	                           and MovimentoContaCorrente.mcc_dataHora >= (select SaldosContaCorrente.scc_datahora from SaldosContaCorrente where ContaCorrente.ctc_id = SaldosContaCorrente.ctc_id 
	                           order by SaldosContaCorrente.scc_datahora desc limit 1)) -
	                           (select coalesce(sum(MovimentoContaCorrente.mcc_valor),0) + coalesce(sum(MovimentoContaCorrente.mcc_valorjuros),0) + coalesce(sum(MovimentoContaCorrente.mcc_valormulta),0) - coalesce(sum(MovimentoContaCorrente.mcc_valordesconto),0) from movimentoContaCorrente 
	                           inner join contacorrente_usuario on (contacorrente_usuario.ctc_id = MovimentoContaCorrente.ctc_id)
	                           where mcc_entradasaida = " + (int)CreditoDebito.Debito + @" and MovimentoContaCorrente.mcc_naomovimentacaixa = false and contacorrente_usuario.usu_id = {2}
	                           and MovimentoContaCorrente.ctc_id = contaCorrente.ctc_id  and MovimentoContaCorrente.mcc_dataHora >= (select SaldosContaCorrente.scc_datahora from SaldosContaCorrente where ContaCorrente.ctc_id = SaldosContaCorrente.ctc_id 
	                           order by SaldosContaCorrente.scc_datahora desc limit 1)))
	                           )         
                           else
	                           (coalesce((select coalesce(SaldosContaCorrente.scc_saldo,0) from SaldosContaCorrente where ContaCorrente.ctc_id = SaldosContaCorrente.ctc_id order by SaldosContaCorrente.scc_datahora desc limit 1),0) +           
	                           ((select coalesce(sum(MovimentoContaCorrente.mcc_valor),0) + coalesce(sum(MovimentoContaCorrente.mcc_valorjuros),0) + coalesce(sum(MovimentoContaCorrente.mcc_valormulta),0) - coalesce(sum(MovimentoContaCorrente.mcc_valordesconto),0)  from MovimentoContaCorrente where MovimentoContaCorrente.mcc_entradasaida = " + (int)CreditoDebito.Credito + @"
	                           and MovimentoContaCorrente.ctc_id = contaCorrente.ctc_id and MovimentoContaCorrente.mcc_naomovimentacaixa = false
	                           and MovimentoContaCorrente.mcc_dataHora >= (select SaldosContaCorrente.scc_datahora from SaldosContaCorrente where ContaCorrente.ctc_id = SaldosContaCorrente.ctc_id 
	                           order by SaldosContaCorrente.scc_datahora desc limit 1)) -
	                           (select coalesce(sum(MovimentoContaCorrente.mcc_valor),0) + coalesce(sum(MovimentoContaCorrente.mcc_valorjuros),0) + coalesce(sum(MovimentoContaCorrente.mcc_valormulta),0) - coalesce(sum(MovimentoContaCorrente.mcc_valordesconto),0) from movimentoContaCorrente where mcc_entradasaida = " + (int)CreditoDebito.Debito + @"
	                           and ctc_id = contaCorrente.ctc_id and MovimentoContaCorrente.mcc_naomovimentacaixa = false  and MovimentoContaCorrente.mcc_dataHora >= (select SaldosContaCorrente.scc_datahora from SaldosContaCorrente where ContaCorrente.ctc_id = SaldosContaCorrente.ctc_id 
	                           order by SaldosContaCorrente.scc_datahora desc limit 1)))
	                       ) end as saldo,
                           case when 
	                           (select count(contacorrente_usuario.usu_id) from contacorrente_usuario
	                           inner join ContaCorrente as cta on (cta.ctc_id = contacorrente_usuario.ctc_id)
	                           where ContaCorrente.loc_id = cta.loc_id) > 0 
                           then         
	                           coalesce((select coalesce(scc.scc_saldo,0) from SaldosContaCorrente as scc
	                           inner join contacorrente_usuario on (contacorrente_usuario.ctc_id = scc.ctc_id) 
	                           where contaCorrente.ctc_id = scc.ctc_id and contacorrente_usuario.usu_id = {2} and scc.scc_datahora = (select SaldosContaCorrente.scc_datahora from SaldosContaCorrente where ContaCorrente.ctc_id = SaldosContaCorrente.ctc_id
	                           order by SaldosContaCorrente.scc_datahora desc limit 1)),0) 
                           else 
	                           coalesce((select coalesce(scc.scc_saldo,0) from SaldosContaCorrente as scc    
	                           where contaCorrente.ctc_id = scc.ctc_id
	                           order by scc.scc_datahora desc limit 1),0
                           	) end as SaldosConta
                           from contaCorrente
                           left join SaldosContaCorrente on (ContaCorrente.ctc_id = SaldosContaCorrente.ctc_id)
                           left join TipoContaCorrente on (ContaCorrente.tcc_id = TipoContaCorrente.tcc_id)
                           left join contacorrente_usuario on (ContaCorrente.ctc_id = contacorrente_usuario.ctc_id and contacorrente_usuario.usu_id = {2})
                           where contaCorrente.emp_id = {0} and (contaCorrente.loc_id = {1} or contaCorrente.loc_id is null)
                           and ContaCorrente.ctc_ativo = true";
            if(tipoLancamento == 2)
            {
                comandoSql += " and TipoContaCorrente.tcc_tipoconta = 3";
            }
            else
            {
                // TipoContaCorrente is left-joined, so an account without a type has a null
                // tcc_tipoconta and is dropped by either condition.
                comandoSql += " and TipoContaCorrente.tcc_tipoconta <> 3";
            }

            comandoSql += @" group by contaCorrente.ctc_id, contaCorrente.loc_id, contaCorrente.ctc_descricao,ContaCorrente.ban_id 
						 order by saldo desc";

            return _reploc.ComandoSql(comandoSql, prms);

        }

        /// <summary>
        /// Loads the account and, through the same context, its TipoContaCorrente by tcc_id; only
        /// the account is returned.
        /// </summary>
        public ContaCorrente ListarContaCorrentePorCodigo(int codigoEmpresa, long codigoContaCorrente)
        {
            MelbeTroContext ctx = new MelbeTroContext();
            TipoContaCorrenteRepository repTipoContaCorrente = new TipoContaCorrenteRepository(ctx);
            ContaCorrenteRepository repContaCorrente = new ContaCorrenteRepository(ctx);
            var contacorrente = repContaCorrente.BuscarPorId(codigoContaCorrente);
            var contaCorrenteTipo = repTipoContaCorrente.BuscarPorId(contacorrente.tcc_id);
            return contacorrente;
        }
        /// <summary>
        /// Users linked to the account in contacorrente_usuario, the same links that gate balances
        /// in Listar and ListarSaldoContaCorrente.
        /// </summary>
        public IQueryable<API.Usuario> UsuariosPermissaoSaldo(long codigoContaCorrente)
        {
            var _rep = new RepositoryBase<API.Usuario>(new MelbeTroContext());
            var prms = new List<object>();
            prms.Add(codigoContaCorrente);
            string comandoSql = @"select Usuario.usu_id, Usuario.usu_email, Usuario.usu_nome, Usuario.usu_datainclusao, Usuario.usu_ativo from contacorrente_usuario inner join Usuario on (Usuario.usu_id = contacorrente_usuario.usu_id) where contacorrente_usuario.ctc_id = {0}";
            return _rep.ComandoSql(comandoSql, prms);
        }
        
        /// <summary>
        /// Creates an account whose closing date is the 1753 marker and attaches the listed users
        /// allowed to see its balance. It commits to obtain ctc_id, writes the zero 1753 snapshot,
        /// and, for a positive initial balance that comes with a ctg_id, records that balance as a
        /// movement. Because the closing date is before 2000, the first MontarSaldoContaCorrente
        /// run takes its recompute branch.
        /// </summary>
        public ContaCorrente Incluir(int codigoEmpresa, long codigoLocal, API.ContaCorrente contaCorrente)
        {
            var ctx = new MelbeTroContext();
            var repContaCorrente = new ContaCorrenteRepository(ctx);
            var ctc_dataUltimoFechamento = new DateTime(1753, 01, 01);

            //Ajustando Data Saldo
            var ctc_datasaldoinicial = contaCorrente.ctc_datasaldoinicial != null ? contaCorrente.ctc_datasaldoinicial.Value.ToLocalTime() : contaCorrente.ctc_datasaldoinicial;

            // Receives the initial-balance date converted with DateTime.ToLocalTime, which treats
            // a value of unspecified kind as UTC; a null date passes through unchanged. The last
            // two arguments are null and the 1753 closing date.
            ContaCorrente novaContaCorrente = new ContaCorrente(
                  codigoEmpresa,
                  codigoLocal,
                  contaCorrente.ban_id,
                  contaCorrente.tcc_id,
                  contaCorrente.ctc_numeroconta,
                  contaCorrente.ctc_digitoverificadorconta,
                  contaCorrente.ctc_numeroagencia,
                  contaCorrente.ctc_digitoverificadoragencia,
                  contaCorrente.ctc_descricao,
                  contaCorrente.ctc_saldoinicial,
                  ctc_datasaldoinicial,
                  contaCorrente.ctc_limitecredito,
                  contaCorrente.ctc_observacoes,
                  contaCorrente.ctc_gerenteconta,
                  contaCorrente.ctc_fonegerente,
                  contaCorrente.ctc_emailgerente,
                  contaCorrente.ctc_enderecoagencia,
                  contaCorrente.ctc_nroagencia,
                  contaCorrente.ctc_bairroagencia,
                  contaCorrente.ctc_complementoagencia,
                  contaCorrente.ctc_ufagencia,
                  contaCorrente.ctc_cidadeagencia,
                  contaCorrente.ctc_cepagencia,
                  contaCorrente.ctc_ativo,
                  contaCorrente.ctc_operacao,
                  contaCorrente.ctc_unidadeatendimento,
                  null,
                  ctc_dataUltimoFechamento
                 );

            // Users are looked up through the account's own context, and ids that find no user are
            // skipped.
            if(contaCorrente.usuariosPermissaoSaldo.Count > 0)
            {
                novaContaCorrente.UsuariosVisualizacaoSaldo = new System.Collections.ObjectModel.Collection<Usuario>();
                foreach (var item in contaCorrente.usuariosPermissaoSaldo)
                {
                    UsuarioRepository _repoUsuario = new UsuarioRepository(ctx);
                    var usuario = _repoUsuario.BuscarPorId(item.usu_id);
                    if (usuario != null)
                    {
                        novaContaCorrente.UsuariosVisualizacaoSaldo.Add(usuario);
                    }
                }
            }
            // Commit comes before the snapshot and the movement, because both use the generated
            // ctc_id.
            repContaCorrente.Inserir(novaContaCorrente);
            repContaCorrente.Commit();
            //Incluir Saldo Inicial
            var dataZero = new DateTime(1753, 01, 01);
            // Zero-balance marker snapshot, committed in its own context.
            IncluirSaldosContaCorrente(novaContaCorrente.ctc_id, dataZero, 0);
            // A positive initial balance without a ctg_id is stored on the account but produces no
            // movement.
            if (contaCorrente.ctc_saldoinicial.Value > 0)
            {
                if (contaCorrente.ctg_id != null)
                {
                    // Timestamp built by DataHelpers from the converted initial-balance date.
                    var datahoraSaldo = DataHelpers.RetornaDataComHoraAtual(ctc_datasaldoinicial.Value.ToString());
                    MovimentoContaCorrenteAppService _movimentoApp = new MovimentoContaCorrenteAppService();
                    API.MovimentoContaCorrente movimento = new API.MovimentoContaCorrente();
                    movimento.ctg_id = contaCorrente.ctg_id;
                    movimento.ctc_id = novaContaCorrente.ctc_id;
                    ContaGerencialRepository _repContaGerencial = new ContaGerencialRepository(new MelbeTroContext());
                    var contagerencial = _repContaGerencial.Buscar(c => c.ctg_id == contaCorrente.ctg_id.Value);
                    _repContaGerencial.carregarEntidadeRelacionada(contagerencial, "CategoriaContaGerencial");
                    // Direction comes from the management account's category: ctc_receitadespesa 2
                    // books a credit, and any other value a debit. For example, an initial balance
                    // of 1000 under a category with 2 becomes a 1000 credit at the initial-balance
                    // time.
                    movimento.mcc_entradasaida = contagerencial.CategoriaContaGerencial.ctc_receitadespesa == 2 ? (int)CreditoDebito.Credito : (int)CreditoDebito.Debito;
                    movimento.mcc_datahora = datahoraSaldo;
                    movimento.mcc_complemento = "Saldo Inicial da Conta";
                    movimento.mcc_id = null;
                    movimento.mcc_numerodocumento = "";
                    movimento.mcc_valor = novaContaCorrente.ctc_saldoinicial.Value;
                    movimento.pes_id = null;
                    movimento.pdm_id = null;
                    _movimentoApp.IncluirLancamentoCaixa(codigoLocal, movimento);
                }


            }
            return novaContaCorrente;
        }

        /// <summary>
        /// Overwrites every editable field of the stored account with the request values, leaving
        /// company, local and closing date alone. ctc_datasaldoinicial is passed as received,
        /// without the ToLocalTime conversion that Incluir applies.
        /// </summary>
        public ContaCorrente Editar(int codigoEmpresa, long codigoLocal, API.ContaCorrente contaCorrente)
        {
            MelbeTroContext ctx = new MelbeTroContext();
            ContaCorrenteRepository repContaCorrente = new ContaCorrenteRepository(ctx);

            // ctc_id.Value throws when the request carries no id.
            ContaCorrente alterarContaCorrente = repContaCorrente.BuscarPorId(contaCorrente.ctc_id.Value);

            alterarContaCorrente.SetBan_id(contaCorrente.ban_id);
            alterarContaCorrente.SetTcc_id(contaCorrente.tcc_id);
            alterarContaCorrente.SetCtc_numeroConta(contaCorrente.ctc_numeroconta);
            alterarContaCorrente.SetCtc_digitoverificadorconta(contaCorrente.ctc_digitoverificadorconta);
            alterarContaCorrente.SetCtc_numeroAgencia(contaCorrente.ctc_numeroagencia);
            alterarContaCorrente.SetCtc_digitoVerificadorAgencia(contaCorrente.ctc_digitoverificadoragencia);
            alterarContaCorrente.SetCtc_descricao(contaCorrente.ctc_descricao);
            alterarContaCorrente.SetCtc_saldoinicial(contaCorrente.ctc_saldoinicial);
            alterarContaCorrente.SetCtc_datasaldoinicial(contaCorrente.ctc_datasaldoinicial);
            alterarContaCorrente.SetCtc_limitecredito(contaCorrente.ctc_limitecredito);
            alterarContaCorrente.SetCtc_observacoes(contaCorrente.ctc_observacoes);
            alterarContaCorrente.SetCtc_gerenteconta(contaCorrente.ctc_gerenteconta);
            alterarContaCorrente.SetCtc_fonegerente(contaCorrente.ctc_fonegerente);
            alterarContaCorrente.SetCtc_emailgerente(contaCorrente.ctc_emailgerente);
            alterarContaCorrente.SetCtc_enderecoagencia(contaCorrente.ctc_enderecoagencia);
            alterarContaCorrente.SetCtc_nroagencia(contaCorrente.ctc_nroagencia);
            alterarContaCorrente.SetCtc_bairroagencia(contaCorrente.ctc_bairroagencia);
            alterarContaCorrente.SetCtc_complementoagencia(contaCorrente.ctc_complementoagencia);
            alterarContaCorrente.SetCtc_cepagencia(contaCorrente.ctc_cepagencia);
            alterarContaCorrente.SetCtc_ufagencia(contaCorrente.ctc_ufagencia);
            alterarContaCorrente.SetCtc_cidadeagencia(contaCorrente.ctc_cidadeagencia);
            alterarContaCorrente.SetCtc_ativo(contaCorrente.ctc_ativo);
            alterarContaCorrente.SetCtc_operacaoConta(contaCorrente.ctc_operacao);
            alterarContaCorrente.SetCtc_unidadeAtendimento(contaCorrente.ctc_unidadeatendimento);
            // The user list is replaced only when the request has at least one entry; an empty
            // list leaves the current permissions as they are.
            if(contaCorrente.usuariosPermissaoSaldo.Count > 0)
            {
                // The related collection is loaded first, so Clear acts on the stored links.
                repContaCorrente.carregarDadosRelacionados(alterarContaCorrente, "UsuariosVisualizacaoSaldo");
                alterarContaCorrente.UsuariosVisualizacaoSaldo.Clear();
                foreach (var item in contaCorrente.usuariosPermissaoSaldo)
                {
                    UsuarioRepository _repoUsuario = new UsuarioRepository(ctx);
                    var usuario = _repoUsuario.BuscarPorId(item.usu_id);
                    if(usuario != null)
                    {
                        alterarContaCorrente.UsuariosVisualizacaoSaldo.Add(usuario);
                    }
                }
            }

            repContaCorrente.Editar(alterarContaCorrente);
            repContaCorrente.Commit();

            return alterarContaCorrente;
        }

        /// <summary>
        /// Deletes the account through its own context and returns true once the commit completes;
        /// a failure surfaces as an exception, not as false.
        /// </summary>
        public bool Excluir(long codigoContaCorrente)
        {
            MelbeTroContext ctx = new MelbeTroContext();
            ContaCorrenteRepository repContaCorrente = new ContaCorrenteRepository(ctx);
            var contacorrente = repContaCorrente.BuscarPorId(codigoContaCorrente);
            repContaCorrente.Deletar(contacorrente);
            repContaCorrente.Commit();
            return true;
        }

        /// <summary>
        /// The lookup requires the company as well as the id to match.
        /// </summary>
        public ContaCorrente Buscar(int codigoEmpresa, long codigoContaCorrente)
        {
            MelbeTroContext ctx = new MelbeTroContext();
            ContaCorrenteRepository repContaCorrente = new ContaCorrenteRepository(ctx);

            return repContaCorrente.Buscar(c => c.emp_id == codigoEmpresa && c.ctc_id == codigoContaCorrente);
        }

        /// <summary>
        /// Case-insensitive substring match on description across all companies and locals.
        /// </summary>
        public IEnumerable<ContaCorrente> BuscarContaCorrente(string descricaoContaCorrente)
        {
            var _rep = new RepositoryBase<ContaCorrente>(new MelbeTroContext());
            var prms = new List<object>();
            prms.Add('%' + descricaoContaCorrente + '%');
            string comandoSql = "SELECT distinct * from ContaCorrente WHERE ctc_descricao ilike {0}";
           
            return _rep.ComandoSql(comandoSql, prms);
        }

        /// <summary>
        /// Net of credits minus debits in mcc_valor for the account at codigoLocal over the
        /// optional date range; for example, 300 in credits and 120 in debits give 180. debitos is
        /// assigned from a non-nullable decimal, so the null test passes and the subtraction is
        /// always returned.
        /// </summary>
        public decimal ConsultarSaldo(long codigoLocal, long contaCorrente, DateTime? dataInicial, DateTime? dataFinal)
        {
            var creditos = TotalCreditoDebito(codigoLocal, contaCorrente, CreditoDebito.Credito, dataInicial, dataFinal);
            decimal? debitos = TotalCreditoDebito(codigoLocal, contaCorrente, CreditoDebito.Debito, dataInicial, dataFinal);
            if (debitos - creditos != null)
                return creditos - debitos.Value;
            return 0;
        }

        /// <summary>
        /// Sums mcc_valor for one direction. Unlike the balance queries, it ignores juros, multa,
        /// desconto and the mcc_naomovimentacaixa flag.
        /// </summary>
        public decimal TotalCreditoDebito(long codigoLocal, long contaCorrente, CreditoDebito creditoDebito, DateTime? dataInicial, DateTime? dataFinal)
        {
            var _rep = new RepositoryBase<SaldoContaCorrenteDTO>(new MelbeTroContext());
            var prms = new List<object>();
            prms.Add(codigoLocal);
            prms.Add(contaCorrente);
            prms.Add((int)creditoDebito);
            string comandoSql = "SELECT SUM(mcc_valor) as saldo from movimentocontacorrente where loc_id = {0} and ctc_id = {1} and mcc_entradasaida = {2}";
            if(dataInicial.HasValue)
            {
                // Each optional bound takes the next placeholder index before its value is added.
                // With both dates the bounds are {3} and {4}; with only dataFinal the bound is
                // {3}.
                comandoSql += " and mcc_datahora >= {" + prms.Count + "}";
                prms.Add(dataInicial.Value);
            }
            if (dataFinal.HasValue)
            {
                comandoSql += " and mcc_datahora <= {" + prms.Count + "}";
                prms.Add(dataFinal.Value);
            }
            // An aggregate without GROUP BY returns exactly one row, so First() finds it; SUM over
            // no matching rows gives null, which becomes 0 below.
            var saldo = _rep.ComandoSql(comandoSql, prms).First();
            if (saldo.saldo.HasValue)
                return saldo.saldo.Value;
            return 0;
        }

        /// <summary>
        /// Marks the account inactive, which drops it from the ctc_ativo-filtered lists and from
        /// the rebuild pass in ContaCorrente().
        /// </summary>
        public ContaCorrente InativarContaCorrente(long idContaCorrente)
        {
            var _rep = new RepositoryBase<ContaCorrente>(new MelbeTroContext());
            var _contaCorrente = _rep.BuscarPorId(idContaCorrente);
            _contaCorrente.SetCtc_ativo(false);
            _rep.Editar(_contaCorrente);
            _rep.Commit();
            return _contaCorrente;

        }


        /// <summary>
        /// Wraps the company's ContaCorrente rows, selected by emp_id {0}, for download, with total
        /// set to 1.
        /// </summary>
        public override Domain.DTO.PdvSincro.RetornoSincroDTO DownloadDados(int codigoEmpresa, long codigoLocal, DateTime? dataSincro = null, int pagina = 0, int nroRegistros = 0)
        {
            var _rep = new RepositoryBase<ContaCorrenteDTO>(new MelbeTroContext());
            var prms = new List<object>();
            prms.Add(codigoEmpresa);
            prms.Add(codigoLocal);

            string comandoSql = @"SELECT * FROM ContaCorrente WHERE emp_id = {0} ";
            if (dataSincro != null)
            {
                prms.Add(dataSincro);
            }

            var tabela = new Domain.DTO.PdvSincro.RetornoSincroDTO
            {
                dados = _rep.ComandoSql(comandoSql, prms),
                total = 1
            };

            return tabela;
        }

        /// <summary>
        /// Active accounts of the company at the local or with no local, excluding
        /// codigoContaCorrente when one is given.
        /// </summary>
        public IQueryable<ContaCorrenteDTO> ListarContasParaTransferencia(int codigoEmpresa, long codigoLocal, long? codigoContaCorrente = null, string filtro = null)
        {
            RepositoryBase<ContaCorrenteDTO> _reploc = new RepositoryBase<ContaCorrenteDTO>(new MelbeTroContext());
            var prms = new List<object>();
            prms.Add(codigoLocal);
            prms.Add(codigoEmpresa);
            // Added even when null, so the filter placeholder is {3} in both query shapes.
            prms.Add(codigoContaCorrente);
            string comandoSql = "";
            if (codigoContaCorrente != null)
            {
                comandoSql = @"select contaCorrente.ctc_id, contaCorrente.ctc_descricao, contaCorrente.ctc_numeroconta, contaCorrente.ctc_numeroagencia, 
                        contaCorrente.ctc_ativo, banco.ban_id, banco.ban_descricao
                        from contaCorrente 
						left join banco on (contaCorrente.ban_id = banco.ban_id)
						where ContaCorrente.ctc_ativo = true and contaCorrente.emp_id = {1} and contaCorrente.ctc_id <> {2} and (contaCorrente.loc_id = {0} or contaCorrente.loc_id is null)";
            }
            else
            {
                comandoSql = @"select contaCorrente.ctc_id, contaCorrente.ctc_descricao, contaCorrente.ctc_numeroconta, contaCorrente.ctc_numeroagencia, 
                        contaCorrente.ctc_ativo, banco.ban_id, banco.ban_descricao
                        from contaCorrente 
						left join banco on (contaCorrente.ban_id = banco.ban_id)
						where ContaCorrente.ctc_ativo = true and contaCorrente.emp_id = {1} and (contaCorrente.loc_id = {0} or contaCorrente.loc_id is null)";
            }


            if (!string.IsNullOrEmpty(filtro))
            {
                prms.Add('%' + filtro + '%');
                int.TryParse(filtro.RetornaNumeros(), out int idFiltro);
                comandoSql += @" and (contaCorrente.ctc_descricao ilike {3} or contaCorrente.ctc_numeroconta ilike {3} or contaCorrente.ctc_numeroagencia ilike {3} or contaCorrente.ctc_id = " + idFiltro + ")";
            }
            return _reploc.ComandoSql(comandoSql, prms);

        }

        /// <summary>
        /// Runs the full rebuild for all active accounts and returns false only if ContaCorrente()
        /// itself throws. Failures inside a single account are caught there, so they still end in
        /// true.
        /// </summary>
        public bool ReprocessarSaldoContaCorrentes(long codigoLocal, DateTime dataInicial, string contas = null)
        {
            try
            {
                ContaCorrente();
                return true;
            }catch (Exception e)
            {
                return false;
            }
        }
    }
}
