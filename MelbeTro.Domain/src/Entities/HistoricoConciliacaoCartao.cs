/*
 * Records one card reconciliation: which company card brand and which user, when it happened, and
 * the gross, fee and net totals split into debit and credit. It also keeps a free-text note and
 * the card receipts it covers. The constructor calls one setter per field; only the brand id and
 * the user id go through Guard.ParaIdValido, and the rest are stored as given. All properties also
 * have public setters, so the Set methods are not the only way to change a value.
 */
using MelbeTro.Helpers;
using System;
using System.Collections.Generic;

namespace MelbeTro.Domain.Entities
{
    public class HistoricoConciliacaoCartao
    {
        /// <summary>
        /// The constructor does not set hcc_id.
        /// </summary>
        public long hcc_id { get; set; }
        public long bce_id { get; set; }
        public long usu_id { get; set; }
        public DateTime hcc_datahoraconciliacao { get; set; }
        /// <summary>
        /// Net totals are passed in, not derived: for 100 gross and a fee of 2, the caller must
        /// supply 98 as the net value itself.
        /// </summary>
        public decimal hcc_totalbrutodebito { get; set; }
        public decimal hcc_taxadebito { get; set; }
        public decimal hcc_totalliquidodebito { get; set; }
        public decimal hcc_totalbrutocredito { get; set; }
        public decimal hcc_taxacredito { get; set; }
        public decimal hcc_totalliquidocredito { get; set; }
        public string hcc_observacao { get; set; }

        public virtual BandeiraCartaoEmpresa BandeiraCartaoEmpresa { get; set; }
        public virtual Usuario Usuario { get; set; }
        /// <summary>
        /// Receipts reconciled under this record; the constructor does not fill this collection.
        /// </summary>
        public virtual ICollection<RecebimentoCartao> RecebimentosCartoes { get; set; }

        protected HistoricoConciliacaoCartao() { }

        public HistoricoConciliacaoCartao(long bandeiraCartaoEmpresaId, long usuarioId, DateTime dataHoraConciliacao, decimal valorTotalBrutoDebito,
                                              decimal taxaDebito, decimal valorTotalLiquidoDebito, decimal valorTotalBrutoCredito, decimal taxaCredito,
                                                  decimal valorTotalLiquidoCredito, string observacao)
        {
            // The two guarded ids are set before the date, the totals and the note.
            SetBce_id(bandeiraCartaoEmpresaId);
            SetUsu_id(usuarioId);
            SetHcc_dataHoraConciliacao(dataHoraConciliacao);
            SetHcc_totalBrutoDebito(valorTotalBrutoDebito);
            StcHcc_taxaDebito(taxaDebito);
            SetHcc_totalLiquidoDebito(valorTotalLiquidoDebito);
            SetHcc_totalBrutoCredito(valorTotalBrutoCredito);
            SetHcc_taxaCredito(taxaCredito);
            SetHcc_totalLiquidoCredito(valorTotalLiquidoCredito);
            SetHcc_observacao(observacao);
        }

        public void SetHcc_totalLiquidoCredito(decimal valorTotalLiquidoCredito) => this.hcc_totalliquidocredito = valorTotalLiquidoCredito;
        public void SetHcc_taxaCredito(decimal taxaCredito) => this.hcc_taxacredito = taxaCredito;
        public void SetHcc_totalBrutoCredito(decimal valorTotalBrutoCredito) => this.hcc_totalbrutocredito = valorTotalBrutoCredito;
        public void SetHcc_observacao(string observacao) => this.hcc_observacao = observacao;
        public void SetHcc_totalLiquidoDebito(decimal valorTotalLiquidoDebito) => this.hcc_totalliquidodebito = valorTotalLiquidoDebito;
        /// <summary>
        /// StcHcc_taxaDebito is the setter for the debit fee, and the constructor calls it under
        /// this name.
        /// </summary>
        public void StcHcc_taxaDebito(decimal taxaDebito) => this.hcc_taxadebito = taxaDebito;
        public void SetHcc_totalBrutoDebito(decimal valorTotalBrutoDebito) => this.hcc_totalbrutodebito = valorTotalBrutoDebito;
        public void SetHcc_dataHoraConciliacao(DateTime dataHoraConciliacao) => this.hcc_datahoraconciliacao = dataHoraConciliacao;
        public void SetUsu_id(long usuarioId)
        {
            Guard.ParaIdValido(usuarioId, "O id do usuário que esta realizando a conciliação deve ser informado!");
            this.usu_id = usuarioId;
        }

        public void SetBce_id(long bandeiraCartaoEmpresaId)
        {
            Guard.ParaIdValido(bandeiraCartaoEmpresaId, "A bandeira de cartão de crédito/débito deve ser informada!");
            this.bce_id = bandeiraCartaoEmpresaId;
        }
    }
}
