/*
 * Application service for cheques: it lists, counts, downloads, checks, registers and changes the
 * status of cheque records, and builds a per-person cheque summary for the CRM. Every registration
 * path inserts the cheque, saves it so it has an id, and then writes an OcorrenciaCheque history
 * entry through OcorrenciaChequeAppService. The Incluir family shares the context given to the
 * constructor. Incluir can also post an incoming movement on a current account first and link it
 * to the cheque. The read methods and the status changes each open their own MelbeTroContext per
 * call, so their saves are independent of the shared one.
 */
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.DTO.API;
using MelbeTro.Domain.DTO.ClienteCRM;
using MelbeTro.Domain.DTO.PdvSincro;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Enuns;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using MovimentoContaCorrente = MelbeTro.Domain.Entities.MovimentoContaCorrente;
using Cheque = MelbeTro.Domain.Entities.Cheque;

namespace MelbeTro.Application
{
    public class ChequeAppService : EntidadeDownloadAppService, IChequeAppService
    {
        /// <summary>
        /// Shared by Incluir, IncluirCheques, IncluirSemRegistroDeEntrada and IncluirCheque, so the
        /// cheque, the account movement and the history entry created in one call go through the
        /// same context.
        /// </summary>
        private MelbeTroContext _contexto;

        /// <summary>
        /// When no context is given, a new one is created, so the service can stand alone or join a
        /// caller's unit of work.
        /// </summary>
        public ChequeAppService(MelbeTroContext contexto = null)
        {
            _contexto = (contexto != null ? contexto : new MelbeTroContext());
        }

        /// <summary>
        /// Returns every cheque whose owner belongs to the company. When dataSincro is given, only
        /// rows with a data_sincro strictly later than it are kept, which gives an incremental
        /// download.
        /// </summary>
        public override RetornoSincroDTO DownloadDados(int codigoEmpresa, long codigoLocal, DateTime? dataSincro = null, int pagina = 0, int nroRegistros = 0)
        {
            var contexto = new MelbeTroContext();
            var repository = new RepositoryBase<Cheque>(contexto);

            var retorno = new RetornoSincroDTO();
            var parametros = new List<Object>();
            parametros.Add(codigoEmpresa);

            // The numbered placeholders match parametros by position: {0} is the company code and
            // {1} is the sync date, added only together with its clause.
            var query = @"SELECT Cheque.* FROM Cheque inner join Pessoa on (Cheque.pes_id = Pessoa.pes_id) where Pessoa.emp_id = {0}";
            if (dataSincro != null)
            {
                query += @" AND Cheque.data_sincro > {1}";
                parametros.Add(dataSincro);
            }

            retorno.dados = repository.ComandoSql(query, parametros);
            retorno.total = 1;
            return retorno;
        }

        /// <summary>
        /// Builds one SQL statement for the cheques of a location. It adds an optional text filter,
        /// an optional status, and an optional ordering with paging. TotalRegistros repeats the
        /// same WHERE clause so the count and the list agree.
        /// </summary>
        public IQueryable<ListaChequeDTO> Listar(long codigoLocal, string filtro = null, string ordem = null, int? pagina = null, int? nroRegistros = null, int? status = null)
        {
            var contexto = new MelbeTroContext();
            var repository = new RepositoryBase<ListaChequeDTO>(contexto);
            var parametros = new List<Object>();
            parametros.Add(codigoLocal);

            var query = @"SELECT Cheque.chq_id, Cheque.ban_id, Banco.ban_descricao, Cheque.pes_id, Pessoa.pes_nome, Cheque.chq_agencia, Cheque.chq_numero, Cheque.chq_dataemissao, Cheque.chq_bompara, 
                Cheque.chq_valor, Cheque.chq_serie, Cheque.chq_contacorrente, Cheque.chq_nomeemissor, Cheque.chq_cpfcnpjemissor, Cheque.chq_telefoneemissor, Cheque.chq_emissorclientedesde, 
                Cheque.chq_observacao, Cheque.chq_status FROM Cheque INNER JOIN Banco ON (Banco.ban_id = Cheque.ban_id) INNER JOIN Pessoa ON (Pessoa.pes_id = Cheque.pes_id) WHERE
                Cheque.loc_id = {0}";

            // {1} holds the filter wrapped in % for the case-insensitive ilike matches on bank,
            // holder, issuer and note; {2} holds the raw filter for exact matches on document,
            // agency, number, account and bank id. Example: filtro "Silva" gives {1} = "%Silva%"
            // and {2} = "Silva".
            if (!String.IsNullOrEmpty(filtro))
            {
                parametros.Add("%" + filtro + "%");
                parametros.Add(filtro);
                query += @" AND (Banco.ban_descricao ilike {1} OR Pessoa.pes_nome ilike {1} OR Cheque.chq_nomeemissor ilike {1} OR Cheque.chq_observacao ilike {1} OR Cheque.chq_cpfcnpjemissor = {2} 
                OR Cheque.chq_agencia = {2} OR chq_numero = {2} OR Cheque.chq_contacorrente = {2} OR Cheque.ban_id = {2})";
            }

            if (status != null)
            {
                // status is an int?, so formatting its Value into the text can only add a number.
                query += String.Format(" AND Cheque.chq_status = {0}", status.Value);
            }

            // The first character of ordem gives the direction, the rest the column. The regex
            // accepts only letters, digits, underscore and dot, and a lone "+" or "-" fails it
            // because the pattern needs at least one character. Example: "-chq_valor" gives ORDER
            // BY chq_valor DESC; any first character other than '+' gives DESC.
            if (!String.IsNullOrEmpty(ordem) && Regex.IsMatch(ordem.Substring(1), @"^[A-Za-z0-9_.]+$"))
            {
                query += " ORDER BY " + ordem.Substring(1, ordem.Length - 1) + " " + ((ordem[0] == '+') ? "ASC" : "DESC");

                // Paging is only added when an ordering was accepted, and pagina counts from 1.
                // Example: pagina 3 with nroRegistros 20 gives OFFSET 40 ROWS FETCH NEXT 20 ROWS
                // ONLY.
                if (pagina != null && nroRegistros != null)
                    query += " OFFSET " + ((pagina - 1) * nroRegistros) + " ROWS FETCH NEXT " + nroRegistros + " ROWS ONLY";
            }

            return repository.ComandoSql(query, parametros);
        }
        /// <summary>
        /// Counts the rows Listar would return before paging, using the same joins, filter
        /// parameters and status clause.
        /// </summary>
        public int TotalRegistros(long codigoLocal, string filtro = null, int? status = null)
        {
            var contexto = new MelbeTroContext();
            var repository = new RepositoryBase<NroRegistrosDTO>(contexto);
            var parametros = new List<Object>();
            parametros.Add(codigoLocal);

            var query = @"SELECT COUNT(Cheque.chq_id) as TotalRegistros FROM Cheque INNER JOIN Banco ON (Banco.ban_id = Cheque.ban_id) INNER JOIN Pessoa ON (Pessoa.pes_id = Cheque.pes_id) WHERE
                Cheque.loc_id = {0}";

            if (!String.IsNullOrEmpty(filtro))
            {
                parametros.Add("%" + filtro + "%");
                parametros.Add(filtro);
                query += @" AND (Banco.ban_descricao ilike {1} OR Pessoa.pes_nome ilike {1} OR Cheque.chq_nomeemissor ilike {1} OR Cheque.chq_observacao ilike {1} OR Cheque.chq_cpfcnpjemissor = {2} 
                OR Cheque.chq_agencia = {2} OR chq_numero = {2} OR Cheque.chq_contacorrente = {2} OR Cheque.ban_id = {2})";
            }

            if (status != null)
            {
                query += String.Format(" AND Cheque.chq_status = {0}", status.Value);
            }

            // COUNT with no GROUP BY yields exactly one row, so First always finds a result, which
            // is 0 when nothing matches.
            return repository.ComandoSql(query, parametros).First().TotalRegistros;
        }
        /// <summary>
        /// Returns true when no stored cheque has the same bank, agency, number and current
        /// account, meaning the cheque is not yet registered; returns false when one is found.
        /// </summary>
        public bool VerificarCheque(dynamic dados)
        {
            var repositorioCheque = new RepositoryBase<Cheque>(new MelbeTroContext());

            // The four values are read from the dynamic object into strings at run time, so a
            // missing member or a value that cannot become a string fails here rather than at
            // compile time.
            string banco = dados.ban_id, agencia = dados.chq_agencia, numero = dados.chq_numero, contacorrente = dados.chq_contacorrente;

            var cheque = repositorioCheque.Buscar(c => c.ban_id.Equals(banco) && c.chq_agencia.Equals(agencia) && c.chq_numero.Equals(numero)
                && c.chq_contacorrente.Equals(contacorrente));

            if (cheque == null)
                return true;

            return false;
        }
        /// <summary>
        /// Registers one cheque. When it has no movement yet and an account id is given, an
        /// incoming movement for the cheque value is first created on that account and its id is
        /// stored on the cheque. In every case the cheque is then inserted and saved, and a history
        /// entry is recorded.
        /// </summary>
        public Cheque Incluir(Cheque dados, long? ctc_id = null)
        {
            try
            {
                var repositorioCheque = new RepositoryBase<Cheque>(_contexto);

                var repositorioMovimentoContaCorrente = new RepositoryBase<MovimentoContaCorrente>(_contexto);

                // If the cheque already carries a movement id, or no account is given, no movement
                // is created and the cheque is stored as it arrived.
                if (dados.mcc_id == null && ctc_id != null)
                {
                    var repositorioContaCorrente = new ContaCorrenteRepository(_contexto);
                    var contaCorrente = repositorioContaCorrente.BuscarPorId(ctc_id.Value);

                    var repositorioLocal = new LocalRepository(_contexto);

                    // The account's company must equal the company of the cheque's location;
                    // otherwise the call stops here before anything is written.
                    if (contaCorrente.emp_id != repositorioLocal.BuscarPorId(dados.loc_id).emp_id)
                    {
                        throw new Exception("A conta corrente informada não pertence a sua empresa.");
                    }

                    //Se for conta do tipo corporativa
                    if (contaCorrente.tcc_id == 2)
                        dados.SetChq_Status(StatusCheque.AguardandoDeposito);

                    // The movement is an Entrada dated now for dados.chq_valor and tied to the
                    // cheque owner. It is saved before the cheque so its generated mcc_id exists
                    // when SetMcc_Id copies it.
                    var movimentoContaCorrente = new MovimentoContaCorrente(ctc_id.Value, dados.loc_id, null, null, (long?)dados.pes_id, null, DateTime.Now, dados.chq_valor, null, null, null, "", TipoMovimentacaoFinanceira.Entrada, false, "", null, null, null, null, null, null, null, null, null, null, null, false, null);
                    repositorioMovimentoContaCorrente.Inserir(movimentoContaCorrente);
                    repositorioMovimentoContaCorrente.Salvar();

                    dados.SetMcc_Id(movimentoContaCorrente.mcc_id);
                }

                repositorioCheque.Inserir(dados);
                // Saving comes before the history entry because OcorrenciaCheque needs the
                // generated chq_id.
                repositorioCheque.Salvar();

                // The history entry records the cheque's current status, which is
                // AguardandoDeposito after a corporate account, and the linked movement id, if
                // any.
                var ocorrenciaCheque = new OcorrenciaCheque(dados.chq_id, null, null, dados.loc_id, DateTime.Now, "Cheque cadastrado no sistema.", (StatusCheque)dados.chq_status, dados.mcc_id, 0);

                var ocorrenciaChequeAppServiceR = new OcorrenciaChequeAppService(_contexto);

                ocorrenciaChequeAppServiceR.Incluir(dados.loc_id, ocorrenciaCheque);

                return dados;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Converts each API cheque into an entity and registers it through Incluir with the same
        /// account id. Returns true when at least one Incluir returns a cheque and false for an
        /// empty list. Each cheque is saved as it is processed, so an exception on a later item
        /// leaves the earlier ones stored.
        /// </summary>
        public bool IncluirCheques(List<MelbeTro.Domain.DTO.API.Cheque> dados, long codigoLocal, long? ctc_id = null)
        {
            try
            {
                bool status = false;
                foreach (var item in dados)
                {
                    // Issue, good-for and client-since dates arrive as text and are parsed, then
                    // turned into local time.
                    DateTime dataEmissao = Convert.ToDateTime(item.chq_dataemissao);
                    DateTime? dataBompara = null, dataClienteDesde = null;
                    int? competencia = null;

                    if (!string.IsNullOrEmpty(item.chq_bompara))
                    {
                        dataBompara = Convert.ToDateTime(item.chq_bompara); //Chamar pois, existem as duas opções como tipo no JSON
                        dataBompara = dataBompara.Value.ToLocalTime();
                    }
                    if (!string.IsNullOrEmpty(item.chq_emissorclientedesde))
                    {
                        dataClienteDesde = Convert.ToDateTime(item.chq_emissorclientedesde);
                        dataClienteDesde = dataClienteDesde.Value.ToLocalTime();
                        // The competence number is the month followed by the year, with no
                        // padding. Example: March 2015 gives "3" + "2015", which is 32015;
                        // December 2015 gives 122015.
                        competencia = Convert.ToInt32(dataClienteDesde.Value.Month.ToString() + dataClienteDesde.Value.Year.ToString());
                    }

                    // The movement id is passed as null and the status as 0, so Incluir decides
                    // whether to attach a movement.
                    var objIncluir = new Cheque(codigoLocal, item.ban_id, null, item.pes_id, item.chq_agencia, item.chq_numero, dataEmissao.ToLocalTime(), dataBompara,
                        item.chq_valor, item.chq_codigocompensacao, item.chq_c1, item.chq_c2, item.chq_c3, item.chq_serie, item.chq_contacorrente, item.chq_nomeemissor,
                        item.chq_cpfcnpjemissor, item.chq_rgieemissor, item.chq_telefoneemissor, competencia, item.chq_observacao, 0, item.chq_cmc7);

                    if (Incluir(objIncluir, ctc_id) != null)
                    {
                        status = true;
                    }
                }

                return status;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Same save and history steps as the end of Incluir, but no account movement is created,
        /// whatever mcc_id the cheque already carries is kept.
        /// </summary>
        public Cheque IncluirSemRegistroDeEntrada(Cheque dados)
        {
            try
            {
                {
                    var repositorioCheque = new RepositoryBase<Cheque>(_contexto);
                    repositorioCheque.Inserir(dados);
                    repositorioCheque.Salvar();

                    var ocorrenciaCheque = new OcorrenciaCheque(dados.chq_id, null, null, dados.loc_id, DateTime.Now, "Cheque cadastrado no sistema.", (StatusCheque)dados.chq_status, dados.mcc_id, 0);

                    var ocorrenciaChequeAppService = new OcorrenciaChequeAppService(_contexto);
                    ocorrenciaChequeAppService.Incluir(dados.loc_id, ocorrenciaCheque);

                    return dados;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Registers a cheque built from a Cheques DTO. An existing movement id can be linked
        /// directly instead of creating one. Issue and good-for dates are used as they arrive, and
        /// only client-since is turned into local time.
        /// </summary>
        public Cheque IncluirCheque(long codigoLocal, Cheques dados, long? movimentoContaCorrenteId = null)
        {
            try
            {
                DateTime? dataClienteDesde = null;
                int? competencia = null;

                // Convert.ToString turns a null client-since into an empty string, so the date and
                // the competence stay null in that case.
                if (!string.IsNullOrEmpty(Convert.ToString(dados.chq_emissorclientedesde)))
                {
                    dataClienteDesde = Convert.ToDateTime(dados.chq_emissorclientedesde);
                    dataClienteDesde = dataClienteDesde.Value.ToLocalTime();
                    // Same month-then-year competence as IncluirCheques, e.g. July 2020 gives
                    // 72020.
                    competencia = Convert.ToInt32(dataClienteDesde.Value.Month.ToString() + dataClienteDesde.Value.Year.ToString());
                }

                var repositorioCheque = new RepositoryBase<Cheque>(_contexto);

                var cheque = new Cheque(codigoLocal, dados.ban_id, movimentoContaCorrenteId, dados.pes_id, dados.chq_agencia, dados.chq_numero, dados.chq_dataemissao,
                    dados.chq_bompara, dados.chq_valor, dados.chq_codigocompensacao, dados.chq_c1, dados.chq_c2, dados.chq_c3, dados.chq_serie, dados.chq_contacorrente,
                    dados.chq_nomeemissor, dados.chq_cpfcnpjemissor, dados.chq_rgieemissor, dados.chq_telefoneemissor, competencia, dados.chq_observacao, 0, dados.chq_cmc7);

                repositorioCheque.Inserir(cheque);
                repositorioCheque.Salvar();

                // The entry uses the cheque's generated id and the movement id that was passed in.
                var ocorrenciaCheque = new OcorrenciaCheque(cheque.chq_id, null, null, codigoLocal, DateTime.Now, "Cheque cadastrado no sistema.", (StatusCheque)cheque.chq_status,
                    movimentoContaCorrenteId, 0);

                var ocorrenciaChequeAppService = new OcorrenciaChequeAppService(_contexto);
                ocorrenciaChequeAppService.Incluir(codigoLocal, ocorrenciaCheque);

                return cheque;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Returns all return codes when the filter is null or empty. Otherwise it returns the
        /// codes whose description or classification contains the filter, ignoring letter case.
        /// </summary>
        public IQueryable<CodigoDevolucaoCheque> ListarCodigosDevolucao(string filtro = null)
        {
            var repository = new RepositoryBase<CodigoDevolucaoCheque>(new MelbeTroContext());

            if (string.IsNullOrEmpty(filtro))
            {
                return repository.ListarTodos();
            }
            else
            {
                return repository.Consultar(c => c.cmc_descricao.ToLower().Contains(filtro.ToLower()) || c.cmc_classificacao.ToLower().Contains(filtro.ToLower()));
            }
        }

        /// <summary>
        /// Changes one cheque's status and logs the change as "from old description to new
        /// description". Returns false when the id is not found or when any step throws. The status
        /// commit happens before the history entry is written, so a failure while logging returns
        /// false even though the new status is already saved.
        /// </summary>
        public bool ModificarStatusCheque(long idCheque, StatusCheque statusCheque)
        {
            try
            {
                var repository = new RepositoryBase<Cheque>(new MelbeTroContext());
                var cheque = repository.BuscarPorId(idCheque);

                if (cheque != null)
                {
                    // The old description is read before SetChq_Status so the history text can
                    // name both states.
                    var statusChequeAntes = EnumHelper.retornaDescricao((StatusCheque)cheque.chq_status);

                    cheque.SetChq_Status(statusCheque);

                    repository.Editar(cheque);
                    repository.Commit();

                    var statusChequeDepois = EnumHelper.retornaDescricao((StatusCheque)cheque.chq_status);

                    var ocorrenciaCheque = new OcorrenciaCheque(cheque.chq_id, null, null, cheque.loc_id, DateTime.Now, "Modificado o status de " + statusChequeAntes + " para " + statusChequeDepois, statusCheque, cheque.mcc_id, 0);
                    var ocorrenciaChequeAppService = new OcorrenciaChequeAppService();
                    ocorrenciaChequeAppService.Incluir(cheque.loc_id, ocorrenciaCheque);

                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Marks every cheque linked to the given movement as Devolvido, committing and logging
        /// each one separately; when no cheque matches, nothing is written.
        /// </summary>
        public void DevolverChequeCliente(long idMovimentoContaCorrente)
        {
            var repositoryCheque = new RepositoryBase<Cheque>(new MelbeTroContext());

            // ToList loads the matches before the loop, so the edits and commits inside it do not
            // run against an open query.
            var cheques = repositoryCheque.Consultar(c => c.mcc_id == idMovimentoContaCorrente).ToList();

            foreach (var cheque in cheques)
            {
                var statusChequeAntes = EnumHelper.retornaDescricao((StatusCheque)cheque.chq_status);

                cheque.SetChq_Status(StatusCheque.Devolvido);

                repositoryCheque.Editar(cheque);
                repositoryCheque.Commit();

                var statusChequeDepois = EnumHelper.retornaDescricao((StatusCheque)cheque.chq_status);

                var ocorrenciaCheque = new OcorrenciaCheque(cheque.chq_id, null, null, cheque.loc_id, DateTime.Now, "Modificado o status de " + statusChequeAntes + " para " + statusChequeDepois, StatusCheque.Devolvido, cheque.mcc_id, 0);
                var ocorrenciaChequeAppService = new OcorrenciaChequeAppService();
                ocorrenciaChequeAppService.Incluir(cheque.loc_id, ocorrenciaCheque);
            }
        }

        #region CRM
        /// <summary>
        /// Summarises one person's cheques at one location of a company, by issue date: the count,
        /// and a status label taken from the history table.
        /// </summary>
        public ChequeDTO RetornaDadosChequeCRM(int codigoEmpresa, long codigoLocal, long codigoPessoa, DateTime? dataInicial = null, DateTime? dataFinal = null)
        {
            var repo = new RepositoryBase<ChequeDTO>(new MelbeTroContext());

            var parametros = new List<Object>();
            parametros.Add(codigoEmpresa);
            parametros.Add(codigoLocal);
            parametros.Add(codigoPessoa);

            if (dataInicial == null)
                dataInicial = new DateTime().ToLocalTime();
            parametros.Add(dataInicial);

            // A missing end date falls back to DateTime's maximum value, so the range has no
            // upper limit.
            if(dataFinal == null)
                dataFinal = DateTime.MaxValue;
            parametros.Add(dataFinal);

            // The subquery takes the most recent OcorrenciaCheque of the person's highest chq_id
            // and maps its status code 0 to 7 to a label; any other code becomes 'Outros'. Issue
            // dates are cast to date, so both ends of the BETWEEN range are inclusive by day.
            string sql = @"  select Pessoa.pes_id as CodigoPessoa,
                                        (select case when OcorrenciaCheque.och_status = 0 then 'Aguardando Depósito'
                                            when OcorrenciaCheque.och_status = 1 then 'Depositado'
                                            when OcorrenciaCheque.och_status = 2 then 'Reapresentado ao Banco'
                                            when OcorrenciaCheque.och_status = 3 then 'Compensado'
                                            when OcorrenciaCheque.och_status = 4 then 'Repassado à Terceiros'
                                            when OcorrenciaCheque.och_status = 5 then 'Trocado com o Cliente'
                                            when OcorrenciaCheque.och_status = 6 then 'Devolvido pelo Banco'
                                            when OcorrenciaCheque.och_status = 7 then 'Em Custódia' else 'Outros' end 
                                        from OcorrenciaCheque where OcorrenciaCheque.chq_id = max(Cheque.chq_id) order by och_data desc limit 1
                                        ) as StatusCheques,
                                            count(*) as Qtde_Cheques
                                    from Cheque
                                    inner join Local on (Cheque.loc_id = Local.loc_id)
                                    inner join Pessoa on (Cheque.pes_id = Pessoa.pes_id) 
                                    where Local.emp_id = {0} and Cheque.loc_id = {1}
                                    and Pessoa.pes_id = {2} and cast(Cheque.chq_dataemissao as date) between {3} and {4}
                                    group by  Pessoa.pes_id";

            // The query groups by person, so it returns one row: the number of the person's cheques
            // and the status of the latest one; null when no cheque matches.
            return repo.ComandoSql(sql, parametros).LastOrDefault();
        }

        #endregion
    }
}
