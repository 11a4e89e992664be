/*
 * Entity tying an amount to a company, with an optional location and person, a launch date and a
 * validity date. It can also reference an invoice, payment form, payment condition,
 * current-account movement, payable/receivable entry, invoice payment and order. The public
 * constructor feeds each argument through its setter in turn. Only the company id
 * (Guard.ParaIdValido) and the amount (Guard.ParaValorValido) are checked; everything else is
 * stored as given. The entity is then marked as not reversed. Settlements against it live in
 * AntecipacoesMovimentos, each an AntecipacaoMovimento that points back through acf_id.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using MelbeTro.Helpers;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class AntecipacaoClienteFornecedor : EntidadeSincro
    {
        #region [PROPRIEDADES]

        [DataMember]
        public long acf_id { get; private set; }
        [DataMember]
        public int emp_id { get; private set; }
        [DataMember]
        public long? loc_id { get; private set; }
        [DataMember]
        public long? pes_id { get; private set; }
        /// <summary>
        /// Stored as a raw int with no range check, so any integer the caller passes is kept.
        /// </summary>
        [DataMember]
        public int acf_entradasaida { get; private set; }
        [DataMember]
        public DateTime acf_datalancamento { get; private set; }
        [DataMember]
        public DateTime? acf_datavalidade { get; private set; }
        [DataMember]
        public long? ntf_id { get; private set; }
        /// <summary>
        /// Flag and code are set independently: no setter requires a code when the flag is true or
        /// clears the code when it is false.
        /// </summary>
        [DataMember]
        public bool acf_valepresente { get; private set; }
        [DataMember]
        public string acf_codigovalepresente { get; private set; }
        [DataMember]
        public decimal acf_valor { get; private set; }
        [DataMember]
        public long? fpg_id { get; private set; }
        [DataMember]
        public long? cpg_id { get; private set; }
        [DataMember]
        public long? mcc_id { get; private set; }
        [DataMember]
        public long? cpr_id { get; private set; }
        [DataMember]
        public string acf_observacao { get; private set; }
        [DataMember]
        public string acf_nomepresenteado { get; private set; }
        /// <summary>
        /// Has a public setter, unlike most fields here, so the reversed state is changed by direct
        /// assignment rather than through a Set method. The constructor starts it at false.
        /// </summary>
        [DataMember]
        public bool acf_estornado { get; set; }
        [DataMember]
        public long? nfp_id { get; set; }
        /// <summary>
        /// Neither the constructor nor any Set method assigns this, so it is set only through its
        /// public setter.
        /// </summary>
        [DataMember]
        public long? ped_id { get; set; }

        public virtual Empresa Empresa { get; set; }
        public virtual Local Local { get; set; }
        public virtual Pessoa Pessoa { get; set; }
        public virtual NotaFiscal NotaFiscal { get; set; }
        public virtual Pedido Pedido { get; set; }

        /// <summary>
        /// This is the only navigation marked [DataMember], so under the data contract it is
        /// serialized with the entity while the other related objects are not.
        /// </summary>
        [DataMember]
        public virtual NotaFiscalFormaPgto NotaFiscalFormaPgto { get; set; }
        public virtual FormaPagamento FormaPagamento { get; set; }
        public virtual CondicaoPagamento CondicaoPagamento { get; set; }
        public virtual MovimentoContaCorrente MovimentoContaCorrente { get; set; }
        public virtual ContaPagarReceber ContaPagarReceber { get; set; }
        public virtual ICollection<AntecipacaoMovimento> AntecipacoesMovimentos { get; set; } 

        #endregion

        #region [Construtores]

        protected AntecipacaoClienteFornecedor()
        {

        }

        /// <summary>
        /// nomePresenteado and NotaFiscalFormaPagtoId are optional and default to null, which
        /// leaves acf_nomepresenteado and nfp_id empty when they are omitted.
        /// </summary>
        public AntecipacaoClienteFornecedor(int empresaCodigo, long? localCodigo, long? pessoaCodigo,
            int entradaSaida, DateTime dataLancamento, DateTime? dataValidade, long? idNotaFiscal,
            bool valePresente, string codigoValePresente, decimal valor, long? formaPagamentoCodigo,
            long? condicaoPagamentoCodigo, long? idMovimentoContaCorrente, long? idContaPagarReceber,
            string observacao, string nomePresenteado = null, long? NotaFiscalFormaPagtoId = null)
        {
            // Setters run in parameter order, so if the Guard check in SetEmp_Id throws,
            // construction stops before any later field is assigned.
            SetEmp_Id(empresaCodigo);
            SetLoc_Id(localCodigo);
            SetPes_Id(pessoaCodigo);
            SetAcf_EntradaSaida(entradaSaida);
            SetAcf_DataLancamento(dataLancamento);
            SetAcf_DataValidade(dataValidade);
            SetNtf_Id(idNotaFiscal);
            SetAcf_ValePresente(valePresente);
            SetAcf_CodigoValePresente(codigoValePresente);
            SetAcf_Valor(valor);
            SetFpg_Id(formaPagamentoCodigo);
            SetCpg_Id(condicaoPagamentoCodigo);
            SetMcc_Id(idMovimentoContaCorrente);
            SetCpr_Id(idContaPagarReceber);
            SetAcf_Observacao(observacao);
            SetAcf_NomePresenteado(nomePresenteado);
            SetAcf_NotaFiscalFormaPagtoId(NotaFiscalFormaPagtoId);

            // Explicitly records that every new entry starts out not reversed.
            this.acf_estornado = false;
        }

        #endregion

        #region [Metodos]

        public void SetEmp_Id(int empresaCodigo)
        {
            // Guard runs before the assignment, so if it throws, emp_id keeps its previous value.
            Guard.ParaIdValido(empresaCodigo, "O Código da Empresa não foi informado");
            this.emp_id = empresaCodigo;
        }

        public void SetLoc_Id(long? localCodigo)
        {
            this.loc_id = localCodigo;
        }

        public void SetPes_Id(long? pessoaCodigo)
        {
            this.pes_id = pessoaCodigo;
        }

        public void SetAcf_EntradaSaida(int entradaSaida)
        {
            this.acf_entradasaida = entradaSaida;
        }

        public void SetAcf_DataLancamento(DateTime dataLancamento)
        {
            this.acf_datalancamento = dataLancamento;
        }

        public void SetAcf_DataValidade(DateTime? dataValidade)
        {
            this.acf_datavalidade = dataValidade;
        }

        public void SetNtf_Id(long? codigoNotaFiscal)
        {
            this.ntf_id = codigoNotaFiscal;
        }

        public void SetAcf_ValePresente(bool valePresente)
        {
            this.acf_valepresente = valePresente;
        }

        public void SetAcf_CodigoValePresente(string codigoValePresente)
        {
            this.acf_codigovalepresente = codigoValePresente;
        }

        public void SetAcf_Valor(decimal valor)
        {
            // As in SetEmp_Id, the amount goes to Guard.ParaValorValido first, so if the check
            // throws, acf_valor is left unchanged.
            Guard.ParaValorValido(valor, "O valor da antecipacao não foi informado");
            this.acf_valor = valor;
        }

        public void SetFpg_Id(long? codigoFormaPagamento)
        {
            this.fpg_id = codigoFormaPagamento;
        }

        public void SetCpg_Id(long? codigoCondicaoPagamento)
        {
            this.cpg_id = codigoCondicaoPagamento;
        }

        public void SetMcc_Id(long? idMovimentoContaCorrente)
        {
            this.mcc_id = idMovimentoContaCorrente;
        }

        public void SetCpr_Id(long? idContaPagarReceber)
        {
            this.cpr_id = idContaPagarReceber;
        }

        public void SetAcf_Observacao(string observacao)
        {
            this.acf_observacao = observacao;
        }

        public void SetAcf_NomePresenteado(string nomePresenteado)
        {
            this.acf_nomepresenteado = nomePresenteado;
        }

        public void SetAcf_NotaFiscalFormaPagtoId(long? NotaFiscalFormaPagtoId)
        {
            this.nfp_id = NotaFiscalFormaPagtoId;
        }

        #endregion

    }
}
