/*
 * Defines the address-type entity: a description, an active flag, an icon and an icon colour. Each
 * is a DataMember, so DataContractSerializer carries it. The public constructor sends the
 * description through SetTpe_Descricao, so building an instance and editing it later run the same
 * checks. No method here changes the active flag, icon or colour after construction.
 */
using System.Runtime.Serialization;
using MelbeTro.Helpers;

namespace MelbeTro.Domain.Entities
{
    /// <summary>
    /// Tipo de endereço de pessoa (residencial, comercial, entrega ...), com ícone e cor do ícone.
    /// </summary>
    [DataContract]
    public class TipoEndereco : EntidadeSincro
    {
        [DataMember]
        public int tpe_id { get; set; }
        [DataMember]
        public string tpe_descricao { get; private set; }
        [DataMember]
        public bool tpe_ativo { get; private set; }
        [DataMember]
        public string tpe_icone { get; private set; }
        [DataMember]
        public string tpe_iconecor { get; private set; }

        // construtor do EF
        protected TipoEndereco()
        {
        }

        public TipoEndereco(string descricao, bool ativo, string icone, string corIcone)
        {
            SetTpe_Descricao(descricao);
            tpe_ativo = ativo;
            tpe_icone = icone;
            tpe_iconecor = corIcone;
        }

        /// <summary>
        /// The Guard messages cover a null or blank description and one over 100 characters. The
        /// field is assigned only after both Guard calls return.
        /// </summary>
        public void SetTpe_Descricao(string descricao)
        {
            Guard.ParaNullOuEmBranco(descricao, "A descrição do tipo de endereço não foi informada!");
            Guard.ValidarTamanhoString(descricao, 100, "A descrição do tipo de endereço deve ter no máximo 100 caracteres!");
            tpe_descricao = descricao;
        }
    }
}
