/*
 * Holds a company's product category: company id, description, an active flag and an integration
 * code. Unlike most entities here it has no base class. All of its setters are private, so after
 * construction only cat_id and codigo_integracao can change.
 */
namespace MelbeTro.Domain.Entities
{
    using MelbeTro.Helpers;

    using System.Runtime.Serialization;

    [DataContract]
    public class Categoria
    {
        [DataMember]
        public long cat_id { get; set; }

        [DataMember]
        public long emp_id { get; private set; }

        [DataMember]
        public string cat_descricao { get; private set; }

        [DataMember]
        public bool cat_ativa { get; private set; }

        /// <summary>
        /// Public setter that the constructor never sets, so it stays null unless assigned
        /// afterwards.
        /// </summary>
        [DataMember]
        public string codigo_integracao { get; set; }

        protected Categoria() { }

        public Categoria(long codigoEmpresa, string descricaoCategoria, bool ativa)
        {
            this.SetEmp_Id(codigoEmpresa);
            this.SetCat_Descricao(descricaoCategoria);
            this.SetCat_Ativa(ativa);
        }

        private void SetEmp_Id(long codigoEmpresa)
        {
            // No Guard runs here, so company id 0 or a negative id is stored as given.
            this.emp_id = codigoEmpresa;
        }

        private void SetCat_Descricao(string descricaoCategoria)
        {
            Guard.ParaNullOuEmBranco(descricaoCategoria, "A categoria não foi informada!");
            this.cat_descricao = descricaoCategoria;
        }

        private void SetCat_Ativa(bool ativa)
        {
            this.cat_ativa = ativa;
        }
    }
}
