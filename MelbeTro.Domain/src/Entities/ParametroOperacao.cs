/*
 * Describes a parameter of a TipoOperacao: a description, optional explanatory text and a
 * field-type code, with collections for its stored values and fiscal configurations. The
 * constructor checks the type id, the description and the field type through Helpers.Guard, and
 * leaves the text unchecked.
 */
using System;
using System.Runtime.Serialization;
using System.Collections.Generic;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class ParametroOperacao
    {
        /// <summary>
        /// The key is a string with a public setter, and the constructor does not assign it, so
        /// callers set pop_id themselves.
        /// </summary>
        [DataMember]
        public string pop_id { get; set; }
        [DataMember]
        public Int32 tip_id { get; private set; }
        [DataMember]
        public string pop_descricao { get; private set; }
        [DataMember]
        public string pop_textoexplicativo { get; private set; }
        [DataMember]
        public Int32 pop_tipocampo { get; private set; }

        public virtual TipoOperacao TipoOperacao { get; set; }
        public virtual ICollection<ValorParametroOperacao> ValoresParametrosOperacoes { get; set; }
        public virtual ICollection<OperacaoFiscalConf> OperacoesFiscaisConf { get; set; }

        #region Construtores

        protected ParametroOperacao() { }

        public ParametroOperacao(Int32 idTipoOperacao, string descricao, string textoExplicativo, Int32 tipoCampo)
        {
            this.SetTip_id(idTipoOperacao);
            this.SetPop_descricao(descricao);
            this.SetPop_textoExplicativo(textoExplicativo);
            this.SetPop_tipoCampo(tipoCampo);
        }
        #endregion

        #region Métodos

        public void SetTip_id(Int32 idTipoOperacao)
        {
            Helpers.Guard.ParaIdValido(idTipoOperacao, "O código do tipo de operação é inválido!");
            this.tip_id = idTipoOperacao;
        }
        public void SetPop_descricao(string descricao)
        {
            Helpers.Guard.ParaNullOuEmBranco(descricao, "A descrição deve ser informada!");
            this.pop_descricao = descricao;
        }
        /// <summary>
        /// Null or blank text is stored as given.
        /// </summary>
        public void SetPop_textoExplicativo(string textoExplicativo)
        {
            this.pop_textoexplicativo = textoExplicativo;
        }
        public void SetPop_tipoCampo(Int32 tipoCampo)
        {
            // Per the guard's message, only 0, 1 and 2 are accepted, so a tipoCampo of 3 or -1 is
            // rejected.
            Helpers.Guard.ValidarValoresEntre(tipoCampo, 0, 2, "O tipo de campo deve ser 0,1 ou 2!");
            this.pop_tipocampo = tipoCampo;
        }

        #endregion

    }
}
