/*
 * Activity belonging to a company, with a description, an active flag and an integration code. All
 * Set methods are private, so after construction only atv_id and codigo_integracao can be changed
 * from outside. The description must pass Guard.ParaNullOuEmBranco in the constructor, while the
 * company id is stored unchecked.
 */
using System.Runtime.Serialization;
using MelbeTro.Helpers;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class Atividade
    {

        protected Atividade()
        {
        }

        public Atividade(long codigoEmpresa, string descricaoAtividade, bool ativa)
        {
            SetEmp_Id(codigoEmpresa);
            SetAtv_Descricao(descricaoAtividade);
            SetAtv_Ativa(ativa);
        }

        #region[Propriedades]

            [DataMember]
            public long atv_id { get; set; }
            [DataMember]
            public long emp_id { get; private set; }
            [DataMember]
            public string atv_descricao { get; private set; }
            [DataMember]
            public bool atv_ativa { get; private set; }
            /// <summary>
            /// The constructor does not set this; callers assign it directly through the public
            /// setter.
            /// </summary>
            [DataMember]
            public string codigo_integracao { get; set; }

        #endregion

        #region[Metodos]

            private void SetEmp_Id(long codigoEmpresa)
            {
                emp_id = codigoEmpresa;
            }

            private void SetAtv_Descricao(string descricaoAtividade)
            {
                Guard.ParaNullOuEmBranco(descricaoAtividade, "A atividade não foi informada!");
                atv_descricao = descricaoAtividade;
            }

            private void SetAtv_Ativa(bool ativa)
            {
                atv_ativa = ativa;
            }

        #endregion
    }
}
