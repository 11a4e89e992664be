/*
 * Stores a payment condition for one company id: a description, an optional default discount and
 * interest percentage, an active flag and a code, along with many collections that point back to
 * it. The constructor routes every argument through a setter. The company id and description are
 * guarded, and the discount is checked only when it is present. The descriptive values have
 * private setters, so after construction they change only through the public Set methods.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using MelbeTro.Helpers;


namespace MelbeTro.Domain.Entities
{

    [DataContract]
    public class CondicaoPagamento : EntidadeSincro
    {
        [DataMember]
        public Int64 cpg_id { get; set; }
        [DataMember]
        public Int32 emp_id { get; private set; }
        [DataMember]
        public String cpg_descricao { get;  private set; }
        [DataMember]
        public Nullable<Decimal> cpg_descontopadrao { get; private set; }
        [DataMember]
        public Nullable<Decimal> cpg_percentualjuros { get; private set; }
        [DataMember]
        public Boolean cpg_ativo { get; private set; }
        /// <summary>
        /// No method in this class assigns cpg_codigo, so a newly constructed instance holds 0 in
        /// it.
        /// </summary>
        [DataMember]
        public Int64 cpg_codigo { get; private set; }

        public virtual Empresa Empresa { get; set; }
        public virtual ICollection<Parcelamento> Parcelamentos { get; set; }
        public virtual ICollection<FormaPagamento> FormasPagamentos { get; set; }
        public virtual ICollection<NotaFiscalFormaPgto> NotasFiscaisFormasPgtos { get; set; }
        public virtual ICollection<PedidoFormaPgto> PedidoFormasPgtos { get; set; }
        public virtual ICollection<OrcamentoFormaPagamento> OrcamentoFormaPagamento { get; set; }
        public virtual ICollection<AntecipacaoClienteFornecedor> AntecipacoesClienteFornecedor { get; set; }
        public virtual ICollection<MovimentoContaCorrente> MovimentosContaCorrente { get; set; }
        public virtual ICollection<RecebimentoCartao> RecebimentoCartao { get; set; }
        public virtual ICollection<PreVendaFormaPgto> PreVendaFormaPgto { get; set; }
        public virtual ICollection<ContratoServico> ContratoServico { get; set; }
        public virtual ICollection<FaturaContrato> FaturaContrato { get; set; }

		protected CondicaoPagamento() { }
        
        /// <summary>
        /// Discount and interest are optional and default to null. The active flag is third in the
        /// argument list but is applied last.
        /// </summary>
        public CondicaoPagamento(
           Int32 idEmpresa, 
           String descricaoCPG, 
           Boolean ativoInativo,
           Nullable<Decimal> descontoPadrao = null,
           Nullable<Decimal> percentualJuros = null
        )
        {
            this.SetEmp_Id(idEmpresa);
            this.SetCpg_Descricao(descricaoCPG);
            this.SetCpg_DescontoPadrao(descontoPadrao);
            this.SetCpg_PercentualJuros(percentualJuros);
            this.SetCpg_Ativo(ativoInativo);
        }
        public void SetCpg_DescontoPadrao(Nullable<Decimal> descontoPadrao) {
            // A null discount skips the check and is stored as null. Otherwise the cast unwraps
            // the value, which cannot fail because null was excluded, and the value goes to
            // Guard.ParaValorNegativo with the label shown as its message.
            if(descontoPadrao != null) {
                Guard.ParaValorNegativo((Decimal)descontoPadrao, "Desconto Padrão Aplicado a Condição de Pagamento");
            }
            this.cpg_descontopadrao = descontoPadrao;
        }
        public void SetEmp_Id(Int32 Idempresa) {
            Guard.ParaIdValido(Idempresa, "O código da empresa não foi informado!");
            this.emp_id = Idempresa;
        }
        public void SetCpg_Descricao(String descricaoCPG) {
            Guard.ParaNullOuEmBranco(descricaoCPG, "A descrição da condição de pagamento não foi informada!");
            this.cpg_descricao = descricaoCPG;
        }
        /// <summary>
        /// The interest value is not checked, so null, zero and negative values are all stored as
        /// given.
        /// </summary>
        public void SetCpg_PercentualJuros(Nullable<Decimal> percentualJuros) {
            this.cpg_percentualjuros = percentualJuros;
        }
        public void SetCpg_Ativo(Boolean ativoInativo) {
            this.cpg_ativo = ativoInativo;
        }
    }
}
