/*
 * Describes a fiscal document model with a string key, a description, an active flag and a short
 * code (sigla). The constructor sets only the description, which must pass
 * Guard.ParaNullOuEmBranco, and the active flag. mdf_id and mdf_sigla are left to be assigned
 * later.
 */
using MelbeTro.Helpers;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class ModeloDocFiscal : EntidadeSincro
    {
        [DataMember]
        public string mdf_id { get; set; }

        [DataMember]
        public string mdf_descricao { get; private set; }

        [DataMember]
        public bool mdf_ativa { get; private set; }

        [DataMember]
        public string mdf_sigla { get; private set; }

        public virtual ICollection<SerieFiscal> SeriesFiscais { get; set; }

        //construtor para o EF
        protected ModeloDocFiscal()
        {

        }

        public ModeloDocFiscal(string descricaoModelo, bool modeloFiscalAtivo)
        {
            SetMdf_descricao(descricaoModelo);
            SetMdf_ativa(modeloFiscalAtivo);
        }

        public void SetMdf_descricao(string descricaoModelo)
        {
            Guard.ParaNullOuEmBranco(descricaoModelo, "A descrição do modelo fiscal deve ser informada!");

            mdf_descricao = descricaoModelo;
        }

        public void SetMdf_ativa(bool modeloFiscalAtivo)
        {
            mdf_ativa = modeloFiscalAtivo;
        }

        /// <summary>
        /// The sigla has no check and the constructor does not set it, so it stays null until this
        /// method is called.
        /// </summary>
        public void SetMdf_sigla(string sigla)
        {
            mdf_sigla = sigla;
        }
    }
}
