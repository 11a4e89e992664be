using MelbeTro.Helpers;
using System;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    /// <summary>
    /// Commission owed to a seller on one invoice.
    /// </summary>
    [DataContract(IsReference=true)]
    public class Comissao
    {
        [DataMember]
        public long com_id { get; set; }

        [DataMember]
        public long ntf_id { get; private set; }

        [DataMember]
        public long? prc_id { get; private set; }

        [DataMember]
        public long ven_id { get; private set; }

        [DataMember]
        public long loc_id { get; private set; }

        [DataMember]
        public DateTime com_datainclusao { get; private set; }

        /// <summary>
        /// The base, percentage and value are stored independently; the value is not worked out
        /// from the other two here, so callers must keep them consistent. For example, base 200 at
        /// 5 percent should give 10.
        /// </summary>
        [DataMember]
        public decimal com_bccomissao { get; private set; }

        [DataMember]
        public decimal com_percentualcomissao { get; private set; }

        [DataMember]
        public decimal com_valorcomissao { get; private set; }

        /// <summary>
        /// Este campo é diferente do campo prc_id pois neste serão gravados os ids das parcelas que foram usadas para calcular a comissão.
        /// O campo prc_id será gravado caso o usuario defina o tipo de comissão por parcela na configuração do sistema e o vendedor parametrizado não seja exceção na regra.
        /// O rcc_id será gravado caso a venda seja por Caratão de credito/debito ou crediario empresa.
        /// </summary>
        [DataMember]
        public long? rcc_id { get; private set; }

        /// <summary>
        /// 0 - Indica que a comissão foi paga com vendas a vista
        /// 1 - Indica que a comissão foi paga com vendas a prazo
        /// </summary>
        [DataMember]
        public int? com_tipoavistaaprazo { get; private set; }

        [DataMember]
        public bool com_ignorarcomissao { get; private set; }
        
        public virtual Local Local { get; set; }
        public virtual NotaFiscal NotaFiscal { get; set; }
        public virtual Parcela Parcela { get; set; }
        public virtual RecebimentoCartao RecebimentoCartao { get; set; }
        public virtual Vendedor Vendedor { get; set; }

        /// <summary>
        /// Kept for the ORM and serializer only.
        /// </summary>
        protected Comissao() { }

        /// <summary>
        /// The invoice, seller and location ids must be valid. The installment, card receipt and
        /// cash-or-credit type may be null. Ignoring the commission is off by default.
        /// </summary>
        public Comissao(long notaFiscalId, long? parcelaId, long vendedorId, long localId, DateTime dataInclusao,
                            decimal baseCalculoComissao, decimal percentualComissao, decimal valorComissao, long? recebimentoCartaoId, 
                                int? tipoavistaaprazo, bool ignorarComissao = false)
        {
            SetNtf_Id(notaFiscalId);
            SetPrc_Id(parcelaId);
            SetVen_Id(vendedorId);
            SetLoc_Id(localId);
            SetCom_dataInclusao(dataInclusao);
            SetCom_BaseCalculo(baseCalculoComissao);
            SetCom_percentualcomissao(percentualComissao);
            SetCom_ValorComissa(valorComissao);
            SetRcc_Id(recebimentoCartaoId);
            SetCom_tipoavistaaprazo(tipoavistaaprazo);
            SetCom_IgnorarComissao(ignorarComissao);
        }

        /// <summary>
        /// Private, so the invoice cannot change after creation.
        /// </summary>
        private void SetNtf_Id(long notaFiscalId)
        {
            Guard.ParaIdValido(notaFiscalId, "O código da nota não foi informado!");
            ntf_id = notaFiscalId;
        }

        private void SetPrc_Id(long? parcelaId) => prc_id = parcelaId;

        private void SetVen_Id(long vendedorId)
        {
            Guard.ParaIdValido(vendedorId, "O código do vendedor não foi informado!");
            ven_id = vendedorId;
        }

        /// <summary>
        /// Public, unlike the invoice and seller setters, so the location can be reassigned after
        /// construction under the same check.
        /// </summary>
        public void SetLoc_Id(long localId)
        {
            Guard.ParaIdValido(localId, "O código do local não foi informado!");
            this.loc_id = localId;
        }

        /// <summary>
        /// The amounts and the date are unchecked, so zero or negative values are stored.
        /// </summary>
        public void SetCom_dataInclusao(DateTime dataInclusao) => com_datainclusao = dataInclusao;
        public void SetCom_BaseCalculo(decimal baseCalculoComissao) => com_bccomissao = baseCalculoComissao;
        public void SetCom_percentualcomissao(decimal percentualComissao) => com_percentualcomissao = percentualComissao;
        public void SetCom_ValorComissa(decimal valorComissao) => com_valorcomissao = valorComissao;
        private void SetRcc_Id(long? recebimentoCartaoId) => rcc_id = recebimentoCartaoId;
        private void SetCom_tipoavistaaprazo(int? tipoavistaaprazo) => this.com_tipoavistaaprazo = tipoavistaaprazo;
        private void SetCom_IgnorarComissao(bool ignorarComissao) => this.com_ignorarcomissao = ignorarComissao;
    }
}
