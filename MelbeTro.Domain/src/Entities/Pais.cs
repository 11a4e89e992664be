/*
 * Holds a country: name, nationality, two- and three-letter codes, numeric ISO code, postal-code
 * format, status and Bacen code, with navigation to its states and nationality records. The public
 * constructor passes each value through its setter. Every string it receives goes through a
 * Helpers.Guard check, while the status flag is stored as given.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class Pais : EntidadeSincro
    {
        /// <summary>
        /// These are the exact lengths required of pse_sigla and pse_siglaiso; each is passed to
        /// ValidarTamanhoString as both the minimum and the maximum.
        /// </summary>
        public const int paisSiglaLength = 2;
        public const int paisSiglaIsoLength = 3;

        [DataMember]
        public Int32 pse_id { get; set; }
        [DataMember]
        public string pse_nome { get; private set; }
        [DataMember]
        public string pse_nacionalidade { get; private set; }
        [DataMember]
        public string pse_sigla { get; private set; }
        [DataMember]
        public string pse_siglaiso { get; private set; }
        [DataMember]
        public Int32 pse_codigoiso { get; private set; }
        [DataMember]
        public string pse_formatocep { get; private set; }
        [DataMember]
        public Boolean pse_status { get; private set; }
        [DataMember]
        public string pse_codigobacen { get; private set; }
        [DataMember]
        public string pse_codigoddi { get; private set; }

        public ICollection<Estado> Estados { get; set; }
        public ICollection<PessoaNacionalidade> PessoasNacionalidades { get; set; }

        #region Construtores

        /// <summary>
        /// Protected, so it is reachable only from derived types or by reflection. Using it leaves
        /// every string property null.
        /// </summary>
        protected Pais() { }
        public Pais(string paisNome, string paisNascionalidade, string paisSigla, string paisSiglaIso, Int32 paisCodigoIso, string paisFormatoCep , bool paisStatus , string paisCodigoBacen)
        {
            SetPse_PaisNome(paisNome);
            SetPse_PaisNascionalidade(paisNascionalidade);
            SetPse_PaisSigla(paisSigla);
            SetPse_PaisSiglaIso(paisSiglaIso);
            SetPse_PaisCodigoIso(paisCodigoIso);
            SetPse_PaisFormatoCep(paisFormatoCep);
            SetPse_PaisStatus(paisStatus);
            SetPse_PaisCodigoBacen(paisCodigoBacen);
        }

        #endregion

        #region Metodos

        public void SetPse_PaisNome(string paisNome)
        {
            Helpers.Guard.ParaNullOuEmBranco(paisNome , "Nome do pais não informado !");
            this.pse_nome = paisNome;
        }
        public void SetPse_PaisNascionalidade(string paisNascionalidade)
        {
            Helpers.Guard.ParaNullOuEmBranco(paisNascionalidade, "Nascionalidade não foi informada !");
            this.pse_nacionalidade = paisNascionalidade;
        }
        /// <summary>
        /// The length check runs before the blank check, so a value of the wrong length is reported
        /// with the length message. With paisSiglaLength 2, "BR" passes while "BRA" is rejected.
        /// </summary>
        public void SetPse_PaisSigla(string paisSigla)
        {
            Helpers.Guard.ValidarTamanhoString(paisSigla, paisSiglaLength, paisSiglaLength, "A sigla do pais deve conter 2 digitos !");
            Helpers.Guard.ParaNullOuEmBranco(paisSigla, "Sigla do pais não foi informada !");
            this.pse_sigla = paisSigla;
        }
        /// <summary>
        /// Follows the same pattern with paisSiglaIsoLength 3: "BRA" passes, and a two-letter value
        /// fails on the length check.
        /// </summary>
        public void SetPse_PaisSiglaIso(string paisSiglaIso)
        {
            Helpers.Guard.ValidarTamanhoString(paisSiglaIso, paisSiglaIsoLength, paisSiglaIsoLength, "A sigla (ISO) do pais deve conter 3 digitos !");
            Helpers.Guard.ParaNullOuEmBranco(paisSiglaIso, "Sigla (ISO) do pais não foi informada !");
            this.pse_siglaiso = paisSiglaIso;
        }
        /// <summary>
        /// The numeric ISO code is checked with the id rule, not with a range or length rule.
        /// </summary>
        public void SetPse_PaisCodigoIso(Int32 paisCodigoIso)
        {
            Helpers.Guard.ParaIdValido(paisCodigoIso, "Código do pais (ISO) é invalido !");
            this.pse_codigoiso = paisCodigoIso;
        }
        public void SetPse_PaisFormatoCep(string paisFormatoCep)
        {
            Helpers.Guard.ParaNullOuEmBranco(paisFormatoCep, "Formato Cep não informado !");
            this.pse_formatocep = paisFormatoCep;
        }
        /// <summary>
        /// This is the only value the constructor stores without a guard.
        /// </summary>
        public void SetPse_PaisStatus(bool paisStatus)
        {
            this.pse_status = paisStatus;
        }
        public void SetPse_PaisCodigoBacen(string paisCodigoBacen)
        {
            Helpers.Guard.ParaNullOuEmBranco(paisCodigoBacen, "Código Bacen não informado!");
            this.pse_codigobacen = paisCodigoBacen;
        }

        #endregion

    }
}
