/*
 * Describes a company-scoped additional field: its title, name, type code, select options, numeric
 * limits, placeholder, default value and a model key derived from the name. The constructor fills
 * every column through the Set methods. The company id, title, name and type code go through Guard
 * checks, and the remaining values are stored as given, null included. The navigation collections
 * are not set here and stay null until something assigns them. None of them carries DataMember, so
 * data-contract serialization sends only the column properties.
 */
using System.Collections.Generic;
using MelbeTro.Domain.Enuns;
using MelbeTro.Helpers;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class CampoAdicional
    {
        #region Public Properties
        [DataMember]
        public long cac_id { get; set; }

        [DataMember]
        public int emp_id { get; private set; }

        [DataMember]
        public string cac_titulo { get; private set; }

        [DataMember]
        public string cac_nome { get; private set; }

        [DataMember]
        public string cac_descricao { get; private set; }

        /// <summary>
        /// Stored as an int rather than as TipoCampoAdicional, and SetCac_tipoCampo holds it to the
        /// bounds 1 and 6 that it hands to its guard.
        /// </summary>
        [DataMember]
        public int cac_tipocampo { get; private set; }

        [DataMember]
        public string cac_opcoesselect { get; private set; }

        /// <summary>
        /// Null when the caller omits it, and no setter checks its sign or range.
        /// </summary>
        [DataMember]
        public int? cac_numerocasasdecimais { get; private set; }

        [DataMember]
        public int? cac_numeromaximocaracteres { get; private set; }

        [DataMember]
        public string cac_placeholder { get; private set; }

        [DataMember]
        public string cac_valorpadrao { get; private set; }

        [DataMember]
        public string cac_model { get; private set; }
       
        public virtual Empresa Empresa { get; set; }

        public virtual ICollection<CampoAdicionalCliente> CampoAdicionalCliente { get; set; }

        public virtual ICollection<CampoAdicionalFornecedor> CampoAdicionalFornecedor { get; set; }

        public virtual ICollection<CampoAdicionalFuncionario> CampoAdicionalFuncionario { get; set; }

        public virtual ICollection<CampoAdicionalTransportador> CampoAdicionalTransportador { get; set; }

        public virtual ICollection<CampoAdicionalVendedor> CampoAdicionalVendedor { get; set; }

        public virtual ICollection<CampoAdicionalProduto> CampoAdicionalProduto { get; set; }

        public virtual ICollection<ClienteCampoAdicional> ClienteCampoAdicional { get; set; }

        public virtual ICollection<FornecedorCampoAdicional> FornecedorCampoAdicional { get; set; }

        public virtual ICollection<FuncionarioCampoAdicional> FuncionarioCampoAdicional { get; set; }

        public virtual ICollection<TransportadorCampoAdicional> TransportadorCampoAdicional { get; set; }

        public virtual ICollection<VendedorCampoAdicional> VendedorCampoAdicional { get; set; }

        public virtual ICollection<ProdutoCampoAdicional> ProdutoCampoAdicional { get; set; }
        #endregion Public Properties

        #region Constructors

        /// <summary>
        /// Lets an instance be created without the constructor's Guard checks, so its columns stay
        /// at their defaults (null strings, zero ints) until set.
        /// </summary>
        protected CampoAdicional() { }

        public CampoAdicional(int idEmpresa, string titulo, string nome, string descricao, TipoCampoAdicional tipoCampo, string opcoesSelect = null, 
                              string placeHolder = null, string valorPadrao = null, int? numeroCasasDecimais = null, int? numeroMaximoCaracteres = null)
        {
            SetEmp_id(idEmpresa);
            SetCac_titulo(titulo);
            SetCac_nome(nome);
            SetCac_descricao(descricao);
            // The enum is cast to int before the range check, so an enum member is held to the
            // same 1-to-6 bounds as a raw int passed to SetCac_tipoCampo.
            SetCac_tipoCampo((int)tipoCampo);
            SetCac_opcoesSelect(opcoesSelect);
            SetCac_numeroCasasDecimais(numeroCasasDecimais);
            SetCac_numeroMaximoCaracteres(numeroMaximoCaracteres);
            SetCac_placeholder(placeHolder);
            SetCac_valorpadrao(valorPadrao);
            // Runs after SetCac_nome, so the name has already been through its blank check before
            // the model key is derived from it.
            SetCac_model(nome);
        }
        #endregion Constructors

        #region Set Property

        public void SetEmp_id(int idEmpresa)
        {
            Guard.ParaIdValido(idEmpresa, "O código da empresa deve ser informado!");
            emp_id = idEmpresa;
        }
        public void SetCac_titulo(string titulo)
        {
            Guard.ParaNullOuEmBranco(titulo, "O título deve ser informado!");
            cac_titulo = titulo;
        }

        /// <summary>
        /// Changing the name here does not refresh cac_model; call SetCac_model with the same value
        /// to keep the two in step.
        /// </summary>
        public void SetCac_nome(string nomeCampoAdicional)
        {
            Guard.ParaNullOuEmBranco(nomeCampoAdicional, "O nome deve ser informado!");
            cac_nome = nomeCampoAdicional;
        }

        public void SetCac_descricao(string descricaoCampoAdicional)
        {
            cac_descricao = descricaoCampoAdicional;
        }

        public void SetCac_tipoCampo(int tipoCampo)
        {
            Guard.ValidarValoresEntre(tipoCampo, 1, 6, "O tipo deve estar entre 1 à 6!");
            cac_tipocampo = tipoCampo;
        }

        public void SetCac_opcoesSelect(string opcoesSelect)
        {
            cac_opcoesselect = opcoesSelect;
        }

        public void SetCac_numeroCasasDecimais(int? numeroCasasDecimais)
        {
            cac_numerocasasdecimais = numeroCasasDecimais;
        }

        public void SetCac_numeroMaximoCaracteres(int? numeroMaximoCaracteres)
        {
            cac_numeromaximocaracteres = numeroMaximoCaracteres;
        }

        public void SetCac_placeholder(string placeHolder)
        {
            cac_placeholder = placeHolder;
        }

        public void SetCac_valorpadrao(string valorPadrao)
        {
            cac_valorpadrao = valorPadrao;
        }

        public void SetCac_model(string nome)
        {
            // Applies RetornaLetras, then RemoverAcentos, then RetornaLetras again to that result,
            // and lower-cases the outcome with ToLower(), which uses the current culture's casing
            // rules.
            cac_model = TextoHelper.RetornaLetras(TextoHelper.RemoverAcentos(TextoHelper.RetornaLetras(nome))).ToLower();
        }

        #endregion Set Property
    }
}
