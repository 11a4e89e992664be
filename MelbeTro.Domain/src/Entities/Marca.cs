/*
 * Represents a brand that belongs to an Empresa through emp_id, with a name and an active flag.
 * The constructor sets company, name and active state through the setters, so the id and name
 * checks also run on creation. The name is stored after the TitleCase helper. codigo_integracao,
 * mar_codigo and mar_descontomaximo have public setters and no checks, and the constructor sets
 * none of them.
 */
using MelbeTro.Helpers;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class Marca : EntidadeSincro
    {
        [DataMember]
        public long mar_id { get; set; }

        [DataMember]
        public int emp_id { get; private set; }

        [DataMember]
        public string mar_nome { get; private set; }

        [DataMember]
        public bool mar_ativa { get; private set; }

        [DataMember]
        public string codigo_integracao { get; set; }

        [DataMember]
        public long? mar_codigo { get; set; }

        /// <summary>
        /// It has no DataMember, so the maximum discount stays out of the serialized contract. Null
        /// means no value was assigned.
        /// </summary>
        public decimal? mar_descontomaximo { get; set; }

        public virtual Empresa Empresa { get; set; }

        public virtual ICollection<Produto> Produtos { get; set; }

        public virtual ICollection<EquipamentoCliente> EquipamentoCliente { get; set; }

        //construtor para o EF
        protected Marca()
        {

        }

        public Marca(int idEmpresaMarca, string nomeMarca, bool ativoInativo)
        {
            SetEmp_Id(idEmpresaMarca);
            SetMar_Nome(nomeMarca);
            SetMar_Ativo(ativoInativo);
        }

        public void SetEmp_Id(int idEmpresaMarca)
        {
            Guard.ParaIdValido(idEmpresaMarca, "O código da empresa não foi informado!");

            emp_id = idEmpresaMarca;
        }

        public void SetMar_Nome(string nomeMarca)
        {
            Guard.ParaNullOuEmBranco(nomeMarca, "O nome da marca não foi informado!");

            mar_nome = nomeMarca.TitleCase();
        }

        public void SetMar_Ativo(bool ativoInativo)
        {
            mar_ativa = ativoInativo;
        }
    }
}
