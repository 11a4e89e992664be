/*
 * Joins one GrupoEmpresarial to one company id and records the date the link was made. The
 * constructor guards both ids, the group first, and then stores the date as given. Usuarios is a
 * collection navigation with no DataMember attribute, so data contract serialization leaves it out
 * along with the other navigations. Nothing here enforces that a gre_id and emp_id pair is unique.
 */
using MelbeTro.Helpers;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class GrupoEmpresarialEmpresa
    {
        [DataMember]
        public long gee_id { get; set; }
        [DataMember]
        public long gre_id { get; private set; }
        [DataMember]
        public int emp_id { get; private set; }
        [DataMember]
        public DateTime gee_datainclusao { get; private set; }

        //EF
        public virtual GrupoEmpresarial GrupoEmpresarial { get; set; }

        public virtual Empresa Empresa { get; set; }

        public virtual ICollection<Usuario> Usuarios { get; set; }

        protected GrupoEmpresarialEmpresa() { }

        public GrupoEmpresarialEmpresa(long GrupoEmpresarialId, int EmpresaId, DateTime dataInclusao)
        {
            // If the group id is rejected, the company id and the date are never set.
            SetGre_Id(GrupoEmpresarialId);
            SetEmp_Id(EmpresaId);
            SetGee_DataInclusao(dataInclusao);
        }

        public void SetGre_Id(long GrupoEmpresarialId)
        {
            Guard.ParaIdValido(GrupoEmpresarialId, "O código do grupo empresarial não foi informado!");

            this.gre_id = GrupoEmpresarialId;
        }

        public void SetEmp_Id(int EmpresaId)
        {
            Guard.ParaIdValido(EmpresaId, "O código da empresa não foi informado!");

            this.emp_id = EmpresaId;
        }

        public void SetGee_DataInclusao(DateTime dataInclusao)
        {
            // Stored as passed, without defaulting to the current time.
            this.gee_datainclusao = dataInclusao;
        }
    }

}
