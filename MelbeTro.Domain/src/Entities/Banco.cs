/*
 * Bank entity with a check digit, description, logo, boleto flag and remittance-file settings. It
 * links to current accounts, boleto species, wallets, agreements, boletos and cheques. The
 * constructor runs each setter: check digit and description must pass Guard.ParaNullOuEmBranco,
 * and the rest are stored unchecked. The bank code ban_id is a string with a public setter and is
 * not part of the constructor.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using MelbeTro.Domain.Enuns;
using MelbeTro.Helpers;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class Banco : EntidadeSincro
    {
        #region [PROPRIEDADES]

        [DataMember]
        public string ban_id { get; set; }
        [DataMember]
        public string ban_digitoverificador { get; private set; }
        [DataMember]
        public string ban_descricao { get; private set; }
        [DataMember]
        public byte[] ban_logo { get; private set; }
        [DataMember]
        public bool ban_emiteboleto { get; private set; }
        [DataMember]
        public string ban_nomearquivoremessa { get; private set; }
        [DataMember]
        public string ban_extensaoaquivoremessa { get; private set; }
        /// <summary>
        /// Holds the int value of PadraoArquivoRemessa, so readers get an int? and must cast it
        /// back to the enum themselves.
        /// </summary>
        [DataMember]
        public int? ban_padraoarquivoremessa { get; private set; }

        public virtual ICollection<ContaCorrente> ContasCorrentes { get; set; }
        public virtual ICollection<BoletoEspecie> BoletosEspecies { get; set; }
        public virtual ICollection<BoletoCarteira> BoletosCarteiras { get; set; }
        public virtual ICollection<BoletoConvenio> BoletosConvenios { get; set; }
        public virtual ICollection<Boleto> Boletos { get; set; }

        public virtual ICollection<Cheque> Cheques { get; set; } 

        #endregion

        #region [CONSTRUTORES]

        protected Banco()
        {

        }

        /// <summary>
        /// Setters run in argument order, so a blank check digit fails before the description is
        /// checked.
        /// </summary>
        public Banco(string digitoVerificador, string descricaoBanco, byte[] logoBanco, bool emiteBoleto, string nomeArquivoRemessa, string extensaoArquivoRemessa, PadraoArquivoRemessa? padraoArquivoRemessa)
        {
            SetBan_DigitoVerificador(digitoVerificador);
            SetBan_Descricao(descricaoBanco);
            SetBan_Logo(logoBanco);
            SetBan_EmiteBoleto(emiteBoleto);
            // Name and extension are stored independently, with no format check.
            SetBan_NomeArquivoRemessa(nomeArquivoRemessa);
            SetBan_ExtensaoArquivoRemessa(extensaoArquivoRemessa);
            SetBan_PadraoArquivoRemessa(padraoArquivoRemessa);
           
        }

        #endregion

        #region [METODOS]

        public void SetBan_DigitoVerificador(string digitoVerificador)
        {
            Guard.ParaNullOuEmBranco(digitoVerificador, "O digito verificador do banco não foi informado !");
            this.ban_digitoverificador = digitoVerificador;
        }

        public void SetBan_Descricao(string descricaoBanco)
        {
            Guard.ParaNullOuEmBranco(descricaoBanco, "O Nome do banco não foi informado !");
            this.ban_descricao = descricaoBanco;
        }

        public void SetBan_Logo(byte[] logoBanco)
        {
            // No check here, so the logo may be null or empty.
            this.ban_logo = logoBanco;
        }

        public void SetBan_EmiteBoleto(bool emiteBoleto)
        {
            this.ban_emiteboleto = emiteBoleto;
        }

        public void SetBan_NomeArquivoRemessa(string nomeArquivoRemessa)
        {
            this.ban_nomearquivoremessa = nomeArquivoRemessa;
        }

        public void SetBan_ExtensaoArquivoRemessa(string extensaoArquivoRemessa)
        {
            this.ban_extensaoaquivoremessa = extensaoArquivoRemessa;
        }

        public void SetBan_PadraoArquivoRemessa(PadraoArquivoRemessa? padraoArquivoRemessa)
        {
            // A null enum stays null; otherwise its underlying int is kept. For example, a member
            // whose underlying value is 2 is stored as 2.
            this.ban_padraoarquivoremessa = padraoArquivoRemessa != null ? (int?) padraoArquivoRemessa : null;
        }

        #endregion
    }
}
