/*
 * Describes a debit or credit operation for a company (emp_id): a description, a tax type code, a
 * CFOP value object and an optional adjustment reference in taj_id. The constructor applies one
 * setter per argument, and only company id, description and tax type go through Guard calls.
 * Unlike its neighbours, the class has no [DataContract], though its properties keep [DataMember].
 */
using System.Runtime.Serialization;
using MelbeTro.Helpers;
using MelbeTro.Domain.ValueObjects;
using System.Collections.Generic;
using MelbeTro.Domain.Entities.SPED.SpedFiscal;

namespace MelbeTro.Domain.Entities
{
    public class OperacaoDebitoCredito
    {
        [DataMember]
        public long odc_id { get; private set; }
        [DataMember]
        public int emp_id { get; private set; }
        [DataMember]
        public string odc_descricao { get; private set; }
        [DataMember]
        public int odc_tipoimposto { get; private set; }
        [DataMember]
        public CFOP odc_cfop { get; private set; }
        [DataMember]
        public int? taj_id { get; private set; }
        [DataMember]
        public int? odc_tipodebito { get; private set; }
        [DataMember]
        public int? odc_tipocredito { get; private set; }

        public virtual Empresa Empresa { get; set; }
        public virtual TabelaAjuste53 TabelaAjuste53 { get; set; }
        public virtual ICollection<NotaFiscal> NotasFiscais { get; set; }

        protected OperacaoDebitoCredito()
        { }

        public OperacaoDebitoCredito(int idEmpresa, string descricaoOperacao, int tipoImposto, CFOP cfop, int? codigoAjuste)
        {
            SetEmp_Id(idEmpresa);
            SetOdc_Descricao(descricaoOperacao);
            SetOdc_TipoImposto(tipoImposto);
            SetOdc_Cfop(cfop);
            SetOdc_CodigoAjuste(codigoAjuste);
        }

        public void SetEmp_Id(int idEmpresa)
        {
            Guard.ParaIdValido(idEmpresa, "O código da empresa não foi informado!");
            this.emp_id = idEmpresa;
        }

        public void SetOdc_Descricao(string descricaoOperacao)
        {
            Guard.ParaNullOuEmBranco(descricaoOperacao, "A Descrição da Operação não foi Informada!");
            this.odc_descricao = descricaoOperacao;
        }

        public void SetOdc_TipoImposto(int tipoImposto)
        {
            // The tax type is checked with the same guard used for ids, so the rule applied to
            // identifiers applies to it too.
            Guard.ParaIdValido(tipoImposto, "O Tipo de Imposto não foi Informado!");
            this.odc_tipoimposto = tipoImposto;
        }

        /// <summary>
        /// The CFOP object is stored as given, with no Guard call.
        /// </summary>
        public void SetOdc_Cfop(CFOP cfop)
        {
            this.odc_cfop = cfop;
        }

        /// <summary>
        /// The adjustment code goes into taj_id, the key behind the TabelaAjuste53 navigation. Null
        /// is accepted and stored without a check.
        /// </summary>
        public void SetOdc_CodigoAjuste(int? codigoAjuste)
        {
            this.taj_id = codigoAjuste;
        }
    }
}
