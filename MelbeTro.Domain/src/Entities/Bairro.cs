/*
 * District entity with a name and an active flag. The constructor passes the name through
 * Guard.ParaNullOuEmBranco and stores it title-cased via TextoHelper.TitleCase. The flag is stored
 * as given.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using MelbeTro.Helpers;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class Bairro : EntidadeSincro
    {

        #region [Construtores]

        protected Bairro()
        {

        }

        public Bairro(string nomeBairro, bool ativoInativo)
        {
            SetBai_Nome(nomeBairro);
            SetBai_Ativo(ativoInativo);
        }

        #endregion

        #region [Propriedades]

        [DataMember]
        public long bai_id { get; set; }
        [DataMember]
        public string bai_nome   { get; private set; }
        [DataMember]
        public bool bai_ativo { get; private set; }
        public virtual ICollection<LogradouroCidade> LogradouroCidades { get; set; }

        #endregion

        #region [Metodos]

        public void SetBai_Nome(string nomeBairro)
        {
            Guard.ParaNullOuEmBranco(nomeBairro, "O nome do bairro não foi informado!");
            // Casing is normalized on every set, so the stored name can differ from the argument,
            // which matters when comparing it with raw input.
            this.bai_nome = TextoHelper.TitleCase(nomeBairro);
        }

        public void SetBai_Ativo(bool ativoInativo)
        {
            this.bai_ativo = ativoInativo;
        }

        #endregion
    }
}
