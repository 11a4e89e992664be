/*
 * Defines, per company, the ordering value of one price-order type, with an active flag, inclusion
 * and change dates, and links to the DefinicaoPreco entries. The constructor checks both ids, then
 * the ordering value, and stores the flag and dates unchanged.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class OrdemPreco
    {
        [DataMember]
        public Int64 opr_id { get; set; }
        [DataMember]
        public Int32 tpr_id { get; private set; }
        [DataMember]
        public Int32 emp_id { get; private set; }
        [DataMember]
        public Int32 opr_ordem { get; private set; }
        [DataMember]
        public bool opr_ativo { get; private set; }
        [DataMember]
        public DateTime opr_datainclusao { get; private set; }
        [DataMember]
        public DateTime opr_dataalteracao { get; private set; }

        public virtual TipoOrdemPreco TipoOrdemPreco { get; set; }
        public virtual Empresa Empresa { get; set; }

        public virtual ICollection<DefinicaoPreco> DefinicaoPrecos { get; set; }

        #region Construtores

        protected OrdemPreco() { }
        public OrdemPreco(Int32 idTipoOrdemPreco, Int32 idEmpresa, Int32 ordem, bool ordemPrecoAtivo, DateTime dataInclusao , DateTime dataAlteracao)
        {
            SetTpr_id(idTipoOrdemPreco);
            SetEmp_id(idEmpresa);
            SetOpr_ordem(ordem);
            SetOpr_ativo(ordemPrecoAtivo);
            SetOpr_dataInclusao(dataInclusao);
            SetOpr_dataAlteracao(dataAlteracao);
        }

        #endregion

        #region Métodos

        public void SetTpr_id(Int32 idTipoOrdemPreco)
        {
            Helpers.Guard.ParaIdValido(idTipoOrdemPreco, "O código do tipo da ordem de preço é inválido!");
            this.tpr_id = idTipoOrdemPreco;
        }

        public void SetEmp_id(Int32 idEmpresa)
        {
            Helpers.Guard.ParaIdValido(idEmpresa, "O código da empresa é inválido!");
            this.emp_id = idEmpresa;
        }

        /// <summary>
        /// Uses ParaValorPositivo instead of ParaIdValido, so the ordering value is judged by the
        /// positive-value rule. Nothing here keeps two entries of the same company from sharing an
        /// opr_ordem.
        /// </summary>
        public void SetOpr_ordem(Int32 ordem)
        {
            Helpers.Guard.ParaValorPositivo(ordem, "A ordem é inválida!");
            this.opr_ordem = ordem;
        }

        public void SetOpr_ativo(bool ordemPrecoAtivo)
        {
            this.opr_ativo = ordemPrecoAtivo;
        }

        /// <summary>
        /// Both dates come from the caller. Neither setter uses the current time, and the other
        /// setters do not update opr_dataalteracao when they change a field.
        /// </summary>
        public void SetOpr_dataInclusao(DateTime dataInclusao)
        {
            this.opr_datainclusao = dataInclusao;
        }

        public void SetOpr_dataAlteracao(DateTime dataAlteracao)
        {
            this.opr_dataalteracao = dataAlteracao;
        }

        #endregion
    }
}
