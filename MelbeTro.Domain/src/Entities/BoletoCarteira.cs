/*
 * Represents a boleto carteira tied to a bank code, with every scalar property marked as a
 * DataMember and the navigation properties left unmarked, so DataContract serialization leaves
 * Banco and DefinicoesBoletos out. The public constructor calls the four setters in order. The
 * three string setters each run a null-or-blank guard before assigning. Their private setters
 * route later changes through these methods, while crt_id has a public setter.
 */
using System.Collections.Generic;
using MelbeTro.Helpers;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    /// <summary>
    /// Boleto Carteira entity
    /// </summary>
    [DataContract]
    public class BoletoCarteira
    {
        /// <summary>
        /// The constructor never sets crt_id, so a new object keeps 0 until it is assigned
        /// directly.
        /// </summary>
        [DataMember]
        public int crt_id { get; set; }
        [DataMember]
        public string ban_id { get; private set; }
        [DataMember]
        public string crt_descricao { get; private set; }
        [DataMember]
        public string crt_codigo { get; private set; }
        [DataMember]
        public bool crt_ativo { get; private set; }

        #region Relações 

        public virtual Banco Banco { get; set; }

        public virtual ICollection<DefinicaoBoleto> DefinicoesBoletos { get; set; }
        
        #endregion

        /// <summary>
        /// Construtor to EF
        /// </summary>
        protected BoletoCarteira() { }

        public BoletoCarteira(string bancocodigoCRT, string descricaoCRT, string codigoCRT,
            bool ativoInativo)
        {
            SetBan_Id(bancocodigoCRT);
            SetCrt_Descricao(descricaoCRT);
            SetCrt_Codigo(codigoCRT);
            SetCrt_Ativo(ativoInativo);
        }

        public void SetBan_Id(string bancocodigoCRT)
        {
            // ban_id is a string code, so it is checked with ParaNullOuEmBranco rather than an id
            // guard, and if the guard throws, the old value stays.
            Guard.ParaNullOuEmBranco(bancocodigoCRT, "O código do banco não foi informado!");
            ban_id = bancocodigoCRT;
        }

        public void SetCrt_Descricao(string descricaoCRT)
        {
            Guard.ParaNullOuEmBranco(descricaoCRT, "A descrição do Boleto não foi informada!");
            crt_descricao = descricaoCRT;         
        }

        public void SetCrt_Codigo(string codigoCRT)
        {
            Guard.ParaNullOuEmBranco(codigoCRT, "O código do Boleto Carteira não foi informado!");
            crt_codigo = codigoCRT;
        }

        public void SetCrt_Ativo(bool ativoInativo)
        {
            // The flag has no guard, so both true and false are stored as given.
            crt_ativo = ativoInativo;
        }

    }
}
