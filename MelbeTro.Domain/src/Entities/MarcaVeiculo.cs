/*
 * Represents a vehicle brand owned by a company, with an active flag and links to the vehicles and
 * customer vehicles of that brand. The public constructor sets the company, then the name, then
 * the flag, each through its Set method.
 */
using MelbeTro.Helpers;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class MarcaVeiculo
    {
        [DataMember]
        public Int64 mav_id { get; set; }
        [DataMember]
        public Int32 emp_id { get; private set; }
        [DataMember]
        public string mav_descricao { get; private set; }
        [DataMember]
        public bool mav_ativa { get; private set; }
        public virtual Empresa Empresa { get; set; }
        public virtual ICollection<Veiculo> Veiculos { get; set; }
        public virtual ICollection<VeiculoCliente> VeiculoCliente { get; set; }


        protected MarcaVeiculo() { }

        public MarcaVeiculo(int idEmpresaMarca, string nomeMarca, bool ativoInativo)
        {
            this.SetEmp_Id(idEmpresaMarca);
            this.SetMav_Nome(nomeMarca);
            this.SetMav_Ativo(ativoInativo);
        }

        public void SetEmp_Id(int idEmpresaMarca)
        {
            Guard.ParaIdValido(idEmpresaMarca, "O código da empresa não foi informado!");
            this.emp_id = idEmpresaMarca;
        }

        /// <summary>
        /// The name is checked for null or blank before TextoHelper.TitleCase runs, and
        /// mav_descricao stores the cased text, not the input as given.
        /// </summary>
        public void SetMav_Nome(string nomeMarca)
        {
            Guard.ParaNullOuEmBranco(nomeMarca, "O nome da marca do veiculo não foi informado!");
            this.mav_descricao = TextoHelper.TitleCase(nomeMarca);
        }

        /// <summary>
        /// There is no check here, so both true and false are accepted.
        /// </summary>
        public void SetMav_Ativo(bool ativoInativo)
        {
            this.mav_ativa =  ativoInativo;
        }
    }
}
