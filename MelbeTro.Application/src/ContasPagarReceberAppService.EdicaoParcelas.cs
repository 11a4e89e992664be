/*
 * Marks the receivable linked to a fiscal note and all its installments as reversed, and rewrites
 * due dates and amounts of installments from dynamic input. Every lookup opens its own
 * MelbeTroContext and every change is committed on its own, so the saves are independent of one
 * another.
 */
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Domain.Interfaces.Repository;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace MelbeTro.Application
{
    public partial class ContasPagarReceberAppService : EntidadeDownloadAppService, IContasPagarReceberAppService
    {
        public bool EstornarParcelasPDV(long idNotaFiscal)
        {
            var cpr = new ContaPagarReceberRepository(new MelbeTroContext());
            // Finds the receivable by note id; if there is none, nothing is changed and false is
            // returned.
            var contaReceber = cpr.Buscar(x => x.ntf_id == idNotaFiscal);

            bool res = false;
            if (contaReceber != null)
            {
                contaReceber.cpr_estornado = true;

                cpr.Editar(contaReceber);
                cpr.Commit();
                cpr.Dispose();

                // The reversal of the receivable is already committed here, so it stays saved even
                // if an installment update later fails.
                var prc = new RepositoryBase<Parcela>(new MelbeTroContext());
                List<Parcela> parcelas = prc.Consultar(p => p.cpr_id == contaReceber.cpr_id).ToList();

                foreach (Parcela parcela in parcelas)
                {
                    // Each installment is reloaded by id through a fresh context, then edited and
                    // committed one at a time.
                    var prcEditar = new ParcelaRepository(new MelbeTroContext());
                    var parcelaEdit = prcEditar.BuscarPorId(parcela.prc_id);

                    if (parcelaEdit != null)
                    {
                        parcelaEdit.SetPrc_Estornado(true);

                        prcEditar.Editar(parcelaEdit);
                        prcEditar.Commit();
                    }
                }
                
                // True once the receivable was found, even if it has no installments.
                res = true;
            }
            return res;
        }

        public bool EditarDataVencimentoParcelaPagar(long codigoLocal, dynamic dadosParcelas)
        {
            bool res = false;

            // Each item must expose prc_id, prc_datavencimento and prc_valor; a value that cannot
            // be cast throws, and items handled before it stay committed.
            foreach(var parcelaJson in dadosParcelas)
            {
                var parc = new ParcelaRepository(new MelbeTroContext());

                var parcela = parc.BuscarPorId((long)parcelaJson.prc_id);
                if (parcela != null)
                {
                    parcela.SetPrc_DataVencimento((DateTime)parcelaJson.prc_datavencimento);
                    parcela.SetPrc_Valor((decimal)parcelaJson.prc_valor);

                    parc.Editar(parcela);
                    parc.Commit();

                    // True if at least one id matched; empty input or only unknown ids gives
                    // false.
                    res = true;
                }

            }

            return res;
        }
    }
}
