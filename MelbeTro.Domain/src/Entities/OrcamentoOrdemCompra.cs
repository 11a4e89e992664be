/*
 * Records a supplier's quote tied to a purchase order. It holds the supplier, the user who entered
 * it, the inclusion date, the delivery deadline and a note, plus item and approval collections.
 * The constructor routes all six arguments through Set methods. The three ids are guarded, and the
 * dates and note are stored as given. Like OperacaoCfop, it does not derive from EntidadeSincro.
 */
using MelbeTro.Helpers;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class OrcamentoOrdemCompra
    {

        [DataMember]
        public long ooc_id { get; set; }

        /// <summary>
        /// Receives the constructor's idOrdemCompra argument through SetOrc_id after the id guard.
        /// </summary>
        [DataMember]
        public long orc_id { get; private set; }

        [DataMember]
        public long for_id { get; private set; }

        [DataMember]
        public long usu_id { get; private set; }

        [DataMember]
        public DateTime ooc_datainclusao { get; private set; }

        [DataMember]
        public DateTime ooc_prazoentrega { get; private set; }

        [DataMember]
        public string ooc_observacao { get; private set; }

        public virtual OrdemCompra OrdemCompra { get; set; }
        public virtual Fornecedor Fornecedor { get; set; }
        public virtual Usuario Usuario { get; set; }
        public virtual ICollection<OrcamentoOrdemCompraItem> OrcamentosOrdensComprasItens { get; set; }
        public virtual ICollection<OrdemOrcamentoCompraAprovado> OrdensOrcamentosComprasAprovados { get; set; }

        /// <summary>
        /// Runs no Set method, so the three ids are not guarded on instances created here.
        /// </summary>
        protected OrcamentoOrdemCompra() { }

        public OrcamentoOrdemCompra(long idOrdemCompra, long idFornecedor, long idUsuario, DateTime dataInclusao, DateTime prazoEntrega, string observacao)
        {
            SetOrc_id(idOrdemCompra);
            SetFor_id(idFornecedor);
            SetUsu_id(idUsuario);
            SetOoc_dataInclusao(dataInclusao);
            SetOoc_prazoEntrega(prazoEntrega);
            SetOoc_observacao(observacao);
        }

        public void SetOrc_id(long idOrdemCompra)
        {
            Guard.ParaIdValido(idOrdemCompra, "O código da ordem de compra é inválido!");
            orc_id = idOrdemCompra;
        }

        public void SetFor_id(long idFornecedor)
        {
            Guard.ParaIdValido(idFornecedor, "O código do fornecedor é inválido!");
            for_id = idFornecedor;
        }

        public void SetUsu_id(long idUsuario)
        {
            Guard.ParaIdValido(idUsuario, "O código do usuário é inválido!");
            usu_id = idUsuario;
        }

        public void SetOoc_dataInclusao(DateTime dataInclusao)
        {
            ooc_datainclusao = dataInclusao;
        }

        public void SetOoc_prazoEntrega(DateTime prazoEntrega)
        {
            // No check requires prazoEntrega to follow ooc_datainclusao; any two dates are
            // accepted.
            ooc_prazoentrega = prazoEntrega;
        }

        public void SetOoc_observacao(string observacao)
        {
            // The note has no guard and may be null or empty.
            ooc_observacao = observacao;
        }

    }

}
