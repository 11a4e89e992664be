/*
 * Models a boleto espécie for a bank, holding a species code, a description and an active flag,
 * serialized through DataContract with only the scalar properties as DataMembers. The public
 * constructor runs the four setters in sequence. The bank code, species code and description each
 * pass a null-or-blank guard before being stored. The properties have private setters, so later
 * changes go through the Set methods, except esp_id, which is public and left at 0 by the
 * constructor.
 */
using MelbeTro.Helpers;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    /// <summary>
    /// Boleto Especie entity
    /// </summary>
    [DataContract]
    public class BoletoEspecie
    {
        /// <summary>
        /// esp_id is the only property with a public setter, and no method here assigns it.
        /// </summary>
        [DataMember]
        public int esp_id { get; set; }
        [DataMember]
        public string ban_id { get; private set; }
        [DataMember]
        public string esp_codigo { get; private set; }
        [DataMember]
        public string esp_descricao { get; private set; }
        [DataMember]
        public bool esp_ativo { get; private set; }

        #region Relações 

        public virtual Banco Banco { get; set; }

        #endregion

        /// <summary>
        /// Construtor to EF
        /// </summary>
        protected BoletoEspecie() { }

        public BoletoEspecie(string bancocodigoBoletoEspecie, string codigoespecieBoletoEspecie,
            string descricaoBoletoEspecie, bool ativoInativo)
        {
            SetBan_Id(bancocodigoBoletoEspecie);
            // Note the argument order differs from BoletoConvenio: here the code comes before the
            // description, and the guards run in that order.
            SetEsp_Codigo(codigoespecieBoletoEspecie);
            SetEsp_Descricao(descricaoBoletoEspecie);
            SetEsp_Ativo(ativoInativo);
        }

        public void SetBan_Id(string bancocodigoBoletoEspecie)
        {
            Guard.ParaNullOuEmBranco(bancocodigoBoletoEspecie, "O código do banco não foi informado!");
            ban_id = bancocodigoBoletoEspecie;
        }

        public void SetEsp_Codigo(string codigoespecieBoletoEspecie)
        {
            // esp_codigo is kept as a string, so codes with leading zeros are stored as given and
            // only blank input is checked.
            Guard.ParaNullOuEmBranco(codigoespecieBoletoEspecie, "O código da espécie não foi informado!");
            esp_codigo = codigoespecieBoletoEspecie;         
        }

        public void SetEsp_Descricao(string descricaoBoletoEspecie)
        {
            Guard.ParaNullOuEmBranco(descricaoBoletoEspecie, "A descrição da espécie não foi informada!");
            esp_descricao = descricaoBoletoEspecie;
        }

        public void SetEsp_Ativo(bool ativoInativo)
        {
            esp_ativo = ativoInativo;
        }

    }
}
