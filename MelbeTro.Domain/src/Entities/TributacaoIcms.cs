/*
 * Models an ICMS tax profile owned by a company, with a required description, an active flag and
 * integration identifiers. It is referenced by IcmsOrigemDestino, NotaFiscalItem, IcmsUfProduto
 * and OperacaoFiscal. The constructor validates the company id and description through the public
 * setters.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using MelbeTro.Helpers;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class TributacaoIcms : EntidadeSincro
    {
        [DataMember]
        public long icm_id { get; set; }
        [DataMember]
        public int emp_id { get; private set; }
        [DataMember]
        public string icm_descricao { get; private set; }
        [DataMember]
        public bool icm_ativo { get; private set; }
        [DataMember]
        public string codigo_integracao { get; set; }
        /// <summary>
        /// icm_codigo is nullable and serialized, but its setter is private and nothing in this
        /// class assigns it, so on a newly built instance it stays null.
        /// </summary>
        [DataMember]
        public long? icm_codigo { get; private set; }

        public virtual Empresa Empresa { get; set; }
        public virtual ICollection<IcmsOrigemDestino> IcmsOrigensDestinos { get; set; }
        public virtual ICollection<NotaFiscalItem> NotaFiscalItens { get; set; }
        public virtual ICollection<IcmsUfProduto> IcmsUfProdutos { get; set; }
        public virtual ICollection<OperacaoFiscal> OperacaoesFiscais { get; set; }

        protected TributacaoIcms() { }

        /// <summary>
        /// The company id is set first, then the description, then the active flag.
        /// </summary>
        public TributacaoIcms(int codigoEmpresa, string descricao, bool ativo)
        {
            SetEmp_ID(codigoEmpresa);
            SetIcm_Descricao(descricao);
            SetIcm_Ativo(ativo);
        }

        public void SetEmp_ID(int codigoEmpresa)
        {
            // Unlike the private, unchecked SetEmp_Id in TabelaRetencao, this setter is public and
            // validates the company id.
            Guard.ParaIdValido(codigoEmpresa, "O ID da empresa está inválido!");
            emp_id = codigoEmpresa;
        }
        public void SetIcm_Descricao(string descricao)
        {
            Guard.ParaNullOuEmBranco(descricao, "A descrição da tributação do icms está inválida!");
            icm_descricao = descricao;
        }
        public void SetIcm_Ativo(bool ativo)
        {
            icm_ativo = ativo;
        }
    }
}
