using MelbeTro.Helpers;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    /// <summary>
    /// Parametros dos relatórios.
    /// </summary>
    [DataContract]
    public class RelatorioParametroJasper
    {
        #region Propriedades

        /// <summary>
        /// ID Gerado Automaticamente.
        /// </summary>

        [DataMember]
        public int rpj_id { get; set; }

        /// <summary>
        /// Armazena o ID do relatorio no banco de dados.
        /// </summary>

        [DataMember]
        public int rel_id { get; private set; }

        /// <summary>
        /// Nome que o elemento body sera exibido no componente vuejs.
        /// </summary>
        [DataMember]
        public string rpj_nomeelemento { get; private set; }

        /// <summary>
        /// Propriedade que retorna a qual linha o campo deverá ficar armazenado, resumindo mais a posição do campo.
        /// </summary>

        [DataMember]
        public int rpj_linha { get; private set; }

        /// <summary>
        /// Propriedade que retorna a qual coluna o campo deverá ficar armazenado, resumindo mais a posição do campo.
        /// </summary>

        [DataMember]
        public int rpj_coluna { get; private set; }

        /// <summary>
        /// Propriedade que armazena o nome do campo que aparercerá na tela, exemplo Data Inicio.
        /// </summary>

        [DataMember]
        public string rpj_label { get; private set; }

        /// <summary>
        /// Texto que ficará por padrão no campo, se tiver no campo que a pessoa tenha que digitar -
        /// o campo só ira interpretrar o placeHolder como o texto da Label.
        /// </summary>

        [DataMember]
        public string rpj_placeholder { get; private set; }

        /// <summary>
        /// A mensagem que vai aparecer em baixo do campo se ele estiver obrigatorio (deverá ser true) e não tiver preenchido.
        /// </summary>

        [DataMember]
        public string rpj_mensagemobrigatorio { get; private set; }

        /// <summary>
        /// O tipo do elemento que vai aparecer na tela, será informado com o nome do elemento no vuejs exemplo:
        /// "elt_calendario".
        /// </summary>

        [DataMember]
        public string rpj_tipoelemento { get; private set; }

        /// <summary>
        /// Informa se o elemento atual deverá ser obrigatorio ou não.
        /// </summary>

        [DataMember]
        public bool rpj_obrigatorio { get; private set; }

        /// <summary>
        /// Usado para o elemento que tem que usar multiplas opções ex: "elt_componentes" são carregadas as opções
        /// dos componentes do produto.
        /// </summary>

        [DataMember]
        public string rpj_options { get; private set; }

        /// <summary>
        /// Ordem da exibição dos campos na tela.
        /// </summary>

        [DataMember]
        public int rpj_ordem { get; private set; }

        #endregion

        #region Referências

        public virtual RelatorioJasper RelatorioJasper { get; set; }

        #endregion

        #region Construtores

        protected RelatorioParametroJasper()
        {
            /* Construtor padrão usado pelo Entity Framework */
        }

        /// <summary>
        /// Constructor order follows the argument list. Required parts are the report id, line,
        /// column, label, element type and element name; placeholder, message, options and order
        /// are stored as given.
        /// </summary>
        public RelatorioParametroJasper(int relatorioId, int linha, int coluna, string label, string placeholder,
            string msgObrigatorio, string tipoElemento, bool obrigatorio, string options, string nomeElemento, int ordem)
        {
            SetRel_rel_id(relatorioId);
            SetRpj_linha(linha);
            SetRpj_coluna(coluna);
            SetRpj_label(label);
            SetRpj_placeholder(placeholder);
            SetRpj_msgObrigatorio(msgObrigatorio);
            SetRpj_tipoElemento(tipoElemento);
            SetRpj_obrigatorio(obrigatorio);
            SetRpj_options(options);
            SetRpj_nomeElemento(nomeElemento);
            SetRpj_ordem(ordem);
        }

        #endregion

        #region Métodos

        public void SetRel_rel_id(int relatorioId)
        {
            Guard.ParaIdValido(relatorioId, "O ID relatorio invalido!");
            rel_id = relatorioId;
        }

        /// <summary>
        /// Line and column are cast to long for Guard.ParaValorPositivoMaiorZero, which is named
        /// for values greater than zero. A 0 is therefore meant to be refused, per the message.
        /// </summary>
        public void SetRpj_linha(int linha)
        {
            Guard.ParaValorPositivoMaiorZero(linha, "O campo linha do relatorio deve ser informado e maior que ZERO!");
            rpj_linha = linha;
        }

        public void SetRpj_coluna(int coluna)
        {
            Guard.ParaValorPositivoMaiorZero(coluna, "O campo coluna do relatorio deve ser informado e maior que ZERO!");
            rpj_coluna = coluna;
        }

        /// <summary>
        /// The label is required, while the placeholder may be null.
        /// </summary>
        public void SetRpj_label(string label)
        {
            Guard.ParaNullOuEmBranco(label, "O campo label do relatorio deve ser informado!");
            rpj_label = label;
        }

        public void SetRpj_placeholder(string placeholder)
        {
            rpj_placeholder = placeholder;
        }

        public void SetRpj_obrigatorio(bool obrigatorio)
        {
            rpj_obrigatorio = obrigatorio;
        }

        public void SetRpj_tipoElemento(string tipoElemento)
        {
            Guard.ParaNullOuEmBranco(tipoElemento, "O campo tipoElemento do relatorio deve ser informado!");
            rpj_tipoelemento = tipoElemento;
        }

        /// <summary>
        /// The required-message is stored even when rpj_obrigatorio is false. It is not checked
        /// against the mandatory flag.
        /// </summary>
        public void SetRpj_msgObrigatorio(string msgObrigatorio)
        {
            rpj_mensagemobrigatorio = msgObrigatorio;
        }

        public void SetRpj_options(string options)
        {
            rpj_options = options;
        }

        public void SetRpj_nomeElemento(string nomeElemento)
        {
            Guard.ParaNullOuEmBranco(nomeElemento, "O campo nomeElemento do relatório deve ser informado!");
            rpj_nomeelemento = nomeElemento;
        }

        /// <summary>
        /// The display order has no check, so zero, negative and duplicate values are all stored.
        /// </summary>
        public void SetRpj_ordem(int ordem)
        {
            rpj_ordem = ordem;
        }

        #endregion
    }
}
