/*
 * Manages cheque occurrences, each a status event on a cheque belonging to a local. It lists them
 * for sync download, reads them with their account, bank and user details through raw SQL, and
 * records new ones. The three-argument Incluir handles an occurrence that points to a movement
 * other than the cheque's current one: it posts an exit of the cheque value from the current
 * movement's account and, except for a settled cheque, a linked incoming movement into the target
 * account. It then saves the occurrence and copies its status and movement onto the cheque.
 * EstornoMovimentoCheque works the other way for a movement being reversed, resetting each
 * affected cheque and logging the change through the two-argument Incluir. Only that two-argument
 * Incluir uses the context held by the instance; the other methods open their own contexts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.DTO.PdvSincro;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Enuns;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Helpers;

namespace MelbeTro.Application
{
    public class OcorrenciaChequeAppService: EntidadeDownloadAppService, IOcorrenciaChequeAppService
    {
        /// <summary>
        /// Used only by the two-argument Incluir; passing a context in makes its repositories read
        /// and save through the caller's context instead of a new one.
        /// </summary>
        MelbeTroContext _contexto;

        public OcorrenciaChequeAppService(MelbeTroContext contexto = null)
        {
            _contexto = contexto != null ? contexto : new MelbeTroContext();
        }

        /// <summary>
        /// Returns a local's occurrences for synchronization: all of them when dataSincro is null,
        /// otherwise only those whose data_sincro is strictly later, so a record stamped exactly at
        /// dataSincro is not sent again. total is set to 1 whatever the number of rows.
        /// </summary>
        public override RetornoSincroDTO DownloadDados(int codigoEmpresa, long codigoLocal, DateTime? dataSincro = null, int pagina = 0, int nroRegistros = 0)
        {
            RetornoSincroDTO retorno = new RetornoSincroDTO();
            OcorrenciaChequeRepository rep = new OcorrenciaChequeRepository(new MelbeTroContext());

            if (dataSincro == null)
            {
                retorno.dados = rep.Consultar(c => c.loc_id == codigoLocal);
            }
            else
            {
                retorno.dados = rep.Consultar(c => c.loc_id == codigoLocal && c.data_sincro > dataSincro);
            }
            retorno.total = 1;

            return retorno;
        }

        public OcorrenciaCheque Incluir(long codigoLocal, OcorrenciaCheque dados)
        {
            OcorrenciaChequeRepository repOcorrencia = new OcorrenciaChequeRepository(_contexto);
            ChequeRepository repCheque = new ChequeRepository(_contexto);
            Cheque cheque = repCheque.BuscarPorId(dados.chq_id);

            // The cheque must exist and belong to codigoLocal: a cheque from another local throws
            // before anything is written, and an unknown chq_id throws at the end.
            if (cheque != null)
            {
                if (cheque.loc_id != codigoLocal)
                {
                    throw new Exception("Este Cheque não pertence a este local!");
                }

                // The occurrence is saved as given; unlike the three-argument overload, this one
                // does not set its loc_id or touch the cheque or any movement.
                repOcorrencia.Inserir(dados);
                repOcorrencia.Salvar();

                return dados;
            }

            throw new Exception("Cheque não localizado");
        }

        public IQueryable<OcorrenciaChequeDTO> Listar(long codigoLocal, long chequeId)
        {
            RepositoryBase<OcorrenciaChequeDTO> retorno = new RepositoryBase<OcorrenciaChequeDTO>(new MelbeTroContext());
            // The list order matches the {0} and {1} placeholders in the query: local first, then
            // cheque.
            List<object> PlaceHolders = new List<object> { codigoLocal, chequeId };

            // The inner joins to MovimentoContaCorrente and ContaCorrente leave out any occurrence
            // without a movement whose account exists, while bank, management account, return code
            // and user are optional; rows come newest first.
            string sql = 
                "SELECT OcorrenciaCheque.och_id, OcorrenciaCheque.chq_id, OcorrenciaCheque.cmc_id, OcorrenciaCheque.usu_id, OcorrenciaCheque.och_data, OcorrenciaCheque.och_status, OcorrenciaCheque.och_observacao, OcorrenciaCheque.och_formapagamentorenegociacao, CodigoDevolucaoCheque.cmc_descricao, Usuario.usu_nome, ContaCorrente.ctc_id, ContaCorrente.ctc_descricao, ContaCorrente.ban_id, Banco.ban_descricao, ContaGerencial.ctg_id, ContaGerencial.ctg_descricao \r\n" +
                "                FROM OcorrenciaCheque\r\n" +
                "                INNER JOIN MovimentoContaCorrente ON(MovimentoContaCorrente.mcc_id = OcorrenciaCheque.mcc_id)\r\n" +
                "                INNER JOIN ContaCorrente ON(ContaCorrente.ctc_id = MovimentoContaCorrente.ctc_id)\r\n" +
                "                LEFT JOIN Banco ON(Banco.ban_id = ContaCorrente.ban_id)\r\n" +
                "                LEFT JOIN ContaGerencial ON(ContaGerencial.ctg_id = MovimentoContaCorrente.ctg_id)\r\n" +
                "                LEFT JOIN CodigoDevolucaoCheque ON(CodigoDevolucaoCheque.cmc_id = OcorrenciaCheque.cmc_id)\r\n" +
                "                LEFT JOIN Usuario ON(Usuario.usu_id = OcorrenciaCheque.usu_id)\r\n" +
                "                WHERE OcorrenciaCheque.loc_id = {0} AND OcorrenciaCheque.chq_id = {1} ORDER BY OcorrenciaCheque.och_data DESC";

            return retorno.ComandoSql(sql, PlaceHolders);
        }

        /// <summary>
        /// Records an occurrence and, when its movement differs from the cheque's current one,
        /// moves the cheque amount between accounts and makes the occurrence's movement the
        /// cheque's current one before setting the cheque status to the occurrence status.
        /// </summary>
        public OcorrenciaCheque Incluir(long codigoLocal, OcorrenciaCheque dados, long contaCorrenteId)
        {
            // One context is shared by every repository here, so the cheque, the movements and the
            // occurrence are all saved through it, in the order of the Commit calls.
            MelbeTroContext contexto = new MelbeTroContext();
            OcorrenciaChequeRepository repOcorrencia = new OcorrenciaChequeRepository(contexto);
            ChequeRepository repCheque = new ChequeRepository(contexto);
            Cheque cheque = repCheque.BuscarPorId(dados.chq_id);
            LocalRepository repLocal = new LocalRepository(contexto);

            if (cheque != null)
            {
                if (cheque.loc_id != codigoLocal)
                {
                    throw new Exception("Este Cheque não pertence a este local!");
                }

                // A movement is only generated when the occurrence points to a movement other than
                // the cheque's current one; cheque.mcc_id is checked for null first, since .Value
                // is read.
                if (cheque.mcc_id.HasValue && cheque.mcc_id != dados.mcc_id)
                {
                    ContaCorrenteAppService serviceContaCorrente = new ContaCorrenteAppService();
                    MovimentoContaCorrenteRepository repMovimento = new MovimentoContaCorrenteRepository(contexto);

                    var conta = repMovimento.BuscarPorId(cheque.mcc_id.Value);

                    // For these three statuses the target is the current movement's own account,
                    // and the given contaCorrenteId is replaced; e.g. a Repassado cheque of 500
                    // whose movement is in account A gets an exit of 500 from A and an incoming
                    // 500 into A.
                    if (dados.och_status == (int)StatusCheque.Repassado || dados.och_status == (int)StatusCheque.Quitado || dados.och_status == (int)StatusCheque.Renegociacao)
                    {
                        contaCorrenteId = conta.ctc_id.Value;
                    }
                    else
                    {
                        // Any other status keeps the given account, which must be found for the
                        // company of codigoLocal's local.
                        var retContaCorrente = serviceContaCorrente.Buscar(repLocal.BuscarPorId(codigoLocal).emp_id, contaCorrenteId);

                        if (retContaCorrente == null)
                        {
                            throw new Exception("A conta corrente informada não pertence a esta empresa!");
                        }
                    }

                    // Exit of the cheque value from the account of the cheque's current movement.
                    MovimentoContaCorrente movimentoEntrada = new MovimentoContaCorrente(
                        conta.ctc_id,
                        codigoLocal,
                        (long?)null,
                        (int?)null,
                        cheque.pes_id,
                        (long?)null,
                        DateTime.Now,
                        cheque.chq_valor,
                        (decimal?)null,
                        (decimal?)null,
                        (decimal?)null,
                        dados.och_observacao,
                        TipoMovimentacaoFinanceira.Saida,
                        false,
                        "",
                        (long?)null,
                        (long?)null,
                        (long?)null,
                        (bool?)null,
                        (long?)null,
                        (long?)null,
                        (long?)null,
                        (long?)null,
                        (long?)null,
                        (long?)null,
                        (long?)null,
                        false,
                        (long?)null
                    );

                    // Committed before the incoming movement is built, so that
                    // movimentoEntrada.mcc_id holds the id passed into its constructor.
                    repMovimento.Inserir(movimentoEntrada);
                    repMovimento.Commit();

                    // Incoming movement of the same value into the target account, linked back to
                    // the exit movement.
                    MovimentoContaCorrente movimentoTransferencia = new MovimentoContaCorrente(
                        contaCorrenteId,
                        codigoLocal,
                        (long?)null,
                        (int?)null,
                        cheque.pes_id,
                        (long?)null,
                        DateTime.Now,
                        cheque.chq_valor,
                        (decimal?)null,
                        (decimal?)null,
                        (decimal?)null,
                        dados.och_observacao,
                        TipoMovimentacaoFinanceira.Entrada,
                        false,
                        "",
                        (long?)null,
                        movimentoEntrada.mcc_id,
                        (long?)null,
                        (bool?)null,
                        (long?)null,
                        (long?)null,
                        (long?)null,
                        (long?)null,
                        (long?)null,
                        (long?)null,
                        (long?)null,
                        false,
                        (long?)null
                    );

                    // A settled (Quitado) cheque only gets the exit; the incoming movement is
                    // built but never saved, and the occurrence and the cheque then point to the exit.
                    if (dados.och_status != (int)StatusCheque.Quitado)
                    {
                        repMovimento.Inserir(movimentoTransferencia);
                        repMovimento.Commit();

                        // Links the exit to its incoming movement in both directions, which needs
                        // the incoming id from the previous commit.
                        movimentoEntrada.SetMcc_Transferencia(movimentoTransferencia.mcc_id);
                        repMovimento.Editar(movimentoEntrada);
                        repMovimento.Commit();
                    }

                    // The cheque then follows the occurrence's movement, so a later occurrence is
                    // compared against this movement by the mcc_id check above.
                    dados.SetMcc_Id(dados.och_status != (int)StatusCheque.Quitado ? movimentoTransferencia.mcc_id : movimentoEntrada.mcc_id);
                    cheque.SetMcc_Id(dados.mcc_id);
                }

                // loc_id always comes from codigoLocal, whatever the caller put in dados.
                dados.SetLoc_Id(codigoLocal);

                // Reached also when the cheque has no movement or the occurrence already points to
                // the current one; then only the occurrence is saved and the status updated, with
                // no movements posted.
                repOcorrencia.Inserir(dados);
                repOcorrencia.Commit();

                // The cheque status is changed only after the occurrence has been committed.
                cheque.SetChq_Status((StatusCheque)dados.och_status);

                repCheque.Editar(cheque);
                repCheque.Commit();

                return dados;
            }

            throw new Exception("Cheque não localizado");
        }

        /// <summary>
        /// Reverses the cheque state for every occurrence tied to the given account movement: sets
        /// each cheque to statusCheque (AguardandoDeposito by default) and logs an occurrence describing
        /// the change.
        /// </summary>
        public void EstornoMovimentoCheque(long idMovimentoContaCorrente, StatusCheque statusCheque = StatusCheque.AguardandoDeposito)
        {
            // Cheques and occurrences are read on separate new contexts, and the movement lookup
            // and the logged occurrence each use yet another one.
            RepositoryBase<Cheque> repCheque = new RepositoryBase<Cheque>(new MelbeTroContext());
            RepositoryBase<OcorrenciaCheque> rep = new RepositoryBase<OcorrenciaCheque>(new MelbeTroContext());
            
            // ToList reads all matching occurrences before the loop edits cheques and inserts new
            // occurrences carrying the same mcc_id, so the new ones are not visited. A cheque with
            // several matching occurrences is updated and logged once per occurrence.
            foreach(OcorrenciaCheque ocorrencia in rep.Consultar(c => c.mcc_id == idMovimentoContaCorrente).ToList())
            {
                var cheque = repCheque.BuscarPorId(ocorrencia.chq_id);
                // The old status description is taken before the change so the log text can show
                // both the old and the new status.
                string statusDe = EnumHelper.retornaDescricao((StatusCheque)cheque.chq_status);

                cheque.SetChq_Status(statusCheque);

                // A reversed transfer takes the cheque back to the account it came from, so its
                // current movement goes back to the transfer's exit from that account.
                if (cheque.mcc_id == idMovimentoContaCorrente)
                    cheque.SetMcc_Id(new MovimentoContaCorrenteRepository(new MelbeTroContext()).BuscarPorId(idMovimentoContaCorrente).mcc_transferencia ?? cheque.mcc_id);

                repCheque.Editar(cheque);
                repCheque.Commit();

                string statusPara = EnumHelper.retornaDescricao((StatusCheque)cheque.chq_status);
                // The logged occurrence carries the reversed movement's id and has neither a
                // return code nor a user.
                OcorrenciaCheque newOcorrencia = new OcorrenciaCheque(cheque.chq_id, null, null, cheque.loc_id, DateTime.Now,
                    "Modificado o status de " + statusDe + " para " + statusPara, statusCheque, ocorrencia.mcc_id, FormaPagamentoRenegociacaoCheque.Nenhuma);

                OcorrenciaChequeAppService serviceOcorrencia = new OcorrenciaChequeAppService();
                // Saved through the two-argument Incluir on a fresh service with its own context;
                // its local check passes because cheque.loc_id is passed as the local.
                serviceOcorrencia.Incluir(cheque.loc_id, newOcorrencia);
            }
        }
    }
}
