using MelbeTro.Helpers;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    /// <summary>
    /// There is no DataContract on the class, so under DataContractSerializer the DataMember marks
    /// here have no effect.
    /// </summary>
    public class NfItemComissao
    {
        [DataMember]
        public long nic_id { get; private set; }
        [DataMember]
        public long nfi_id { get; private set; }
        [DataMember]
        public decimal nic_bccomissao { get; private set; }
        [DataMember]
        public decimal nic_perccomissao { get; private set; }
        [DataMember]
        public decimal nic_valorcomissao { get; private set; }

        #region Relacionamentos

        public virtual NotaFiscalItem NotaFiscalItem { get; set; }

        #endregion

        #region Construtores

        /// <summary>
        /// Public parameterless constructor; it skips the item id guard.
        /// </summary>
        public NfItemComissao()
        {

        }

        /// <summary>
        /// Construtor creia uma nova instancia da classe NfItemComissao
        /// </summary>
        /// <param name="itemNotaFiscalId">ID do Item da Nota Fiscal</param>
        /// <param name="baseCalculoComissao">Base de calculo</param>
        /// <param name="percentualComissao">Percentual de Comissao</param>
        /// <param name="valorComissao"> Valor da Comissao </param>
        public NfItemComissao(long itemNotaFiscalId, decimal baseCalculoComissao, decimal percentualComissao, decimal valorComissao)
        {
            // Only the item id is guarded; base, percentage and amount are stored unchecked.
            this.SetNfi_id(itemNotaFiscalId);
            this.SetNic_bccomissao(baseCalculoComissao);
            this.SetNfi_perccomissao(percentualComissao);
            // The amount is not derived from base and percentage, so the caller must keep them
            // consistent, e.g. 1000.00 at 5 gives 50.00.
            this.SetNfi_valorcomissao(valorComissao);
        }

        #endregion

        #region Métodos Set

        /// <summary>
        /// Valida o ID passado e o atribui a propriedade nfi_id.
        /// </summary>
        /// <param name="itemNotaFiscalId">ID do Item da Nota Fiscal que a Comissão Pertence</param>
        public void SetNfi_id(long itemNotaFiscalId)
        {
            Guard.ParaIdValido(itemNotaFiscalId, "O ID do item não foi informado!");
            nfi_id = itemNotaFiscalId;
        }

        /// <summary>
        /// Atribui o valor passado a propriedade nic_bccomissao.
        /// </summary>
        /// <param name="baseCalculoComissao">Base de Calculo da Comissao</param>
        public void SetNic_bccomissao(decimal baseCalculoComissao)
        {
            nic_bccomissao = baseCalculoComissao;
        }

        /// <summary>
        /// Atribui o valor passado apropriedade nic_perccomissao.
        /// </summary>
        /// <param name="percentualComissao">Porcentagem da Comissão</param>
        public void SetNfi_perccomissao(decimal percentualComissao)
        {
            nic_perccomissao = percentualComissao;
        }

        /// <summary>
        /// Atribui o valor passado a propriedade nic_valorcomissao.
        /// </summary>
        /// <param name="valorComissao">Valor Total da Comissão</param>
        public void SetNfi_valorcomissao(decimal valorComissao)
        {
            nic_valorcomissao = valorComissao;
        }

        #endregion
    }
}
