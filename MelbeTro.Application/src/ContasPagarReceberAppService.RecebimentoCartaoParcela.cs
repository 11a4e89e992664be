/*
 * Records card receipts from a dynamic batch. Each item becomes a RecebimentoCartao row that is
 * saved before its rcc_id is read to link the installment rows nested under it. All rows share one
 * unit of work, which is committed at the end or rolled back on any exception. The receipt lookup
 * by location and guid runs on its own new context, outside any unit of work.
 */
using System;
using System.Web;
using System.Net.Http;
using System.Net.Http.Headers;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.ValueObjects;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Data.Repositories;
using MelbeTro.Data.UoW;
using MelbeTro.Helpers;
using MelbeTro.Application;

namespace MelbeTro.Application
{
    public partial class ContasPagarReceberAppService : EntidadeDownloadAppService, IContasPagarReceberAppService
    {
        public RecebimentoCartao GerarRecebimentoCartaoParcela(long codigoLocal, dynamic dados)
        {
            using (var uow = new UnitOfWork())
            {
                try
                {
                    var recebimentoCartaoRep = new RecebimentoCartaoRepository(uow.contexto);
                    var parcelaRep = new ParcelaRepository(uow.contexto);


                    // Only the last item's receipt is returned; when dados is empty this stays
                    // null and is returned after a commit with nothing written.
                    RecebimentoCartao recebimentoCartao = null;
                    foreach (var item in dados)
                    {
                        var previsaoRecebimento = Convert.ToDateTime(item["rcc_previsaorecebimento"]);
                        // The non-nullable casts throw when a key is missing or null, which leads
                        // to the rollback below; fpg_id, cpg_id and adq_id may be null.
                        var idBandeiraCartaoEmpresa = (long)item["bce_id"];
                        var numeroParcelaRecebimento = (int)item["rcc_parcelarecebimento"];
                        var valor = (decimal)item["rcc_valor"];
                        var nsu = (string)item["rcc_nsu"];
                        long? codigoFormaPagamentoTransacao = (long?)item["fpg_id"];
                        long? codigoCP = (long?)item["cpg_id"];
                        long? codigoAdquirente = (long?)item["adq_id"];



                        recebimentoCartao = new RecebimentoCartao(codigoLocal, null, idBandeiraCartaoEmpresa, numeroParcelaRecebimento, valor, nsu, previsaoRecebimento, false, null,
                            codigoFormaPagamentoTransacao, codigoCP, null, codigoAdquirente, false);
                        recebimentoCartaoRep.Inserir(recebimentoCartao);
                        // Saved at once so recebimentoCartao.rcc_id holds a value before the
                        // parcela links reference it.
                        recebimentoCartaoRep.Salvar();
                        foreach (var parcela in item["recebimentoCartaoParcela"])
                        {
                            long? codigoParcela = parcela["prc_id"];
                            // Entries with no prc_id are skipped without error.
                            if (codigoParcela != null)
                            {
                                var recebimentoCartaoParcelaRep = new RepositoryBase<RecebimentoCartaoParcela>(uow.contexto);
                                RecebimentoCartaoParcela recebimentoCartaoParcela = new RecebimentoCartaoParcela(recebimentoCartao.rcc_id, (long)parcela.prc_id, (decimal)parcela.rcp_valor, (decimal?)parcela.rcp_valorjuros, (decimal?)parcela.rcp_valormulta, (decimal?)parcela.rcp_valordesconto, null);
                                recebimentoCartaoParcelaRep.Inserir(recebimentoCartaoParcela);
                                recebimentoCartaoParcelaRep.Salvar();
                            }
                        }
                    }

                    recebimentoCartaoRep.Salvar();
                    uow.Commit();
                    return recebimentoCartao;
                }
                catch (Exception ex)
                {
                    // Undoes every receipt and link written in this call, including those already
                    // saved, before rethrowing.
                    uow.Rollback();
                    throw ex;
                }
            }
        }

        public Recibo BuscarReciboPorGuid(long codigoLocal, Guid guid)
        {
            // The filter matches on both loc_id and rec_guid, so a guid from another location is
            // not found.
            return new ReciboRepository(new Data.Context.MelbeTroContext()).Buscar(r => r.loc_id == codigoLocal && r.rec_guid == guid);
        }
    }
}
