/*
 * Records, reverses and lists current-account movements (MovimentoContaCorrente). Incoming API
 * DTOs become entity records saved through repositories, and reads go through raw SQL into DTOs
 * grouped for display. Simple writes save at once on the shared _contexto, the reversal works on
 * fresh contexts of its own, and cash entries and transfers run inside a UnitOfWork that is rolled
 * back on any exception. Most paths read mcc_entradasaida as 1 for an outflow and 2 for an inflow,
 * and a transfer is a pair of records whose mcc_transferencia fields point at each other. A
 * reversal is a new record in the opposite direction linked to the original, with the original
 * flagged mcc_estornado, and the listings use both fields to hide them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Data.UoW;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Enuns;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Helpers;

namespace MelbeTro.Application
{
    /// <summary>
    /// Holds one context and one ContaCorrenteAppService per instance and no other state between
    /// calls.
    /// </summary>
    public class MovimentoContaCorrenteAppService : IMovimentoContaCorrenteAppService
    {
        /// <summary>
        /// Read only by RegistrarSaida, RegistrarEntrada, RegistrarEntradaReparcelamento and
        /// ListaMovimentoEntradaSaidaContaCorrente; every other method opens its own
        /// MelbeTroContext or UnitOfWork.
        /// </summary>
        private MelbeTroContext _contexto;
        /// <summary>
        /// Created with each service instance and not tied to _contexto. It supplies
        /// BuscarSaldoAnteriorContaCorrente to ListarMovimentacaoNew and removerSaldoContaCorrente
        /// to IncluirLancamentoCaixa.
        /// </summary>
        private ContaCorrenteAppService _contaCorrenteAppService = new ContaCorrenteAppService();

        /// <summary>
        /// Passing a context lets the register methods write into a caller's context; passing null
        /// (the default) makes this instance open a new one.
        /// </summary>
        public MovimentoContaCorrenteAppService(MelbeTroContext contexto = null)
        {
            _contexto = contexto != null ? contexto : new MelbeTroContext();
        }

        /// <summary>
        /// Builds an outflow record from the DTO and saves it at once on _contexto. Unlike
        /// RegistrarEntrada it carries over mcc_transferencia, orc_id and anm_id; the remaining
        /// link slots are passed null.
        /// </summary>
        public MovimentoContaCorrente RegistrarSaida(long codigoLocal, MelbeTro.Domain.DTO.API.MovimentoContaCorrente saidas)
        {
            MovimentoContaCorrenteRepository movimentoContaCorrenteRepository = new MovimentoContaCorrenteRepository(_contexto);
            // A missing mcc_datahora defaults to the local time of the call.
            DateTime data = saidas.mcc_datahora.HasValue ? saidas.mcc_datahora.Value : DateTime.Now;
            MovimentoContaCorrente movimentoContaCorrente = new MovimentoContaCorrente(saidas.ctc_id, codigoLocal, saidas.ctg_id, saidas.tpd_id, saidas.pes_id, saidas.prc_id, data, saidas.mcc_valor, saidas.mcc_valorjuros,
                                                                      saidas.mcc_valormulta, saidas.mcc_valordesconto, saidas.mcc_complemento, TipoMovimentacaoFinanceira.Saida, false, saidas.cpr_numerodocumento, saidas.ntf_id,
                                                                      saidas.mcc_transferencia, saidas.nfp_id, saidas.mcc_quitadoantecipacao, null, null, null, null, saidas.orc_id, saidas.anm_id, null,saidas.mcc_naomovimentacaixa);

            movimentoContaCorrenteRepository.Inserir(movimentoContaCorrente);
            // Salvar runs before returning, so the caller gets an entity that has already been
            // submitted to the store.
            movimentoContaCorrenteRepository.Salvar();

            return movimentoContaCorrente;
        }

        /// <summary>
        /// Same construction as RegistrarSaida but typed Entrada, with mcc_transferencia, orc_id
        /// and anm_id left null.
        /// </summary>
        public MovimentoContaCorrente RegistrarEntrada(long codigoLocal, MelbeTro.Domain.DTO.API.MovimentoContaCorrente entradas)
        {
            MovimentoContaCorrenteRepository movimentoContaCorrenteRepository = new MovimentoContaCorrenteRepository(_contexto);
            DateTime data = entradas.mcc_datahora.HasValue ? entradas.mcc_datahora.Value : DateTime.Now;
            MovimentoContaCorrente movimentoContaCorrente = new MovimentoContaCorrente(entradas.ctc_id, codigoLocal, entradas.ctg_id, entradas.tpd_id, entradas.pes_id, entradas.prc_id, data, entradas.mcc_valor, entradas.mcc_valorjuros,
                                                                      entradas.mcc_valormulta, entradas.mcc_valordesconto, entradas.mcc_complemento, TipoMovimentacaoFinanceira.Entrada, false, entradas.cpr_numerodocumento, entradas.ntf_id,
                                                                      null, entradas.nfp_id, entradas.mcc_quitadoantecipacao, null, null, null, null, null, null, null, entradas.mcc_naomovimentacaixa);

            movimentoContaCorrenteRepository.Inserir(movimentoContaCorrente);
            movimentoContaCorrenteRepository.Salvar();

            return movimentoContaCorrente;
        }

        /// <summary>
        /// Reverses one movement. It inserts a mirror record in the opposite direction, flags the
        /// original, recalculates its parcel's status, and reverses the other leg of a transfer. It
        /// then hands the original id to the cheque service. It uses its own new contexts rather
        /// than _contexto and commits in separate steps.
        /// </summary>
        public MovimentoContaCorrente EstornarLancamento(long codigoLancamento)
        {
            MovimentoContaCorrenteRepository ctaRepository = new MovimentoContaCorrenteRepository(new MelbeTroContext());
            var movimento = ctaRepository.BuscarPorId(codigoLancamento);

            // Rejects a record that is already reversed (mcc_estornado) or that is itself a
            // reversal (mcc_movimentoestornado set), so nothing is reversed twice and a reversal
            // is never reversed.
            if (movimento.mcc_estornado || movimento.mcc_movimentoestornado != null) throw new Exception("Não é possível estornar lançamento pois já é um registro de estorno ou movimento ja esta estornado");

            // The direction flips: an original with code 1 gets an Entrada reversal, and any other
            // code gets a Saida.
            TipoMovimentacaoFinanceira tipoMovimentacao = TipoMovimentacaoFinanceira.Saida;
            if (movimento.mcc_entradasaida == 1)
            {
                tipoMovimentacao = TipoMovimentacaoFinanceira.Entrada;
            }

            // Copies every field of the original except the date, which becomes now, and the
            // complement, which gets a suffix. The last argument passes the original's mcc_id.
            MovimentoContaCorrente cc = new MovimentoContaCorrente(movimento.ctc_id, movimento.loc_id, movimento.ctg_id, movimento.tpd_id, movimento.pes_id, movimento.prc_id, DateTime.Now, movimento.mcc_valor,
                movimento.mcc_valorjuros, movimento.mcc_valormulta, movimento.mcc_valordesconto, movimento.mcc_complemento + " (Registro de estorno)", tipoMovimentacao, movimento.mcc_conciliado, movimento.mcc_numerodocumento,
                movimento.ntf_id, movimento.mcc_transferencia, movimento.nfp_id, movimento.mcc_quitadoantecipacao, movimento.his_id, movimento.pdm_id, movimento.fpg_id, movimento.cpg_id, movimento.orc_id, movimento.anm_id, movimento.mcc_id);
            
            // The copy must not carry the reversed flag, or the listings would hide it as an
            // already reversed record.
            cc.mcc_estornado = false;            
            ctaRepository.Inserir(cc);
            // The reversal record is committed on its own, before the original or its parcel is
            // touched.
            ctaRepository.Commit();

            // Parcel status is recalculated only inside the prc_id branch; the ntf_id == null half
            // of the condition only reaches the flag assignment, which is repeated before the
            // final Commit.
            if (movimento.prc_id != null || movimento.ntf_id == null)
            {
                movimento.mcc_estornado = true;
                decimal total = 0;
                if (movimento.prc_id != null)
                {
                    // Sums mcc_valor over records on the same parcel that are not flagged reversed
                    // and are not the original. The query runs after the reversal record above has
                    // been committed.
                    foreach (var m in ctaRepository.Consultar(m => m.prc_id == movimento.prc_id && m.mcc_estornado == false && m.mcc_id != movimento.mcc_id).ToList())
                        total += m.mcc_valor;

                    ParcelaRepository parcelaRepository = new ParcelaRepository(new MelbeTroContext());
                    var parcela = parcelaRepository.BuscarPorId(movimento.prc_id.Value);
                    // A zero sum puts the parcel back to ParcelaAberta; any other sum, negative
                    // included, marks it Liquidada. Each status change is committed on the parcel
                    // repository's own context.
                    if (total == 0)
                    {
                        parcela.SetPrc_Status(StatusParcela.ParcelaAberta);
                        parcelaRepository.Editar(parcela);
                        parcelaRepository.Commit();
                    }
                    else
                    {
                        parcela.SetPrc_Status(StatusParcela.Liquidada);
                        parcelaRepository.Editar(parcela);
                        parcelaRepository.Commit();
                    }
                }
            }
            // For a transfer, the other leg gets the same treatment: a reversal record in the
            // opposite direction and the leg itself flagged. When the other leg is not found, this
            // step is skipped.
            if (movimento.mcc_transferencia != null)
            {
                var movimentoTransf = ctaRepository.BuscarPorId(movimento.mcc_transferencia.Value);
                if (movimentoTransf != null)
                {
                    tipoMovimentacao = TipoMovimentacaoFinanceira.Saida;
                    if (movimentoTransf.mcc_entradasaida == 1)
                    {
                        tipoMovimentacao = TipoMovimentacaoFinanceira.Entrada;
                    }

                    // Same copy as for the original, except the complement is set afterwards and
                    // the last argument is the leg's own mcc_movimentoestornado, which
                    // SetMcc_MovimentoEstornado then replaces with the leg's id.
                    MovimentoContaCorrente cc2 = new MovimentoContaCorrente(movimentoTransf.ctc_id, movimentoTransf.loc_id, movimentoTransf.ctg_id, movimentoTransf.tpd_id, movimentoTransf.pes_id, movimentoTransf.prc_id, DateTime.Now, movimentoTransf.mcc_valor,
                        movimentoTransf.mcc_valorjuros, movimentoTransf.mcc_valormulta, movimentoTransf.mcc_valordesconto, movimentoTransf.mcc_complemento, tipoMovimentacao, movimentoTransf.mcc_conciliado, movimentoTransf.mcc_numerodocumento,
                        movimentoTransf.ntf_id, movimentoTransf.mcc_transferencia, movimentoTransf.nfp_id, movimentoTransf.mcc_quitadoantecipacao, movimentoTransf.his_id, movimentoTransf.pdm_id, movimentoTransf.fpg_id, movimentoTransf.cpg_id, movimentoTransf.orc_id, movimentoTransf.anm_id, movimentoTransf.mcc_movimentoestornado);

                    cc2.SetMcc_Complemento(movimentoTransf.mcc_complemento + " (Registro de estorno)");
                    movimentoTransf.mcc_estornado = true;
                    cc2.SetMcc_MovimentoEstornado(movimentoTransf.mcc_id);
                    cc2.mcc_estornado = false;
                    // The insert and the edit are only staged here; they are stored by the Commit
                    // that follows the flagging of the original.
                    ctaRepository.Inserir(cc2);
                    ctaRepository.Editar(movimentoTransf);
                }
            }

            // Flagging the original and storing the transfer-leg changes happen in one Commit.
            movimento.mcc_estornado = true;
            ctaRepository.Editar(movimento);
            ctaRepository.Commit();

            // Runs only after every reversal record is stored, with the original id and
            // StatusCheque.Disponivel.
            OcorrenciaChequeAppService ocorrenciaChequeAppService = new OcorrenciaChequeAppService();
            ocorrenciaChequeAppService.EstornoMovimentoCheque(codigoLancamento, StatusCheque.Disponivel);

            return movimento;
        }

        /// <summary>
        /// Returns the detail fields of one movement by id. The left join keeps records with no
        /// person, whose pes_nome comes back null, and a record flagged mcc_naomovimentacaixa
        /// yields no row.
        /// </summary>
        public IQueryable<MovimentoContaCorrenteDetalhesDTO> ListarDetalhes(long codigoLancamento)
        {
            List<object> parametros = new List<object>();
            // The single entry is what {0} in the SQL refers to.
            parametros.Add(codigoLancamento);
            RepositoryBase<MovimentoContaCorrenteDetalhesDTO> repositorio = new RepositoryBase<MovimentoContaCorrenteDetalhesDTO>(new MelbeTroContext());
            string sql = @"select MovimentoContaCorrente.mcc_id, MovimentoContaCorrente.pes_id, Pessoa.pes_nome, 
                            MovimentoContaCorrente.mcc_valorjuros, MovimentoContaCorrente.mcc_valormulta, 
                            MovimentoContaCorrente.mcc_valordesconto, MovimentoContaCorrente.mcc_complemento,
                            MovimentoContaCorrente.mcc_numerodocumento
                                from MovimentoContaCorrente
                                left join Pessoa on(Pessoa.pes_id = MovimentoContaCorrente.pes_id)
                            where MovimentoContaCorrente.mcc_id = {0} and MovimentoContaCorrente.mcc_naomovimentacaixa = false";


            return repositorio.ComandoSql(sql, parametros);
        }

        /// <summary>
        /// Lists one location's movements through a flat query and folds them into
        /// MovimentoContaDTO groups with running totals. The selected mcc_valor is already adjusted
        /// to valor + juros + multa - desconto, with nulls counting as 0 (e.g. 100 + 5 + 2 - 7 =
        /// 100). Optional filters are appended as SQL text, while the parameter list is always
        /// filled in full because the SQL refers to entries by position.
        /// </summary>
        public IQueryable<MovimentoContaDTO> ListarMovimentacao(long codigoLocal, DateTime? dataInicial, DateTime? dataFinal, bool mostrarEstornados, long? codigoPessoa = null, string valorInicial = null, string valorFinal = null, string tipoMovimentacao = null, string contas = null, string filtro = null, long? contaGerencial = null)
        {
            // Positions: 0 location, 1 and 2 dates, 3 and 4 value bounds, 5 type list, 6 account
            // list, 7 the %-wrapped filtro, 8 person, 9 managerial account.
            List<object> parametros = new List<object>();
            parametros.Add(codigoLocal);
            // Without a start date the range begins at the earliest DateTime converted to local
            // time, which in practice sets no lower bound; without an end date it ends now.
            if (dataInicial == null)
                dataInicial = new DateTime().ToLocalTime();
            parametros.Add(dataInicial);
            if (dataFinal == null)
                dataFinal = DateTime.Now;
            parametros.Add(dataFinal);
            parametros.Add(valorInicial);
            parametros.Add(valorFinal);
            parametros.Add(tipoMovimentacao);
            parametros.Add(contas);
            // Wrapped in % so ilike matches a substring anywhere; a null filtro still produces a
            // two-character pattern.
            parametros.Add("%" + filtro + "%");
            parametros.Add(codigoPessoa);
            parametros.Add(contaGerencial);

            RepositoryBase<MovimentoContaCorrenteDTO> repositorio = new RepositoryBase<MovimentoContaCorrenteDTO>(new MelbeTroContext());
            string sql = @"select MovimentoContaCorrente.mcc_id, MovimentoContaCorrente.ctc_id, ContaCorrente.ctc_descricao, 
                            MovimentoContaCorrente.ctg_id, ContaGerencial.ctg_descricao, Banco.ban_id, Banco.ban_descricao, 
                            MovimentoContaCorrente.mcc_dataHora,
                            (MovimentoContaCorrente.mcc_valor+coalesce(MovimentoContaCorrente.mcc_valorjuros,0)+coalesce(MovimentoContaCorrente.mcc_valormulta,0))-coalesce(MovimentoContaCorrente.mcc_valordesconto,0) as mcc_valor,
                            MovimentoContaCorrente.mcc_entradasaida, MovimentoContaCorrente.mcc_estornado, MovimentoContaCorrente.mcc_movimentoestornado,
                            MovimentoContaCorrente.mcc_transferencia
                                from MovimentoContaCorrente
                                     inner join ContaCorrente on(MovimentoContaCorrente.ctc_id = ContaCorrente.ctc_id)
                                     left join ContaGerencial on(MovimentoContaCorrente.ctg_id = ContaGerencial.ctg_id)
                                     left join Banco on(Banco.ban_id = ContaCorrente.ban_id)
                                     left join Pessoa on(Pessoa.pes_id = MovimentoContaCorrente.pes_id)
                            where MovimentoContaCorrente.loc_id = {0} and MovimentoContaCorrente.mcc_naomovimentacaixa = false";

            if (dataInicial != null && dataFinal != null)
            {
                // Both dates are set by this point, so this inclusive range on whole days applies.
                // The time of day is dropped, so a record late on the end day still matches.
                sql = string.Concat(sql, @" and cast(MovimentoContaCorrente.mcc_dataHora as date) between cast({1} as date) and cast({2} as date) ");
            }
            else if (dataInicial != null)
            {
                sql = string.Concat(sql, " and cast(MovimentoContaCorrente.mcc_dataHora as date) > cast({1} as date) ");
            }

            // Both bounds give an inclusive range, a start alone means an exact match, and an end
            // alone adds nothing. The comparison uses the stored mcc_valor column, not the
            // adjusted sum selected above.
            if (!string.IsNullOrEmpty(valorInicial) && !string.IsNullOrEmpty(valorFinal))
            {
                sql = string.Concat(sql, @" and MovimentoContaCorrente.mcc_valor between cast({3} as numeric) and cast({4} as numeric) ");
            }
            else if (!string.IsNullOrEmpty(valorInicial) && string.IsNullOrEmpty(valorFinal))
            {
                sql = string.Concat(sql, " and MovimentoContaCorrente.mcc_valor = cast({3} as numeric) ");
            }

            if (mostrarEstornados == false)
            {
                // Hides both reversed originals and the reversal records that point at them.
                sql = string.Concat(sql, @" and MovimentoContaCorrente.mcc_estornado = false and MovimentoContaCorrente.mcc_movimentoestornado is null ");
            }

            // Splits a comma list of codes. Entries below 3 build the mcc_entradasaida IN list,
            // and every other entry, empty ones included, requests transfers. For example "1,3"
            // gives in(1) or any transfer, "2" gives in(2), and "3" gives transfers only. The
            // trailing comma is cut off before the list is spliced in.
            if (!string.IsNullOrEmpty(tipoMovimentacao))
            {
                string settipoMovimentacao = null;
                string tipoTransferencia = null;

                var s = tipoMovimentacao.Split(',');
                foreach (var t in s)
                {
                    if (!string.IsNullOrEmpty(t) && t.ToInt() < 3)
                        settipoMovimentacao = settipoMovimentacao + TextoHelper.RetornaNumeros(t) + ",";
                    else
                        tipoTransferencia += TextoHelper.RetornaNumeros(t);
                }

                if (!string.IsNullOrEmpty(settipoMovimentacao) && !string.IsNullOrEmpty(tipoTransferencia))
                {
                    sql = sql + " and (MovimentoContaCorrente.mcc_entradasaida in(" + settipoMovimentacao.Substring(0, settipoMovimentacao.Length - 1) + ") or MovimentoContaCorrente.mcc_transferencia is not null)";
                }
                else if (!string.IsNullOrEmpty(settipoMovimentacao) && string.IsNullOrEmpty(tipoTransferencia))
                {
                    sql = sql + " and MovimentoContaCorrente.mcc_entradasaida in(" + settipoMovimentacao.Substring(0, settipoMovimentacao.Length - 1) + ")";
                }
                else if (string.IsNullOrEmpty(settipoMovimentacao) && !string.IsNullOrEmpty(tipoTransferencia))
                {
                    sql = string.Concat(sql, @" and MovimentoContaCorrente.mcc_transferencia is not null");
                }
            }

            // Each non-empty entry goes through TextoHelper.RetornaNumeros into an IN list on
            // ctc_id. If every entry is empty, the builder stays null and the Substring call
            // throws.
            if (!string.IsNullOrEmpty(contas))
            {
                string setcontasInStatement = null;

                var s = contas.Split(',');
                foreach (var t in s)
                {
                    if (!string.IsNullOrEmpty(t))
                        setcontasInStatement = setcontasInStatement + TextoHelper.RetornaNumeros(t) + ",";
                }
                sql = sql + " and MovimentoContaCorrente.ctc_id in(" + setcontasInStatement.Substring(0, setcontasInStatement.Length - 1) + ")";
            }

            if (codigoPessoa != null)
                sql += " and MovimentoContaCorrente.pes_id = {8} ";

            // Case-insensitive pattern match over the complement, the person's name and both
            // account descriptions.
            if (!string.IsNullOrEmpty(filtro))
            {
                sql += " and (MovimentoContaCorrente.mcc_complemento ilike {6} or Pessoa.pes_nome  ilike {6} or ContaGerencial.ctg_descricao  ilike {6} or  ContaCorrente.ctc_descricao ilike {6}) ";
            }

            if (contaGerencial != null)
                sql += " and MovimentoContaCorrente.ctg_id = {9} ";

            // Newest first; for a transfer pair this order decides which leg is met first in the
            // loop below and kept.
            sql += @" order by MovimentoContaCorrente.mcc_dataHora desc";
            var lista = repositorio.ComandoSql(sql, parametros).ToList();
            var listaGroup = new List<MovimentoContaDTO>();

            for (int i = 0; i < lista.Count; i++)
            {

                // A row's contribution to the totals is zero for reversed rows and transfer legs.
                // Otherwise an inflow is positive and code 1 is negative, so an outflow of 40 adds
                // -40.
                decimal valorTotal = 0;
                if (lista[i].mcc_estornado == false && lista[i].mcc_transferencia == null)
                {
                    if (lista[i].mcc_entradasaida == 1)
                    {
                        valorTotal = -lista[i].mcc_valor;
                    }
                    else
                    {
                        valorTotal = lista[i].mcc_valor;
                    }
                }

                long codigoTransferencia = 0;
                // Attaches the other leg of a transfer. It is taken from the result set when
                // present, or else fetched by id with a second query whose mcc_valor is not
                // adjusted. If neither finds it, trans is null and reading its mcc_id throws.
                if (lista[i].mcc_transferencia != null)
                {
                    var trans = lista.Find(l => l.mcc_id == lista[i].mcc_transferencia);
                    if (trans == null)
                    {
                        // mcc_transferencia is a long, so only its digits are concatenated into
                        // the SQL text.
                        string sqltrans = @"select MovimentoContaCorrente.mcc_id, MovimentoContaCorrente.ctc_id, ContaCorrente.ctc_descricao, 
                                        MovimentoContaCorrente.ctg_id, ContaGerencial.ctg_descricao, Banco.ban_id, Banco.ban_descricao, 
                                        MovimentoContaCorrente.mcc_dataHora, MovimentoContaCorrente.mcc_valor,
                                        MovimentoContaCorrente.mcc_entradasaida, MovimentoContaCorrente.mcc_estornado, MovimentoContaCorrente.mcc_movimentoestornado,
                                        MovimentoContaCorrente.mcc_transferencia
                                            from MovimentoContaCorrente
                                                 inner join ContaCorrente on(MovimentoContaCorrente.ctc_id = ContaCorrente.ctc_id)
                                                 left join ContaGerencial on(MovimentoContaCorrente.ctg_id = ContaGerencial.ctg_id)
                                                 left join Banco on(Banco.ban_id = ContaCorrente.ban_id)
                                        where MovimentoContaCorrente.mcc_id = " + lista[i].mcc_transferencia;

                        trans = repositorio.ComandoSql(sqltrans, parametros).ToList().Find(lt => lt.mcc_id == lista[i].mcc_transferencia);
                    }
                    lista[i].transferencia = trans;
                    codigoTransferencia = trans.mcc_id;
                }


                // Both branches of the inner loop break on the first group, so j never passes 0. A
                // row joins listaGroup[0] unless its transfer partner is already there; in that
                // case the row is left out and the pair shows once through the partner's
                // transferencia. Non-transfer rows search for id 0.
                if (listaGroup.Count > 0)
                {
                    bool adicionou = false;
                    for (int j = 0; j < listaGroup.Count; j++)
                    {
                        var dataLocal = lista[i].mcc_dataHora;
                        string mcc_dataHora = dataLocal.ToString().RetornaDataInvertida();
                        dataLocal = listaGroup[j].mcc_dataHora;
                        string l_dataHora = dataLocal.ToString().RetornaDataInvertida();
                        var enc = listaGroup[j].Movimento.Find(t => t.mcc_id == codigoTransferencia);
                        if (enc == null)
                        {
                            // saldoItem and the group total both take the row's contribution
                            // computed above.
                            lista[i].saldoItem += valorTotal;
                            listaGroup[j].mcc_valorTotal += valorTotal;
                            listaGroup[j].Movimento.Add(lista[i]);
                            adicionou = true;
                            break;
                        }
                        else
                        {
                            adicionou = true;
                            break;
                        }
                    }
                    if (adicionou == false)
                    {
                        var pos = listaGroup.Count;
                        listaGroup.Add(new MovimentoContaDTO() { mcc_valorTotal = valorTotal, mcc_dataHora = lista[i].mcc_dataHora });
                        listaGroup[pos].Movimento.Add(lista[i]);
                    }
                }
                else
                {
                    // The first row opens the only group, with its own contribution as the
                    // starting total.
                    listaGroup.Add(new MovimentoContaDTO() { mcc_valorTotal = valorTotal, mcc_dataHora = lista[i].mcc_dataHora });
                    listaGroup[0].Movimento.Add(lista[i]);
                }
            }
            return listaGroup.AsQueryable<MovimentoContaDTO>();
        }

        /// <summary>
        /// Groups by current account: rows are ordered by ctc_id and all go under one
        /// MovimentoContaDTO. Each contiguous run of one account becomes a Contas entry holding its
        /// rows, its inflow and outflow sums, and a previous balance from ContaCorrenteAppService.
        /// It selects more detail columns than ListarMovimentacao but uses the same parameter
        /// positions and filters.
        /// </summary>
        public IQueryable<MovimentoContaDTO> ListarMovimentacaoNew(long codigoEmpresa, long codigoLocal, DateTime? dataInicial, DateTime? dataFinal, bool mostrarEstornados, long? codigoPessoa = null, string valorInicial = null, string valorFinal = null, string tipoMovimentacao = null, string contas = null, string filtro = null, long? contaGerencial = null)
        {
            List<object> parametros = new List<object>();
            parametros.Add(codigoLocal);
            // A missing start date becomes the earliest DateTime in local time; that value is also
            // sent as the cut-off for every previous-balance lookup.
            if (dataInicial == null)            
                dataInicial = new DateTime().ToLocalTime();
            
            parametros.Add(dataInicial);
            if (dataFinal == null)            
                dataFinal = DateTime.Now;            
            parametros.Add(dataFinal);
            parametros.Add(valorInicial);
            parametros.Add(valorFinal);
            parametros.Add(tipoMovimentacao);
            parametros.Add(contas);
            parametros.Add("%" + filtro + "%");
            parametros.Add(codigoPessoa);
            parametros.Add(contaGerencial);

            RepositoryBase<MovimentoContaCorrenteDTO> repositorio = new RepositoryBase<MovimentoContaCorrenteDTO>(new MelbeTroContext());
            string sql = @"select MovimentoContaCorrente.mcc_id, MovimentoContaCorrente.ctc_id, ContaCorrente.ctc_descricao, 
                            MovimentoContaCorrente.ctg_id, ContaGerencial.ctg_descricao, Banco.ban_id, Banco.ban_descricao, 
                            MovimentoContaCorrente.mcc_dataHora,
                            (MovimentoContaCorrente.mcc_valor+coalesce(MovimentoContaCorrente.mcc_valorjuros,0)+coalesce(MovimentoContaCorrente.mcc_valormulta,0))-coalesce(MovimentoContaCorrente.mcc_valordesconto,0) as mcc_valor,
                            MovimentoContaCorrente.mcc_entradasaida, MovimentoContaCorrente.mcc_estornado, MovimentoContaCorrente.mcc_movimentoestornado,
                            MovimentoContaCorrente.mcc_transferencia, MovimentoContaCorrente.pes_id, Pessoa.pes_nome, MovimentoContaCorrente.mcc_valorjuros, MovimentoContaCorrente.mcc_valormulta,
                            MovimentoContaCorrente.mcc_valordesconto, MovimentoContaCorrente.mcc_complemento, MovimentoContaCorrente.mcc_numerodocumento, Banco.ban_id
                                from MovimentoContaCorrente
                                     inner join ContaCorrente on(MovimentoContaCorrente.ctc_id = ContaCorrente.ctc_id)
                                     left join ContaGerencial on(MovimentoContaCorrente.ctg_id = ContaGerencial.ctg_id)
                                     left join Banco on(Banco.ban_id = ContaCorrente.ban_id)
                                     left join Pessoa on(Pessoa.pes_id = MovimentoContaCorrente.pes_id)
                            where MovimentoContaCorrente.loc_id = {0} and MovimentoContaCorrente.mcc_naomovimentacaixa = false";

            if (dataInicial != null && dataFinal != null)
            {
                sql = string.Concat(sql, @" and cast(MovimentoContaCorrente.mcc_dataHora as date) between cast({1} as date) and cast({2} as date) ");
            }
            else if (dataInicial != null)
            {
                sql = string.Concat(sql, " and cast(MovimentoContaCorrente.mcc_dataHora as date) > cast({1} as date) ");
            }

            if (!string.IsNullOrEmpty(valorInicial) && !string.IsNullOrEmpty(valorFinal))
            {
                sql = string.Concat(sql, @" and MovimentoContaCorrente.mcc_valor between cast({3} as numeric) and cast({4} as numeric) ");
            }
            else if (!string.IsNullOrEmpty(valorInicial) && string.IsNullOrEmpty(valorFinal))
            {
                sql = string.Concat(sql, " and MovimentoContaCorrente.mcc_valor = cast({3} as numeric) ");
            }

            if (!string.IsNullOrEmpty(tipoMovimentacao))
            {
                string settipoMovimentacao = null;
                string tipoTransferencia = null;

                var s = tipoMovimentacao.Split(',');
                foreach (var t in s)
                {
                    if (!string.IsNullOrEmpty(t) && t.ToInt() < 3)
                        settipoMovimentacao = settipoMovimentacao + TextoHelper.RetornaNumeros(t) + ",";
                    else
                        tipoTransferencia += TextoHelper.RetornaNumeros(t);
                }

                if (!string.IsNullOrEmpty(settipoMovimentacao) && !string.IsNullOrEmpty(tipoTransferencia))
                {
                    sql = sql + " and (MovimentoContaCorrente.mcc_entradasaida in(" + settipoMovimentacao.Substring(0, settipoMovimentacao.Length - 1) + ") or MovimentoContaCorrente.mcc_transferencia is not null)";
                }
                else if (!string.IsNullOrEmpty(settipoMovimentacao) && string.IsNullOrEmpty(tipoTransferencia))
                {
                    sql = sql + " and MovimentoContaCorrente.mcc_entradasaida in(" + settipoMovimentacao.Substring(0, settipoMovimentacao.Length - 1) + ")";
                }
                else if (string.IsNullOrEmpty(settipoMovimentacao) && !string.IsNullOrEmpty(tipoTransferencia))
                {
                    sql = string.Concat(sql, @" and MovimentoContaCorrente.mcc_transferencia is not null");
                }
            }

            if (!string.IsNullOrEmpty(contas))
            {
                string setcontasInStatement = null;

                var s = contas.Split(',');
                foreach (var t in s)
                {
                    if (!string.IsNullOrEmpty(t))
                        setcontasInStatement = setcontasInStatement + TextoHelper.RetornaNumeros(t) + ",";
                }
                sql = sql + " and MovimentoContaCorrente.ctc_id in(" + setcontasInStatement.Substring(0, setcontasInStatement.Length - 1) + ")";
            }

            if (codigoPessoa != null)
                sql += " and MovimentoContaCorrente.pes_id = {8} ";

            if (!string.IsNullOrEmpty(filtro))
            {
                sql += " and (MovimentoContaCorrente.mcc_complemento ilike {6} or Pessoa.pes_nome  ilike {6} or ContaGerencial.ctg_descricao  ilike {6} or  ContaCorrente.ctc_descricao ilike {6}) ";
            }

            if (contaGerencial != null)
                sql += " and MovimentoContaCorrente.ctg_id = {9} ";

            // Ordering by ctc_id first keeps each account's rows together. The ctc_id tracker
            // below depends on this, because it opens a new Contas entry whenever the account
            // differs from the previous row's.
            sql += @" order by MovimentoContaCorrente.ctc_id, MovimentoContaCorrente.mcc_dataHora desc";
            var lista = repositorio.ComandoSql(sql, parametros).ToList();
            var listaGroup = new List<MovimentoContaDTO>();

            // Account of the previous row; 0 before the first row.
            long ctc_id = 0;
            for (int i = 0; i < lista.Count; i++)
            {
                // Per-row amounts, reset on each iteration. Code 1 counts as an outflow and as a
                // negative amount in the group total, and any other code counts as an inflow.
                // Reversed rows and transfer legs are included.
                decimal valorTotal = 0, valorTotalEntrada = 0, valorTotalSaida = 0;
                if (lista[i].mcc_entradasaida == 1)
                {
                    valorTotal = -lista[i].mcc_valor;
                    valorTotalSaida += lista[i].mcc_valor;
                }
                else
                {
                    valorTotalEntrada += lista[i].mcc_valor;
                    valorTotal = lista[i].mcc_valor;
                }

                // Same partner lookup as in ListarMovimentacao, but only attached here; the row is
                // kept either way.
                if (lista[i].mcc_transferencia != null)
                {
                    var trans = lista.Find(l => l.mcc_id == lista[i].mcc_transferencia);
                    if (trans == null)
                    {
                        string sqltrans = @"select MovimentoContaCorrente.mcc_id, MovimentoContaCorrente.ctc_id, ContaCorrente.ctc_descricao, 
                                        MovimentoContaCorrente.ctg_id, ContaGerencial.ctg_descricao, Banco.ban_id, Banco.ban_descricao, 
                                        MovimentoContaCorrente.mcc_dataHora, MovimentoContaCorrente.mcc_valor,
                                        MovimentoContaCorrente.mcc_entradasaida, MovimentoContaCorrente.mcc_estornado, MovimentoContaCorrente.mcc_movimentoestornado,
                                        MovimentoContaCorrente.mcc_transferencia
                                            from MovimentoContaCorrente
                                                 inner join ContaCorrente on(MovimentoContaCorrente.ctc_id = ContaCorrente.ctc_id)
                                                 left join ContaGerencial on(MovimentoContaCorrente.ctg_id = ContaGerencial.ctg_id)
                                                 left join Banco on(Banco.ban_id = ContaCorrente.ban_id)
                                        where MovimentoContaCorrente.mcc_id = " + lista[i].mcc_transferencia;

                        trans = repositorio.ComandoSql(sqltrans, parametros).ToList().Find(lt => lt.mcc_id == lista[i].mcc_transferencia);
                    }
                    lista[i].transferencia = trans;
                }
                
                if (listaGroup.Count > 0)
                {                    
                    // listaGroup gets its one group on the first row and no other, so this loop
                    // runs once per later row.
                    for (int j = 0; j < listaGroup.Count; j++)
                    {
                        lista[i].saldoItem += valorTotal;
                        listaGroup[j].mcc_valorTotal += valorTotal;

                        // A new account run: its Contas entry starts with this row and fetches the
                        // previous balance for the account as of dataInicial, filtered by
                        // contaGerencial.
                        if (lista[i].ctc_id != ctc_id)
                        {
                            var con = new MelbeTro.Domain.DTO.Contas();
                            con.ctc_id = lista[i].ctc_id;
                            con.ban_id = lista[i].ban_id;
                            con.ctc_descricao = lista[i].ctc_descricao;
                            con.Movimento.Add(lista[i]);
                            con.saldoAnterior = _contaCorrenteAppService.BuscarSaldoAnteriorContaCorrente((int)codigoEmpresa, codigoLocal, dataInicial.Value, con.ctc_id.ToString(), contaGerencial).Value;
                            con.entrada = valorTotalEntrada;
                            con.saida = valorTotalSaida;

                            listaGroup[j].Contas.Add(con);
                            ctc_id = lista[i].ctc_id;
                        }
                        else
                        {
                            // Same account as the previous row: the row's amounts are added to the
                            // existing entry. For example, rows of 100 in and 30 out leave entrada
                            // 100 and saida 30, and move the group total by +70.
                            var contaAnt = listaGroup[j].Contas.Find(conta => conta.ctc_id == ctc_id);
                            contaAnt.entrada += valorTotalEntrada;
                            contaAnt.saida += valorTotalSaida;
                            contaAnt.Movimento.Add(lista[i]);
                        }
                    }
                }
                else
                {
                    // The first row sets the tracker and creates both the group and its first
                    // Contas entry.
                    ctc_id = lista[i].ctc_id;
                    var grupo = new MovimentoContaDTO() { mcc_valorTotal = valorTotal, mcc_dataHora = lista[i].mcc_dataHora };
                    var conta = new MelbeTro.Domain.DTO.Contas();
                    conta.ctc_id = lista[i].ctc_id;
                    conta.ctc_descricao = lista[i].ctc_descricao;
                    conta.ban_id = lista[i].ban_id;
                    conta.saldoAnterior = _contaCorrenteAppService.BuscarSaldoAnteriorContaCorrente((int)codigoEmpresa, codigoLocal, dataInicial.Value, ctc_id.ToString(), contaGerencial).Value;
                    conta.entrada = valorTotalEntrada;
                    conta.saida = valorTotalSaida;

                    grupo.Contas = new List<MelbeTro.Domain.DTO.Contas>();
                    grupo.Contas.Add(conta);
                    listaGroup.Add(grupo);

                    // listaGroup[0].Contas[0] is the entry just created, so the first row lands in
                    // it.
                    listaGroup[0].Contas[0].Movimento.Add(lista[i]);
                }
            }

            return listaGroup.AsQueryable<MovimentoContaDTO>();           
        }

        /// <summary>
        /// Records a cash entry inside a UnitOfWork in one of three shapes: a set of double-entry
        /// partidas, a single inflow or outflow, or, for any other mcc_entradasaida, a transfer
        /// between two accounts. Any exception rolls the unit back and is rethrown.
        /// </summary>
        public MovimentoContaCorrente IncluirLancamentoCaixa(long codigoLocal, MelbeTro.Domain.DTO.API.MovimentoContaCorrente caixa)
        {
            using (UnitOfWork unitOfWork = new UnitOfWork())
            {
                try
                {
                    MovimentoContaCorrenteRepository movCorrenteRepository = new MovimentoContaCorrenteRepository(unitOfWork.contexto);

                    if (caixa.partidas != null && caixa.partidas.Count > 0)
                    {
                        MovimentoContaCorrente mcc = null;
                        // mcc_datahora is read here without a default, unlike the other two paths,
                        // and is converted to local time.
                        var data = caixa.mcc_datahora.Value;
                        data = data.ToLocalTime();
                        PartidaDobradaMovimentoRepository partidaDobradaMovimentoRepository = new PartidaDobradaMovimentoRepository(unitOfWork.contexto);
                        PartidaDobradaMovimento partidaDobradaMovimento = new PartidaDobradaMovimento(caixa.pdm_valor.Value);

                        partidaDobradaMovimentoRepository.Inserir(partidaDobradaMovimento);
                        // The PartidaDobradaMovimento header is committed first so that its pdm_id
                        // exists to link every partida record.
                        partidaDobradaMovimentoRepository.Commit();
                        long codigoPartidaDobradaMovimento = partidaDobradaMovimento.pdm_id;

                        foreach (var item in caixa.partidas)
                        {
                            TipoMovimentacaoFinanceira tipoMovimentacao;
                            // Only codes 1 (Saida) and 2 (Entrada) produce a record; other
                            // partidas are skipped.
                            if (item.mcc_entradasaida > 0 && item.mcc_entradasaida < 3)
                            {
                                if (item.mcc_entradasaida == 2)
                                {
                                    tipoMovimentacao = TipoMovimentacaoFinanceira.Entrada;
                                }
                                else
                                {
                                    tipoMovimentacao = TipoMovimentacaoFinanceira.Saida;
                                }

                                mcc = new MovimentoContaCorrente(item.ctc_id, codigoLocal, item.ctg_id, null, item.pes_id, null, data, item.mcc_valor, null, null, null, item.mcc_complemento, tipoMovimentacao, false, item.mcc_numerodocumento,
                                                                  null, null, null, null, caixa.his_id, codigoPartidaDobradaMovimento, null, null, null, null, null, false);
                                movCorrenteRepository.Inserir(mcc);
                                movCorrenteRepository.Salvar();

                                // Called once per created record with caixa.ctc_id, which must
                                // have a value, and the entry date.
                                this._contaCorrenteAppService.removerSaldoContaCorrente(caixa.ctc_id.Value, data);
                            }
                        }

                        unitOfWork.Commit();

                        // Returns the last record created, or null when no partida had code 1 or
                        // 2.
                        return mcc;
                    }
                    else
                    {
                        MovimentoContaCorrente mcc = null;
                        var data = caixa.mcc_datahora.HasValue ? caixa.mcc_datahora.Value : DateTime.Now;

                        // Single entry: code 2 is an inflow and 1 an outflow, linked to the
                        // caller's his_id and pdm_id.
                        if (caixa.mcc_entradasaida > 0 && caixa.mcc_entradasaida < 3)
                        {
                            TipoMovimentacaoFinanceira tipoMovimentacao;
                            if (caixa.mcc_entradasaida == 2)
                            {
                                tipoMovimentacao = TipoMovimentacaoFinanceira.Entrada;
                            }
                            else
                            {
                                tipoMovimentacao = TipoMovimentacaoFinanceira.Saida;
                            }

                            mcc = new MovimentoContaCorrente(caixa.ctc_id, codigoLocal, caixa.ctg_id, null, caixa.pes_id, null, data, caixa.mcc_valor, null, null, null, caixa.mcc_complemento, tipoMovimentacao, false, caixa.mcc_numerodocumento,
                                                             null, null, null, null, caixa.his_id, caixa.pdm_id, null, null, null, null, null, false);
                            movCorrenteRepository.Inserir(mcc);
                            movCorrenteRepository.Commit();

                            this._contaCorrenteAppService.removerSaldoContaCorrente(caixa.ctc_id.Value, data);
                            unitOfWork.Commit();

                            return mcc;
                        }
                        else
                        {
                            // Transfer origin: an outflow on ctcorigem, with the destination
                            // account's ctc_id in the transfer slot for now. A null ctgorigem
                            // leaves the managerial account empty.
                            long? codigoctgorigem = caixa.ctgorigem == null ? null as long? : caixa.ctgorigem.ctg_id;
                            var mccOrigem = new MovimentoContaCorrente(caixa.ctcorigem.ctc_id, codigoLocal, codigoctgorigem, null, caixa.pes_id, null, data, caixa.mcc_valor, null, null, null, caixa.mcc_complemento, TipoMovimentacaoFinanceira.Saida, false, caixa.mcc_numerodocumento,
                                                               null, caixa.ctcdestino.ctc_id, null, null, caixa.his_id, null, null, null, null, null, null, false);
                            movCorrenteRepository.Inserir(mccOrigem);
                            // Saved before the destination is built, so that mccOrigem.mcc_id can
                            // be passed to it.
                            movCorrenteRepository.Salvar();
                            _contaCorrenteAppService.removerSaldoContaCorrente(caixa.ctcorigem.ctc_id.Value, data);

                            // The destination is booked at caixa.loc_id when given, or else at the
                            // same location as the origin.
                            long codigoLocald = codigoLocal;
                            if (caixa.loc_id != null)
                                codigoLocald = caixa.loc_id.Value;

                            long? codigoctgdestino = caixa.ctgdestino == null ? null as long? : caixa.ctgdestino.ctg_id;
                            // Transfer destination: an inflow on ctcdestino whose transfer slot
                            // holds the origin record's id.
                            var mccDestino = new MovimentoContaCorrente(caixa.ctcdestino.ctc_id, codigoLocald, codigoctgdestino, null, caixa.pes_id, null, data, caixa.mcc_valor, null, null, null, caixa.mcc_complemento, TipoMovimentacaoFinanceira.Entrada, false, caixa.mcc_numerodocumento,
                                                              null, mccOrigem.mcc_id, null, null, caixa.his_id, null, null, null, null, null, null, false);
                            movCorrenteRepository.Inserir(mccDestino);
                            movCorrenteRepository.Commit();
                            _contaCorrenteAppService.removerSaldoContaCorrente(caixa.ctcdestino.ctc_id.Value, data);

                            // Points the origin at the destination record, so each leg references
                            // the other, which is how ListarMovimentacao and EstornarLancamento
                            // find the partner.
                            mccOrigem.SetMcc_Transferencia(mccDestino.mcc_id);
                            movCorrenteRepository.Editar(mccOrigem);
                            movCorrenteRepository.Salvar();
                            unitOfWork.Commit();

                            // The destination leg is the one returned.
                            return mccDestino;
                        }
                    }
                }
                catch (Exception)
                {
                    unitOfWork.Rollback();
                    throw;
                }
            }
        }

        /// <summary>
        /// Lists one account's movements at one location within a date range, newest id first.
        /// Reversed originals, reversal records and records flagged mcc_naomovimentacaixa are left
        /// out. Positions: 0 location, 1 and 2 dates, 3 account, 4 managerial account, 5 value.
        /// </summary>
        public IQueryable<LancamentoCaixaDTO> ListarCaixa(long codigoLocal, DateTime? dataInicial, DateTime? dataFinal, long contaCorrente, long? consultaContaGerencial, decimal? consultaValor)
        {
            List<object> parametros = new List<object>();
            parametros.Add(codigoLocal);
            // Without a start date the range begins at the earliest DateTime in local time;
            // without an end date it ends now.
            if (dataInicial == null)
                dataInicial = new DateTime().ToLocalTime();
            parametros.Add(dataInicial);
            if (dataFinal == null)
                dataFinal = DateTime.Now;
            parametros.Add(dataFinal);
            parametros.Add(contaCorrente);
            parametros.Add(consultaContaGerencial);
            parametros.Add(consultaValor);

            RepositoryBase<LancamentoCaixaDTO> repositorio = new RepositoryBase<LancamentoCaixaDTO>(new MelbeTroContext());
            string sql = @"select MovimentoContaCorrente.mcc_id, MovimentoContaCorrente.loc_id, MovimentoContaCorrente.mcc_dataHora,
                            MovimentoContaCorrente.ctg_id, ContaGerencial.ctg_descricao, MovimentoContaCorrente.mcc_entradasaida,
                            MovimentoContaCorrente.mcc_valor, coalesce(MovimentoContaCorrente.mcc_valorjuros,0), coalesce(MovimentoContaCorrente.mcc_valormulta,0),
                            coalesce(MovimentoContaCorrente.mcc_valordesconto,0)
                            from MovimentoContaCorrente
                            left join ContaGerencial on(ContaGerencial.ctg_id = MovimentoContaCorrente.ctg_id)
                            where cast(MovimentoContaCorrente.mcc_dataHora as date) between {1} and {2} and MovimentoContaCorrente.mcc_estornado = false and MovimentoContaCorrente.mcc_movimentoestornado is null and MovimentoContaCorrente.mcc_naomovimentacaixa = false
                            and MovimentoContaCorrente.loc_id = {0} and MovimentoContaCorrente.ctc_id = {3}";

            if (consultaValor != null)
            {
                // Exact match on the stored mcc_valor, without juros, multa or desconto.
                sql += " and MovimentoContaCorrente.mcc_valor = {5} ";
            }

            if (consultaContaGerencial != null)
            {
                sql += " and MovimentoContaCorrente.ctg_id = {4} ";
            }

            sql += " order by movimentocontacorrente.mcc_id desc";

            repositorio.ComandoSql(sql, parametros);
            
            return repositorio.ComandoSql(sql, parametros);
        }

        /// <summary>
        /// Returns whole entity rows for one account and location, from the day of dataInicial
        /// onwards, comparing whole days and skipping records flagged mcc_naomovimentacaixa.
        /// </summary>
        public IQueryable<MovimentoContaCorrente> ListarMovimentoContaCorrente(long codigoLocal, long codigoContaCorrente, DateTime? dataInicial = null)
        {
            MovimentoContaCorrenteRepository repositorio = new MovimentoContaCorrenteRepository(new MelbeTroContext());
            List<object> parametros = new List<object>();
            parametros.Add(codigoLocal);
            parametros.Add(codigoContaCorrente);
            parametros.Add(dataInicial);

            string sql = "select movimentocontacorrente.* from movimentocontacorrente where loc_id = {0} and ctc_id = {1} and cast(mcc_datahora as date)>= {2} and mcc_naomovimentacaixa = false";
            
            return repositorio.ComandoSql(sql, parametros);
        }

        /// <summary>
        /// Builds and saves the inflow record exactly as RegistrarEntrada does, on _contexto.
        /// </summary>
        public MovimentoContaCorrente RegistrarEntradaReparcelamento(long codigoLocal, MelbeTro.Domain.DTO.API.MovimentoContaCorrente entradas)
        {
            MovimentoContaCorrenteRepository movimentoContaCorrenteRepository = new MovimentoContaCorrenteRepository(_contexto);
            DateTime data = entradas.mcc_datahora.HasValue ? entradas.mcc_datahora.Value : DateTime.Now;
            MovimentoContaCorrente movimentoContaCorrente = new MovimentoContaCorrente(entradas.ctc_id, codigoLocal, entradas.ctg_id, entradas.tpd_id, entradas.pes_id, entradas.prc_id, data, entradas.mcc_valor, entradas.mcc_valorjuros,
                                                                      entradas.mcc_valormulta, entradas.mcc_valordesconto, entradas.mcc_complemento, TipoMovimentacaoFinanceira.Entrada, false, entradas.cpr_numerodocumento, entradas.ntf_id,
                                                                      null, entradas.nfp_id, entradas.mcc_quitadoantecipacao, null, null, null, null, null, null, null, entradas.mcc_naomovimentacaixa);

            movimentoContaCorrenteRepository.Inserir(movimentoContaCorrente);
            movimentoContaCorrenteRepository.Salvar();

            return movimentoContaCorrente;
        }
        /// <summary>
        /// Summarises one account between two instants, inclusive, with the time of day counted,
        /// unlike the SQL listings that compare whole days. Every record in the range is included,
        /// reversed ones and reversal records too, and none is filtered on mcc_naomovimentacaixa.
        /// </summary>
        public MovimentoEntradaSaidaContaCorrenteDTO ListaMovimentoEntradaSaidaContaCorrente(long contaCorrenteId, DateTime dataInicial, DateTime dataFinal)
        {
            MovimentoEntradaSaidaContaCorrenteDTO movimentoEntradaSaidaContaCorrenteDTO = new MovimentoEntradaSaidaContaCorrenteDTO();
            MovimentoContaCorrenteRepository movimentoContaCorrenteRepository = new MovimentoContaCorrenteRepository(_contexto);

            // The filter runs in the query; sorting newest first happens in memory after ToList.
            foreach (MovimentoContaCorrente movimentoContaCorrente in movimentoContaCorrenteRepository.Consultar(c => c.ctc_id == contaCorrenteId && c.mcc_datahora >= dataInicial && c.mcc_datahora <= dataFinal).ToList().OrderByDescending(m => m.mcc_datahora))
            {
                MovimentoCaixaDTO movimentoCaixaDTO = new MovimentoCaixaDTO();
                decimal valormulta = movimentoContaCorrente.mcc_valormulta.HasValue ? movimentoContaCorrente.mcc_valormulta.Value : 0;
                decimal valorjuros = movimentoContaCorrente.mcc_valorjuros.HasValue ? movimentoContaCorrente.mcc_valorjuros.Value : 0;
                decimal valordesconto = movimentoContaCorrente.mcc_valordesconto.HasValue ? movimentoContaCorrente.mcc_valordesconto.Value : 0;
                var complemento = movimentoContaCorrente.mcc_complemento;

                // The adjusted amount is valor + juros + multa - desconto, with nulls as 0. Code 2
                // adds to the inflow total and code 1 to the outflow total; any other code is
                // listed but counted in neither.
                if (movimentoContaCorrente.mcc_entradasaida == 2)
                {
                    movimentoEntradaSaidaContaCorrenteDTO.valorTotalEntradas += movimentoContaCorrente.mcc_valor + valorjuros + valormulta - valordesconto;
                }
                else if (movimentoContaCorrente.mcc_entradasaida == 1)
                {
                    movimentoEntradaSaidaContaCorrenteDTO.valorTotalSaidas += movimentoContaCorrente.mcc_valor + valorjuros + valormulta - valordesconto;
                }

                // An empty complement is replaced by the managerial account's description when
                // ctg_id is set, using a new repository on _contexto for each such row.
                if (string.IsNullOrEmpty(movimentoContaCorrente.mcc_complemento))
                {
                    if (movimentoContaCorrente.ctg_id.HasValue)
                    {
                        ContaGerencialRepository contaGerencialRepository = new ContaGerencialRepository(_contexto);
                        complemento = contaGerencialRepository.BuscarPorId(movimentoContaCorrente.ctg_id.Value).ctg_descricao;
                    }
                }


                movimentoCaixaDTO.mcc_id = movimentoContaCorrente.mcc_id;
                movimentoCaixaDTO.mcc_dataHora = movimentoContaCorrente.mcc_datahora;
                movimentoCaixaDTO.mcc_entradasaida = movimentoContaCorrente.mcc_entradasaida;
                movimentoCaixaDTO.mcc_complemento = complemento;
                // The DTO keeps the raw mcc_valor with the three adjustments beside it, while the
                // totals above use the adjusted sum.
                movimentoCaixaDTO.mcc_valor = movimentoContaCorrente.mcc_valor;
                movimentoCaixaDTO.mcc_valormulta = valormulta;
                movimentoCaixaDTO.mcc_valorjuros = valorjuros;
                movimentoCaixaDTO.mcc_valordesconto = valordesconto;
                movimentoEntradaSaidaContaCorrenteDTO.Movimento.Add(movimentoCaixaDTO);
            }

            // For example, an inflow of 100 with 10 juros and an outflow of 50 with 5 desconto
            // give 110 - 45 = 65.
            movimentoEntradaSaidaContaCorrenteDTO.saldo = movimentoEntradaSaidaContaCorrenteDTO.valorTotalEntradas - movimentoEntradaSaidaContaCorrenteDTO.valorTotalSaidas;
                      
            return movimentoEntradaSaidaContaCorrenteDTO;
        }
    }
}
