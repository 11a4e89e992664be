/*
 * Defines one custom form element for a company: entity type, order, element name and type, grid
 * row and column, label, placeholder, a required flag with its message, and an options text. The
 * constructor hands each argument to its Set method in a fixed order, and seven of them pass a
 * Guard check first: the company id, entity type, row, column, label, element type and element
 * name. Order, placeholder, required message, required flag and options are stored unchecked, so a
 * null or zero is kept as given.
 */
#region Usings

using System.Runtime.Serialization;
using MelbeTro.Helpers;

#endregion

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class CamposPersonalizados : EntidadeSincro
    {
        #region Public Properties
        [DataMember]
		public long cap_id { get; set; }

        [DataMember]
        public int emp_id { get; private set; }

		[DataMember]
		public int cap_tipoentidade { get; private set; }

		[DataMember]
		public int cap_ordem { get; private set; }

		[DataMember]
		public string cap_nomeelemento  { get; private set; }

		/// <summary>
		/// Must be above zero according to its setter's guard, unlike the CampoAdicional layout
		/// classes, whose row defaults to 0.
		/// </summary>
		[DataMember]
		public int cap_linha  { get; private set; }

		[DataMember]
		public int cap_coluna  { get; private set; }

		[DataMember]
		public string cap_label  { get; private set; }

		[DataMember]
		public string cap_placeholder  { get; private set; }

		[DataMember]
		public string cap_mensagemobrigatorio  { get; private set; }

		[DataMember]
		public string cap_tipoelemento  { get; private set; }

		/// <summary>
		/// No check ties this flag to cap_mensagemobrigatorio, so a required element may carry a
		/// null message.
		/// </summary>
		[DataMember]
		public bool cap_obrigatorio  { get; private set; }

		[DataMember]
		public string cap_options { get; private set; }

        #endregion Public Properties

        #region Metodos Virtuais
        public virtual Empresa Empresa { get; set; }

        #endregion Metodos Virtuais

        #region Constructors

        /// <summary>
        /// Builds an instance without any of the guards, so every column keeps its default until
        /// set.
        /// </summary>
        protected CamposPersonalizados() { }

        public CamposPersonalizados(int empresaId, int tipoEntidade , int ordem , string nomeElemento , int linha , int coluna , string label , string placeholder , string msgObrigatorio , string tipoElemento , bool obrigatorio , string options)
        {
            SetEmp_emp_id(empresaId);
			SetCap_tipoEntidade(tipoEntidade);
			SetCap_ordem(ordem);
			SetCap_nomeElemento(nomeElemento);
			SetCap_linha(linha);
			SetCap_coluna(coluna);
			SetCap_label(label);
			SetCap_placeholder(placeholder);
			SetCap_msgObrigatorio(msgObrigatorio);
			SetCap_tipoElemento(tipoElemento);
			SetCap_obrigatorio(obrigatorio);
			SetCap_options(options);
        }

        #endregion Constructors

        #region Set Propertys

        /// <summary>
        /// The relatorioId parameter is the value stored as emp_id, and it is checked with the id
        /// guard before assignment.
        /// </summary>
        public void SetEmp_emp_id(int relatorioId)
        {
            Guard.ParaIdValido(relatorioId, "O ID da Empresa é inválido!");

            emp_id = relatorioId;
        }

		/// <summary>
		/// Ordem accepts any int, including zero, negatives and values repeated across elements.
		/// </summary>
		public void SetCap_ordem(int ordem)
		{
			cap_ordem = ordem;
		}

		/// <summary>
		/// Checked with the positive-and-above-zero guard rather than the id guard, so 0 falls
		/// outside what the guard's message allows.
		/// </summary>
		public void SetCap_tipoEntidade(int tipoEntidade)
		{
			Guard.ParaValorPositivoMaiorZero(tipoEntidade, "O campo tipoEntidade do relatorio deve ser informado e maior que ZERO!");
			cap_tipoentidade = tipoEntidade;
		}

		public void SetCap_linha(int linha)
		{
			Guard.ParaValorPositivoMaiorZero(linha, "O campo linha do relatório deve ser informado e maior que ZERO!");
			cap_linha = linha;
		}

		public void SetCap_coluna(int coluna)
		{
			Guard.ParaValorPositivoMaiorZero(coluna, "O campo coluna do relatório deve ser informado e maior que ZERO!");
			cap_coluna = coluna;
		}

		public void SetCap_label(string label)
		{
			Guard.ParaNullOuEmBranco(label, "O campo label do relatório deve ser informado!");
			cap_label = label;
		}

		public void SetCap_placeholder(string placeholder)
		{
			cap_placeholder = placeholder;
		}

		public void SetCap_obrigatorio(bool obrigatorio)
		{
			cap_obrigatorio = obrigatorio;
		}

		public void SetCap_tipoElemento(string tipoElemento)
		{
			Guard.ParaNullOuEmBranco(tipoElemento, "O campo tipoElemento do relatório deve ser informado!");
			cap_tipoelemento = tipoElemento;
		}

		public void SetCap_msgObrigatorio(string msgObrigatorio)
		{
			cap_mensagemobrigatorio = msgObrigatorio;
		}

		public void SetCap_options(string options)
		{
			cap_options = options;
		}

		public void SetCap_nomeElemento(string nomeElemento)
		{
			Guard.ParaNullOuEmBranco(nomeElemento, "O campo nomeElemento do relatório deve ser informado!");
			cap_nomeelemento = nomeElemento;
		}
		#endregion
	}
}
