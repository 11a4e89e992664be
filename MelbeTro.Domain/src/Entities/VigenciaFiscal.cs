/*
 * Records a fiscal validity period for a company, with a description and a start date. The
 * constructor checks the company id with Guard.ParaIdValido and the description with
 * Guard.ParaNullOuEmBrancoMensagemPadrao. The start date is stored as given, and there is no end
 * date field.
 */
using System;
using MelbeTro.Helpers;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class VigenciaFiscal
    {
        [DataMember]
        public long vig_id { get; set; }
        /// <summary>
        /// An int here, while vig_id is a long.
        /// </summary>
        [DataMember]
        public int emp_id { get; private set; }
        [DataMember]
        public string vig_descricao { get; private set; }
        [DataMember]
        public DateTime vig_datainicial { get; private set; }

        /// <summary>
        /// Not a DataMember, so contract serialization carries only emp_id and the scalar fields.
        /// </summary>
        public virtual Empresa Empresa { get; set; }

        protected VigenciaFiscal()
        { }
        public VigenciaFiscal(int codigoEmpresa, string descricaoVigencia, DateTime dataInicial)
        {
            SetEmp_Id(codigoEmpresa);
            SetVig_Descricao(descricaoVigencia);
            SetVig_DataInicial(dataInicial);
        }

        public void SetEmp_Id(int codigoEmpresa)
        {
            Guard.ParaIdValido(codigoEmpresa, "O código da empresa não foi informado!");
            emp_id = codigoEmpresa;
        }
        public void SetVig_Descricao(string descricaoVigencia)
        {
            Guard.ParaNullOuEmBrancoMensagemPadrao(descricaoVigencia, "Não pode ser nulo ou em branco!");
            vig_descricao = descricaoVigencia;
        }
        public void SetVig_DataInicial(DateTime dataInicial)
        {
            vig_datainicial = dataInicial;
        }
    }
}
