/*
 * Models a retention table entry owned by a company: a description, a retention type kept as an
 * integer, a percentage and two flags, linked to Empresa, RetencaoClienteFornecedor and
 * NfItemRetencao. The public constructor sends each value through its setter, so the description
 * and percentage checks also run at creation. The protected constructor is reachable only from
 * derived types or reflection, and it skips those checks. Only members marked DataMember take part
 * in DataContract serialization, so the virtual navigation properties are left out.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using MelbeTro.Domain.Enuns;
using MelbeTro.Helpers;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class TabelaRetencao
    {
        /// <summary>
        /// The id has a public setter, as does tar_descontatotalnota, so both are assigned from
        /// outside rather than through the constructor.
        /// </summary>
        [DataMember]
        public long tar_id { get; set; }
        [DataMember]
        public int emp_id { get; private set; }
        [DataMember]
        public string tar_descricao { get; private set; }
        [DataMember]
        public int tar_tiporetencao { get; private set; }
        [DataMember]
        public decimal tar_percentuaretencao { get; private set; }
        [DataMember]
        public bool tar_retidofonte { get; private set; }
        [DataMember]
        public bool tar_descontatotalnota { get; set; }

        public virtual Empresa Empresa { get; set; }
        public virtual ICollection<RetencaoClienteFornecedor> RetencaoClienteFornecedor { get; set; }
        public virtual ICollection<NfItemRetencao> NfItemRetencao { get; set; }

        protected TabelaRetencao() { }

        public TabelaRetencao(int codigoEmpresa, string descricao, decimal percentualRetencao, TipoRetencao tipoRetencao)
        {
            // SetEmp_Id is private and runs no guard, so the company id is fixed at construction
            // and can't be changed later through this class.
            SetEmp_Id(codigoEmpresa);
            SetTar_Descricao(descricao);
            SetTar_PercentualRetencao(percentualRetencao);
            // SetTar_TipoRetencao stores the enum's underlying integer, so tar_tiporetencao always
            // holds a value that was cast from TipoRetencao.
            SetTar_TipoRetencao(tipoRetencao);
        }
        private void SetEmp_Id(int codigoEmpresa)
        {
            emp_id = codigoEmpresa;
        }

        public void SetTar_Descricao(string descricao)
        {
            Guard.ParaNullOuEmBranco(descricao, "A descrição da tabela de retenção está inválida!");
            tar_descricao = descricao;
        }
        public void SetTar_PercentualRetencao(decimal percentualRetencao)
        {
            // Guard.ParaValorNegativo is the only check, and no upper bound is applied, so the
            // scale of the percentage is left to callers.
            Guard.ParaValorNegativo(percentualRetencao, "Percentual de retenção é inválido!");
            tar_percentuaretencao = percentualRetencao;
        }

        public void SetTar_TipoRetencao(TipoRetencao tipoRetencao)
        {
            tar_tiporetencao = (int)tipoRetencao;
        }
    }
}
