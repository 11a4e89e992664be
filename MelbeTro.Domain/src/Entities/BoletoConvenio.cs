/*
 * Describes a boleto convênio for a bank, with a description and a format string, and is
 * serialized through DataContract. Only the scalar properties are DataMembers, so the Banco
 * navigation is left out of serialized output. The public constructor calls the four setters in
 * order. Each string setter runs a null-or-blank guard before its assignment. Private setters mean
 * those values change only through these methods, while cvn_id has a public setter and is never
 * set by the constructor.
 */
using MelbeTro.Helpers;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    /// <summary>
    /// Boleto Convenio entity
    /// </summary>
    [DataContract]
    public class BoletoConvenio
    {
        [DataMember]
        public int cvn_id { get; set; }
        [DataMember]
        public string ban_id { get; private set; }
        [DataMember]
        public string cvn_descricao { get; private set; }
        [DataMember]
        public string cvn_formato { get; private set; }
        [DataMember]
        public bool cvn_ativo { get; private set; }

        #region Relações 

        public virtual Banco Banco { get; set; }
        
        #endregion

        /// <summary>
        /// Construtor to EF
        /// </summary>
        protected BoletoConvenio() { }

        public BoletoConvenio(string bancocodigoBoletoConvenio, string descricaoBoletoConvenio, 
            string formatoBoletoConvenio, bool ativoInativo)
        {
            // Setter order fixes which message surfaces first when several arguments are blank:
            // the bank code is checked before the description and then the format.
            SetBan_Id(bancocodigoBoletoConvenio);
            SetCvn_Descricao(descricaoBoletoConvenio);
            SetCvn_Formato(formatoBoletoConvenio);
            SetCvn_Ativo(ativoInativo);
        }

        public void SetBan_Id(string bancocodigoBoletoConvenio)
        {
            Guard.ParaNullOuEmBranco(bancocodigoBoletoConvenio, "O código do banco não foi informado!");
            ban_id = bancocodigoBoletoConvenio;
        }

        public void SetCvn_Descricao(string descricaoBoletoConvenio)
        {
            Guard.ParaNullOuEmBranco(descricaoBoletoConvenio, "A descrição do convênio não foi informada!");
            cvn_descricao = descricaoBoletoConvenio;
        }

        public void SetCvn_Formato(string formatoBoletoConvenio)
        {
            // cvn_formato only has to be non-blank here, and its content is not parsed or checked.
            Guard.ParaNullOuEmBranco(formatoBoletoConvenio, "O formato do boleto não foi informado!");
            cvn_formato = formatoBoletoConvenio;
        }

        public void SetCvn_Ativo(bool ativoInativo)
        {
            cvn_ativo = ativoInativo;
        }

    }
}
