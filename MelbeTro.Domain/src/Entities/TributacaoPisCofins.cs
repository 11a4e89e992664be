/*
 * Holds a PIS/COFINS tax class for one company. It stores output and PF/PJ entry CST codes, the
 * matching rate and base-reduction percentages, an optional revenue nature id and an active flag.
 * The public constructor passes each argument through its Set method. Several setters check a
 * percentage or id only when the CST stored earlier falls in a listed set of codes, so CSTs must
 * be set before the values that depend on them. A null value passes every such check and is stored
 * as given.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using MelbeTro.Helpers;

namespace MelbeTro.Domain.Entities
{
	/// <summary>
	/// Only members marked [DataMember] take part in data-contract serialization, so the navigation
	/// properties below are left out of it.
	/// </summary>
	[DataContract]
	public class TributacaoPisCofins : EntidadeSincro
	{
		#region Propriedades

		/// <summary>
		/// pis_id has a public setter and no constructor argument, unlike the private-setter fields
		/// that follow.
		/// </summary>
		[DataMember]
		public long pis_id { get; set; }

		[DataMember]
		public int emp_id { get; private set; }

		[DataMember]
		public string cpc_saidacstpis { get; private set; }

		[DataMember]
		public string cpc_entradacstpispf { get; private set; }

		[DataMember]
		public string cpc_entradacstpispj { get; private set; }

		[DataMember]
		public string cpc_saidacstcofins { get; private set; }

		[DataMember]
		public string cpc_entradacstcofinspf { get; private set; }

		[DataMember]
		public string cpc_entradacstcofinspj { get; private set; }

		/// <summary>
		/// Optional; SetNat_Id checks it only when the output PIS CST is one of 04, 06, 07, 08 or
		/// 09.
		/// </summary>
		[DataMember]
		public int? nat_id { get; private set; }

		[DataMember]
		public string pis_descricao { get; private set; }

		/// <summary>
		/// Rate fields are checked by their setters against the CST held when the setter runs. The
		/// base-reduction (percredbc) fields beside them are stored with no check at all.
		/// </summary>
		[DataMember]
		public decimal? pis_saidapercpis { get; private set; }

		[DataMember]
		public decimal? pis_saidapercredbcpis { get; private set; }

		[DataMember]
		public decimal? pis_saidaperccofins { get; private set; }

		[DataMember]
		public decimal? pis_saidapercredbccofins { get; private set; }

		[DataMember]
		public decimal? pis_entradapercpispf { get; private set; }

		[DataMember]
		public decimal? pis_entradapercredbcpispf { get; private set; }

		[DataMember]
		public decimal? pis_entradapercpispj { get; private set; }

		[DataMember]
		public decimal? pis_entradapercredbcpispj { get; private set; }

		[DataMember]
		public decimal? pis_entradaperccofinspf { get; private set; }

		[DataMember]
		public decimal? pis_entradapercredbccofinspf { get; private set; }

		[DataMember]
		public decimal? pis_entradaperccofinspj { get; private set; }

		[DataMember]
		public decimal? pis_entradapercredbccofinspj { get; private set; }

		[DataMember]
		public bool pis_ativo { get; private set; }

		/// <summary>
		/// codigo_integracao, pis_infoadicional and pis_calcularst have public setters and no
		/// constructor argument, so they stay null until assigned.
		/// </summary>
		[DataMember]
		public string codigo_integracao { get; set; }

		[DataMember]
		public string pis_infoadicional { get; set; }

		[DataMember]
		public bool? pis_calcularst { get; set; }
		
		#endregion

		#region Propriedades de Navegacao

		public virtual Empresa Empresa { get; set; }
		public virtual NaturezaReceitaEfd NaturezaReceitaEfd { get; set; }
		public virtual ICollection<Produto> Produtos { get; set; }
        public virtual ICollection<NotaFiscalItem> NotaFiscalItens { get; set; }
        public virtual ICollection<OperacaoFiscal> OperacoesFiscais { get; set; }

        #endregion

        #region Construtores

        /// <summary>
        /// Leaves every field at its default and runs none of the Guard checks; only the public
        /// constructor goes through the setters.
        /// </summary>
        protected TributacaoPisCofins() { }

		/// <summary>
		/// All CST setters run before the percentage setters because the rate setters switch on the
		/// CST already stored. Called earlier, they would see a null CST, match no case and skip
		/// their check.
		/// </summary>
		public TributacaoPisCofins(int idEmpresa, int? idNaturezaReceita, string descricao, string cstsaidapis, string cstentradapispf, string cstentradapispj, string cstsaidacofins,
								   string cstentradacofinspf, string cstentradacofinspj, decimal? percentualPISSaida, decimal? percentualReducaoBCPISSaida, decimal? percentualCOFINSSaida,
								   decimal? percentualReducaoCOFINSSaida, decimal? percentualPISPessoaFisicaEntrada, decimal? percentualReducaoBCPISPessoaFisicaEntrada, decimal? percentualPISPessoaJuridicaEntrada,
								   decimal? percentualReducaoBCPISPessoaJuridicaEntrada, decimal? percentualCOFINSPessoaFisicaEntrada, decimal? percentualReducaoBCCOFINSPessoaFisicaEntrada, decimal? percentualCOFINSPessoaJuridicaEntrada,
								   decimal? percentualReducaoBCCOFINSPessoaJuridicaEntrada, bool ativoInativo)
		{
			SetEmp_Id(idEmpresa);
			SetPis_Descricao(descricao);
			SetCpc_SaidaCstPis(cstsaidapis);
			// SetNat_Id switches on cpc_saidacstpis, so it runs after the output PIS CST is set.
			SetNat_Id(idNaturezaReceita);
			SetCpc_EntradaCstPisPF(cstentradapispf);
			SetCpc_EntradaCstPisPJ(cstentradapispj);
			SetCpc_SaidaCstCofins(cstsaidacofins);
			SetCpc_EntradaCstCofinsPF(cstentradacofinspf);
			SetCpc_EntradaCstCofinsPJ(cstentradacofinspj);
			SetPis_SaidaPercPis(percentualPISSaida);
			SetPis_SaidaPercRedBCPis(percentualReducaoBCPISSaida);
			SetPis_SaidaPercCofins(percentualCOFINSSaida);
			SetPis_SaidaPercRedBCCofins(percentualReducaoCOFINSSaida);
			SetPis_EntradaPercPisPF(percentualPISPessoaFisicaEntrada);
			SetPis_EntradaPercRedBCPisPF(percentualReducaoBCPISPessoaFisicaEntrada);
			SetPis_EntradaPercPisPJ(percentualPISPessoaJuridicaEntrada);
			SetPis_EntradaPercRedBCPisPJ(percentualReducaoBCPISPessoaJuridicaEntrada);
			SetPis_EntradaPercCofinsPF(percentualCOFINSPessoaFisicaEntrada);
			SetPis_EntradaPercRedBCCofinsPF(percentualReducaoBCCOFINSPessoaFisicaEntrada);
			SetPis_EntradaPercCofinsPJ(percentualCOFINSPessoaJuridicaEntrada);
			SetPis_EntrdaPercRedBCCofinsPJ(percentualReducaoBCCOFINSPessoaJuridicaEntrada);
			SetPis_Ativo(ativoInativo);
		}

		#endregion

		#region Métodos Set

		public void SetEmp_Id(int idEmpresa)
        {
			Guard.ParaIdValido(idEmpresa, "O código da empresa não foi informado!");

			this.emp_id = idEmpresa;
        }

		/// <summary>
		/// For output PIS CST 04, 06, 07, 08 or 09, a supplied id goes through Guard.ParaIdValido.
		/// Null is accepted under every CST, and under any other CST the id is stored unchecked.
		/// </summary>
		public void SetNat_Id(int? idNaturezaReceita)
        {
			// Example: CST "06" with id 12 is checked, while CST "01" with id 12, or CST "06" with
			// null, is stored with no check.
			switch (cpc_saidacstpis)
			{
				case "04":
				case "06":
				case "07":
				case "08":
				case "09":

					if (idNaturezaReceita != null)
						Guard.ParaIdValido((int)idNaturezaReceita, "O código da natureza da receita não foi informado!");
					break;
			}

			this.nat_id = idNaturezaReceita;
		}

		public void SetPis_Descricao(string descricao)
        {
			Guard.ParaNullOuEmBranco(descricao, "A descrição do cadastro da classe de PIS/COFINS não foi informada!");

			this.pis_descricao = descricao;
		}

		/// <summary>
		/// The output PIS CST gates SetNat_Id and SetPis_SaidaPercPis. Changing it later leaves
		/// nat_id and pis_saidapercpis as they were, without checking them again.
		/// </summary>
		public void SetCpc_SaidaCstPis(string cstsaidapis)
        {
			Guard.ParaNullOuEmBranco(cstsaidapis, "O CST PIS referente as saídas não foi informado!");

			this.cpc_saidacstpis = cstsaidapis;
		}

		/// <summary>
		/// Entry CSTs are stored with no check, so null or blank is accepted. A code outside the
		/// 50-56 and 60-66 list turns off the rate check in the matching entry setter.
		/// </summary>
		public void SetCpc_EntradaCstPisPF(string cstentradapispf)
		{
			this.cpc_entradacstpispf = cstentradapispf;
		}

		public void SetCpc_EntradaCstPisPJ(string cstentradapispj)
		{
			this.cpc_entradacstpispj = cstentradapispj;
		}

		/// <summary>
		/// The output COFINS CST gates SetPis_SaidaPercCofins in the same way that the output PIS
		/// CST gates the PIS rate.
		/// </summary>
		public void SetCpc_SaidaCstCofins(string cstsaidacofins)
		{
			Guard.ParaNullOuEmBranco(cstsaidacofins, "O CST COFINS referente as saídas não foi informado!");

			this.cpc_saidacstcofins = cstsaidacofins;
		}

		public void SetCpc_EntradaCstCofinsPF(string cstentradacofinspf)
		{
			this.cpc_entradacstcofinspf = cstentradacofinspf;
		}

		public void SetCpc_EntradaCstCofinsPJ(string cstentradacofinspj)
		{
			this.cpc_entradacstcofinspj = cstentradacofinspj;
		}

		/// <summary>
		/// For output PIS CST 01, 02 or 03, a supplied rate goes through Guard.ParaValorValido. For
		/// example, CST "01" with 1.65 is checked, while CST "49" with 1.65, or CST "01" with null,
		/// is stored as is.
		/// </summary>
		public void SetPis_SaidaPercPis(decimal? percentualPISSaida)
        {
			switch (cpc_saidacstpis)
			{
				case "01":
				case "02":
				case "03":

					if (percentualPISSaida != null)
						Guard.ParaValorValido((decimal)percentualPISSaida, "O percentual tributado do PIS referente as saídas não foi informado!");
					break;
			}

			this.pis_saidapercpis = percentualPISSaida;
		}

		/// <summary>
		/// Base-reduction percentages get no range or CST check.
		/// </summary>
		public void SetPis_SaidaPercRedBCPis(decimal? percentualReducaoBCPISSaida)
		{
			this.pis_saidapercredbcpis = percentualReducaoBCPISSaida;
		}

		/// <summary>
		/// Same rule as the PIS output rate, keyed on cpc_saidacstcofins instead of
		/// cpc_saidacstpis.
		/// </summary>
		public void SetPis_SaidaPercCofins(decimal? percentualCOFINSSaida)
		{
			switch (cpc_saidacstcofins)
			{
				case "01":
				case "02":
				case "03":

					if (percentualCOFINSSaida != null)
						Guard.ParaValorValido((decimal)percentualCOFINSSaida, "O percentual tributado do COFINS referente as saídas não foi informado!");

					break;
			}

			this.pis_saidaperccofins = percentualCOFINSSaida;
		}

		public void SetPis_SaidaPercRedBCCofins(decimal? percentualReducaoCOFINSSaida)
		{
			this.pis_saidapercredbccofins = percentualReducaoCOFINSSaida;
		}

		/// <summary>
		/// The fourteen entry CSTs 50-56 and 60-66, listed in pairs, enable the check on a non-null
		/// rate. The same list is repeated in the PJ and both COFINS entry setters, so any change
		/// to it must be made in all four.
		/// </summary>
		public void SetPis_EntradaPercPisPF(decimal? percentualPISPessoaFisicaEntrada)
		{
			switch (cpc_entradacstpispf)
			{
				case "50":
				case "60":
				case "51":
				case "61":
				case "52":
				case "62":
				case "53":
				case "63":
				case "54":
				case "64":
				case "55":
				case "65":
				case "56":
				case "66":

					if (percentualPISPessoaFisicaEntrada != null)
						Guard.ParaValorValido((decimal)percentualPISPessoaFisicaEntrada, "O percentual do PIS entrada para pessoa física não foi informado!");

					break;
			}

			this.pis_entradapercpispf = percentualPISPessoaFisicaEntrada;
		}

		public void SetPis_EntradaPercRedBCPisPF(decimal? percentualReducaoBCPISPessoaFisicaEntrada)
		{
			this.pis_entradapercredbcpispf = percentualReducaoBCPISPessoaFisicaEntrada;
		}

		/// <summary>
		/// Keyed on cpc_entradacstpispj: CST "52" with 0.65 is checked, while CST "70" with 0.65 is
		/// stored without a check.
		/// </summary>
		public void SetPis_EntradaPercPisPJ(decimal? percentualPISPessoaJuridicaEntrada)
		{
			switch (cpc_entradacstpispj)
			{
				case "50":
				case "60":
				case "51":
				case "61":
				case "52":
				case "62":
				case "53":
				case "63":
				case "54":
				case "64":
				case "55":
				case "65":
				case "56":
				case "66":

					if (percentualPISPessoaJuridicaEntrada != null)
						Guard.ParaValorValido((decimal)percentualPISPessoaJuridicaEntrada, "O  percentual do PIS referente entradas de pessoa jurídica não foi informado!");

					break;
			}

			this.pis_entradapercpispj = percentualPISPessoaJuridicaEntrada;
		}

		public void SetPis_EntradaPercRedBCPisPJ(decimal? percentualReducaoBCPISPessoaJuridicaEntrada)
		{
			this.pis_entradapercredbcpispj = percentualReducaoBCPISPessoaJuridicaEntrada;
		}

		/// <summary>
		/// Keyed on cpc_entradacstcofinspf, with the same fourteen-code list as the PIS entry
		/// setters.
		/// </summary>
		public void SetPis_EntradaPercCofinsPF(decimal? percentualCOFINSPessoaFisicaEntrada)
		{
			switch (cpc_entradacstcofinspf)
			{
				case "50":
				case "60":
				case "51":
				case "61":
				case "52":
				case "62":
				case "53":
				case "63":
				case "54":
				case "64":
				case "55":
				case "65":
				case "56":
				case "66":

					if (percentualCOFINSPessoaFisicaEntrada != null)
						Guard.ParaValorValido((decimal)percentualCOFINSPessoaFisicaEntrada, "O percentual de COFINS referente entradas de pessoa física não foi informado!");
					break;
			}

			this.pis_entradaperccofinspf = percentualCOFINSPessoaFisicaEntrada;
		}

		public void SetPis_EntradaPercRedBCCofinsPF(decimal? percentualReducaoBCCOFINSPessoaFisicaEntrada)
		{
			this.pis_entradapercredbccofinspf = percentualReducaoBCCOFINSPessoaFisicaEntrada;
		}

		/// <summary>
		/// Keyed on cpc_entradacstcofinspj; null rates and codes outside the list are stored
		/// unchecked.
		/// </summary>
		public void SetPis_EntradaPercCofinsPJ(decimal? percentualCOFINSPessoaJuridicaEntrada)
		{
			switch (cpc_entradacstcofinspj)
			{
				case "50":
				case "60":
				case "51":
				case "61":
				case "52":
				case "62":
				case "53":
				case "63":
				case "54":
				case "64":
				case "55":
				case "65":
				case "56":
				case "66":

					if (percentualCOFINSPessoaJuridicaEntrada != null)
						Guard.ParaValorValido((decimal)percentualCOFINSPessoaJuridicaEntrada, "O percentual da COFINS referente entradas de pessoa jurídica não foi informado!");

					break;
			}

			this.pis_entradaperccofinspj = percentualCOFINSPessoaJuridicaEntrada;
		}

		public void SetPis_EntrdaPercRedBCCofinsPJ(decimal? percentualReducaoBCCOFINSPessoaJuridicaEntrada)
		{
			this.pis_entradapercredbccofinspj = percentualReducaoBCCOFINSPessoaJuridicaEntrada;
		}

		public void SetPis_Ativo(bool ativoInativo)
		{
			this.pis_ativo = ativoInativo;
		}
		#endregion
	}
}
