/*
 * Describes a grade modality of an Empresa, with a description, an optional label-print flag and
 * an optional reference to another ModalidadeGrade through mgp_modalidade and the Modalidade
 * property. The constructor calls the setters in this order: it checks the company id with
 * Guard.ParaIdValido, stores the referenced modality as given, checks the description with
 * Guard.ParaNullOuEmBranco, and then stores the print flag.
 */
using MelbeTro.Helpers;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class ModalidadeGrade : EntidadeSincro
    {
        [DataMember]
        public long mgp_id { get; set; }

        [DataMember]
        public int emp_id { get; private set; }

        [DataMember]
        public long? mgp_modalidade { get; private set; }

        [DataMember]
        public string mgp_descricao { get; private set; }

        [DataMember]
        public bool? mgp_imprimenaetiqueta { get; private set; }

        public virtual Empresa Empresa { get; set; }

        /// <summary>
        /// This property has the class's own type and, unlike the other navigations here, is not
        /// declared virtual.
        /// </summary>
        public ModalidadeGrade Modalidade { get; set; }

        public virtual ICollection<ProdutoGrade> ProdutosGrades { get; set; }

        //construtor para o EF
        protected ModalidadeGrade()
        {

        }

        public ModalidadeGrade(int idEmpresaModalidadeGrade, long? modalidadeModalidadeGrade,
                               string descricaoModalidadeGrade, bool? imprimeNaEtiqueta)
        {
            SetEmp_Id(idEmpresaModalidadeGrade);
            SetMgp_Modalidade(modalidadeModalidadeGrade);
            SetMgp_Descricao(descricaoModalidadeGrade);
            SetMgp_ImprimeNaEtiqueta(imprimeNaEtiqueta);
        }

        public void SetEmp_Id(int idEmpresaModalidadeGrade)
        {
            Guard.ParaIdValido(idEmpresaModalidadeGrade, "O código da empresa não foi informado!");

            emp_id = idEmpresaModalidadeGrade;
        }

        /// <summary>
        /// There is no id check here: null is allowed, and any non-null value, including zero, is
        /// stored as given.
        /// </summary>
        public void SetMgp_Modalidade(long? modalidadeModalidadeGrade)
        {
            mgp_modalidade = modalidadeModalidadeGrade;
        }

        public void SetMgp_Descricao(string descricaoModalidadeGrade)
        {
            Guard.ParaNullOuEmBranco(descricaoModalidadeGrade, "A descrição da modalidade não foi informada!");

            mgp_descricao = descricaoModalidadeGrade;
        }

        public void SetMgp_ImprimeNaEtiqueta(bool? imprimeNaEtiqueta)
        {
            // The nullable flag keeps null as null instead of turning it into false.
            mgp_imprimenaetiqueta = imprimeNaEtiqueta;
        }
    }
}
