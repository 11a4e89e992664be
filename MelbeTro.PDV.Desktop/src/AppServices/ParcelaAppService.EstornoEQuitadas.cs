/*
 * Handles installment reversals and paid-installment queries for the point of sale. EstornaParcela
 * only flags a local installment as reversed. ListarParcelasQuitadasMelbetro asks the remote API
 * for a client's paid installments and returns them as JSON, or null when offline, when the client
 * is missing or when the API does not answer OK. estornarRecebimentoParcela reverses a cash
 * movement: it flags the original, records an opposite-type counter-entry, resets the installment
 * status, then queues a sync request and sends it straight away.
 */
using Newtonsoft.Json;
using MelbeTro.Data.Local;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Data.Local.Enum;
using MelbeTro.Data.Local.Repositorios;
using MelbeTro.PDV.Desktop.DTO;
using MelbeTro.PDV.Desktop.Util;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Net;

namespace MelbeTro.PDV.Desktop.AppServices
{
    public partial class ParcelaAppService
    {
        public void EstornaParcela(long? idParcela)
        {
            if (idParcela.HasValue)
            {
                RepositorioBase<Parcela> parcelaRepositorio = new RepositorioBase<Parcela>(new BancoDados());

                // Compares a long with a nullable long, which is safe here because HasValue was
                // checked above.
                Parcela p = parcelaRepositorio.Buscar(prc => prc.Id == idParcela);

                if (p != null)
                {
                    // Only the reversal flag is set; the installment's value and status are left
                    // as they are.
                    p.prc_estornado = true;
                    parcelaRepositorio.Editar(p);
                }
            }
        }

        public string ListarParcelasQuitadasMelbetro(long clienteId, DateTime dataInicial, DateTime dataFinal)
        {
            // Both the connectivity check and the Program.connectionApi flag must be true before
            // any remote call is made.
            if (Util.Internet.Conectado() && Program.connectionApi)
            {
                RepositorioBase<Cliente> clienteRepositorio = new RepositorioBase<Cliente>(new BancoDados());
                // Convert.ToInt32 throws OverflowException when clienteId does not fit in an int.
                Cliente c = clienteRepositorio.BuscarPorId(Convert.ToInt32(clienteId));

                if (c != null)
                {
                    Util.Http http = new Util.Http();
                    // The API is queried by the client's pes_id, not by clienteId, and the dates
                    // are inserted in their default string form.
                    string url = string.Format("{0}parcela/ListarParcelasQuitadas?pessoaId={1}&dataInicial={2}&dataFinal={3}", Program.ApiMelbeTro, c.pes_id, dataInicial, dataFinal);

                    Tuple<HttpStatusCode, string> retorno = http.Get(url, true);

                    try
                    {
                        if (retorno.Item1 == HttpStatusCode.OK)
                        {
                            // Deserializing and re-serializing keeps only the fields that
                            // ParcelaQuitadaPdvDTO maps.
                            return JsonConvert.SerializeObject((JsonConvert.DeserializeObject<List<ParcelaQuitadaPdvDTO>>(retorno.Item2)));
                        }

                        return null;
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return null;
            }
        }


        /// <summary>
        /// Estorna Parcelas com valor para crédito em caso de troca em nota na modalidade vendas
        /// </summary>
        public bool estornarRecebimentoParcela(dynamic movimento)
        {
            try
            {
                // The indexer on the dynamic argument is resolved at runtime, and its result is
                // converted to long.
                long codigoLancamento = movimento["mcc_id"];
                decimal valorLancamento = 0;
                RepositorioBase<MovimentoCaixa> movimentoRepositorio = new RepositorioBase<MovimentoCaixa>(new BancoDados());
                MovimentoCaixa m = movimentoRepositorio.Buscar(mov => mov.mcc_id == codigoLancamento);

                if (m != null)
                {
                    //inverte o movimento para o tipo de movimento igual ao seu estorno
                    m.mvx_estornado = true;
                    movimentoRepositorio.Editar(m);

                    // A stored type of 2 gives a Crédito counter-entry; any other value gives
                    // Debito.
                    TipoMovimentoCaixa tipoMovimento = TipoMovimentoCaixa.Debito;
                    if (m.mvx_tipomovimento == 2)
                    {
                        tipoMovimento = TipoMovimentoCaixa.Crédito;
                    }

                    // The counter-entry copies the original's values, dates and links, and its
                    // observation is suffixed with "(Registro de estorno)".
                    MovimentoCaixa movimentoEstorno = new MovimentoCaixa(m.usu_id,
                        m.ctx_id,
                        tipoMovimento,
                        (OperacaoMovimentoCaixa)m.mvx_operacaomovimento,
                        m.mvx_valormovimento,
                        m.ntf_id,
                        m.prc_id,
                        m.mvx_datahoramovimento,
                        m.parcelaId,
                        m.notaFiscalId,
                        m.fpg_id,
                        m.cpg_id,
                        true,
                        m.mvx_valordesconto,
                        m.mvx_valorjuros,
                        m.mvx_valormulta,
                        null,
                        m.mvx_observacao + "(Registro de estorno)",
                        m.ctg_id,
                        m.ctc_iddestinotransferencia);


                    movimentoRepositorio.Incluir(movimentoEstorno);

                    // If no movement is found, this value stays 0, so the installment update below
                    // is skipped.
                    valorLancamento = m.mvx_valormovimento;
                }

                // Editando valor da parcela que foi movimentada
                RepositorioBase<Parcela> RepositorioParcela = new RepositorioBase<Parcela>(new BancoDados());

                // prc_id is read from the argument even when no movement was found.
                long codigoParcela = movimento["prc_id"];

                Parcela p = RepositorioParcela.Buscar(parce => parce.prc_id == codigoParcela);

                if (p != null && valorLancamento > 0)
                {
                    // For a 100 installment, a reversed movement of 100 sets status 0, while a
                    // movement of 40 sets status 1.
                    if (p.prc_valor == valorLancamento)
                    {
                        p.prc_status = 0;
                    }
                    else
                    {
                        p.prc_status = 1;
                    }

                    RepositorioParcela.Editar(p);
                }

                if (m != null)
                {
                    // The sync payload carries only mcc_id, serialized as {"mcc_id": value}.
                    dynamic sincronizacao = new ExpandoObject();
                    sincronizacao.mcc_id = codigoLancamento;

                    SincronizaDadosAppService sincronizaDadosAppService = new SincronizaDadosAppService();
                    string parametros = JsonConvert.SerializeObject(sincronizacao);

                    // Queues a POST to Parcela/EstornarParcelaQuitada, so the reversal reaches the
                    // server even if the immediate send below does not.
                    SincronizacaoDadosPendentes s = new SincronizacaoDadosPendentes("Parcela/EstornarParcelaQuitada", "POST", parametros, "", 0, "mcc_id", null, false, false);
                    sincronizaDadosAppService.Incluir(s);
                    // The send uses the Id of the record that was just queued.
                    sincronizaDadosAppService.Enviar(s.Id);

                    return true;
                }

                // Returns false only when the movement was not found; nothing has been changed or
                // queued in that case.
                return false;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
