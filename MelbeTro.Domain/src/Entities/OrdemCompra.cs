/*
 * Holds a purchase order: the local, user, supplier and optional carrier it belongs to, its dates,
 * status, free-text details and money amounts. It also has navigation collections for its items,
 * quotations, approvals, payables and current-account movements. Every data property except the
 * key orc_id has a private setter, so state changes only through the Set methods. The public
 * constructor calls each setter once. Only the local and user ids pass a Helpers.Guard check;
 * every other value, including the supplier id and all amounts, is stored as given.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class OrdemCompra : EntidadeSincro
    {
        [DataMember]
        public Int64 orc_id { get; set; }
        [DataMember]
        public Int64 loc_id { get; private set; }
        [DataMember]
        public Int64 for_id { get; private set; }
        [DataMember]
        public Int64? trn_id { get; private set; }
        [DataMember]
        public long usu_id { get; private set; }
        [DataMember]
        public DateTime orc_datainclusao { get; private set; }
        [DataMember]
        public DateTime? orc_prazomaximo { get; private set; }
        [DataMember]
        public string orc_observacao { get; private set; }
        [DataMember]
        public Int32 orc_status { get; private set; }
        [DataMember]
        public DateTime? orc_dataconclusao { get; private set; }
        [DataMember]
        public string orc_atendente { get; private set; }
        [DataMember]
        public string orc_nropedido { get; private set; }
        [DataMember]
        public string orc_formapagamento { get; private set; }
        [DataMember]
        public Decimal? orc_valorfrete { get; private set; }
        [DataMember]
        public Decimal? orc_valordesconto { get; private set; }
        [DataMember]
        public Decimal? orc_valortotal { get; private set; }

        public virtual Local Local { get; set; }
        public virtual Fornecedor Fornecedor { get; set; }
        public virtual Transportador Transportador { get; set; }
        public virtual Usuario Usuario { get; set; }
        public virtual ICollection<OrdemCompraItem> OrdensComprasItens { get; set; }
        public virtual ICollection<OrcamentoOrdemCompra> OrcamentosOrdensCompras { get; set; }
        public virtual ICollection<OrdemOrcamentoCompraAprovado> OrdensOrcamentosComprasAprovados { get; set; }
        public virtual ICollection<ContaPagarReceber> ContasPagarReceber { get; set; }
        public virtual ICollection<MovimentoContaCorrente> MovimentosContaCorrente { get; set; }


        #region Construtores

        /// <summary>
        /// Protected, so only derived types or reflection can use it. Creating an order this way
        /// leaves loc_id, usu_id and for_id at 0 and skips the guards.
        /// </summary>
        protected OrdemCompra() { }
        /// <summary>
        /// The optional parameters default to null, so an order can be built from the eight leading
        /// arguments alone. The two guarded ids are set before anything else.
        /// </summary>
        public OrdemCompra(long localId, long usuarioId, DateTime dataInclusaoOrdemCompra, DateTime dataPrazoOrdemCompra, string observacaoOrdemCompra, int statusOrdemCompra, DateTime? dataConclusaoOrdemCompra,
            long fornecedorId, string atendente = null, string numeroPedido = null, string formaPagamento = null, Int64? transportadorId = null, decimal? valorFrete = null, decimal? valorTotal =null, decimal? valorDesconto=null)
        {
            this.SetOrc_LocalId(localId);
            this.SetOrc_UsuarioId(usuarioId);
            this.SetFor_Id(fornecedorId);
            this.SetTrn_Id(transportadorId);
            this.SetOrc_DataInclusaoOrdemCompra(dataInclusaoOrdemCompra);
            this.SetOrc_DataPrazoOrdemCompra(dataPrazoOrdemCompra);
            this.SetOrc_ObservacaoOrdemCompra(observacaoOrdemCompra);
            this.SetOrc_StatusOrdemCompra(statusOrdemCompra);
            this.SetOrc_DataConclusaoOrdemCompra(dataConclusaoOrdemCompra);
            this.SetOrc_Atendente(atendente);
            this.SetOrc_NroPedido(numeroPedido);
            this.SetOrc_FormaPagamento(formaPagamento);
            this.SetOrc_ValorFrete(valorFrete);
            this.SetOrc_ValorTotal(valorTotal);
            this.SetOcr_ValorDesconto(valorDesconto);
           
        }

        #endregion

        #region Metodos

        /// <summary>
        /// Amounts are nullable and kept as passed, with no sign or range check. orc_valortotal is
        /// not derived here from freight, discount or the items, so it changes only when
        /// SetOrc_ValorTotal is called.
        /// </summary>
        public void SetOcr_ValorDesconto( decimal? valorDesconto) { this.orc_valordesconto = valorDesconto; }
        public void SetOrc_ValorTotal( decimal? valorTotal) { this.orc_valortotal = valorTotal; }
        public void SetOrc_ValorFrete( decimal? valorFrete) { this.orc_valorfrete = valorFrete; }
        /// <summary>
        /// Null is accepted and leaves the order without a carrier id.
        /// </summary>
        public void SetTrn_Id(Int64? transportadorId) { this.trn_id = transportadorId; }
        /// <summary>
        /// There is no guard here, unlike SetOrc_LocalId and SetOrc_UsuarioId, so a zero or
        /// negative supplier id is stored as given.
        /// </summary>
        public void SetFor_Id(long fornecedorId) { this.for_id = fornecedorId; }
        public void SetOrc_FormaPagamento(string formaPagamento) { this.orc_formapagamento = formaPagamento; }
        public void SetOrc_NroPedido(string numeroPedido) { this.orc_nropedido = numeroPedido; }
        public void SetOrc_Atendente(string atendente) { this.orc_atendente = atendente; }

        public void SetOrc_LocalId(Int64 localId)
        {
            Helpers.Guard.ParaIdValido(localId, "ID do local inválido !");
            this.loc_id = localId;
        }
        public void SetOrc_UsuarioId(Int64 usuarioId)
        {
            Helpers.Guard.ParaIdValido(usuarioId, "ID do usuário inválido !");
            this.usu_id = usuarioId;
        }
        public void SetOrc_DataInclusaoOrdemCompra(DateTime dataInclusaoOrdemCompra)
        {
            this.orc_datainclusao = dataInclusaoOrdemCompra;
        }
        /// <summary>
        /// Takes a non-nullable DateTime, so orc_prazomaximo is never set to null through this
        /// method or the constructor, even though the property is nullable.
        /// </summary>
        public void SetOrc_DataPrazoOrdemCompra(DateTime dataPrazoOrdemCompra)
        {
            this.orc_prazomaximo = dataPrazoOrdemCompra;
        }
        public void SetOrc_ObservacaoOrdemCompra(string observacaoOrdemCompra)
        {
            this.orc_observacao = observacaoOrdemCompra;
        }
        /// <summary>
        /// Any int is stored, and no range of status values is enforced here.
        /// </summary>
        public void SetOrc_StatusOrdemCompra(int statusOrdemCompra)
        {
            this.orc_status = statusOrdemCompra;
        }
        /// <summary>
        /// Null leaves the order without a conclusion date. Nothing here ties this value to
        /// orc_status.
        /// </summary>
        public void SetOrc_DataConclusaoOrdemCompra(DateTime? dataConclusaoOrdemCompra)
        {
            this.orc_dataconclusao = dataConclusaoOrdemCompra;
        }

        #endregion

    }
}
