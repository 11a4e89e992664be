using Microsoft.CSharp;
using System;
using System.Collections.Generic;

namespace MelbeTro.Domain.ValueObjects
{
	/// <summary>
	/// Value object pairing a state tax registration number with its state code. The constructor
	/// rejects any number that fails the check-digit rule of its state, so a built instance holds a
	/// number the formatter can slice.
	/// </summary>
	public class InscricaoEstadual
	{
		/// <summary>
		/// Define o Número de Inscrição Estadual
		/// </summary>
		public String NumeroInscricaoEstadual { get; private set; }
		/// <summary>
		/// Define a UF da Inscrição Estadual
		/// </summary>
		public String UfEstado { get; private set; }

		/// <summary>
		/// Construtor protegido apenas utilizado pelo Framework para Inicialização na Classe.
		/// </summary>
		protected InscricaoEstadual() { }

		/// <summary>
		/// A null or empty number skips every check and is stored as given. A number that reduces
		/// to the letters "ISENTO" also skips the check-digit rules. Any other value must pass the
		/// rule of a known state code, or an Exception is thrown. The state code must not be null
		/// when a number is given, because ToUpper is called on it.
		/// </summary>
		public InscricaoEstadual(string numeroInscricaoEstadual, string ufEstado)
		{
			// Verifica se é vazio
			if (!String.IsNullOrEmpty(numeroInscricaoEstadual))
			{
				Helpers.Guard.ParaNullOuEmBrancoMensagemPadrao(numeroInscricaoEstadual, "NumeroInscricaoEstadual");

				// Verifica se é Isento
				if (!InscricaoEstadualIsento(numeroInscricaoEstadual))
				{
					// Valida o número da inscrição estadual
					switch (ufEstado.ToUpper())
					{
						// Each case calls the static validator of its state and turns a false
						// result into an Exception whose message names the state. Keep the case
						// label and the validator in step when adding a state.
						case "RS": // Rio Grande do Sul
							if (!ValidarInscricaoEstadualRS(numeroInscricaoEstadual))
							{
								throw new Exception("A Inscrição estadual para o Rio Grande do Sul é inválida!");
							}
							break;
						case "SC": // Santa Catarina
							if (!ValidarInscricaoEstadualSC(numeroInscricaoEstadual))
							{
								throw new Exception("A Inscrição estadual para Santa Catarina é inválida!");
							}
							break;
						case "PR": // Paraná
							if (!ValidarInscricaoEstadualPR(numeroInscricaoEstadual))
							{
								throw new Exception("A Inscrição estadual para o Paraná é inválida!");
							}
							break;
						case "SP": // São Paulo
							if (!ValidarInscricaoEstadualSP(numeroInscricaoEstadual))
							{
								throw new Exception("A Inscrição estadual para São Paulo é inválida!");
							}
							break;
						case "MG": // Minas Gerais
							if (!ValidarInscricaoEstadualMG(numeroInscricaoEstadual))
							{
								throw new Exception("A Inscrição estadual para Minas Gerais é inválida!");
							}
							break;
						case "RJ": // Rio de Janeiro
							if (!ValidarInscricaoEstadualRJ(numeroInscricaoEstadual))
							{
								throw new Exception("A Inscrição estadual para o Rio de Janeiro é inválida!");
							}
							break;
						case "ES": // Espírito Santo
							if (!ValidarInscricaoEstadualES(numeroInscricaoEstadual))
							{
								throw new Exception("A Inscrição estadual para o Espírito Santo é inválida!");
							}
							break;
						case "BA": // Bahia
							if (!ValidarInscricaoEstadualBA(numeroInscricaoEstadual))
							{
								throw new Exception("A Inscrição estadual para a Bahia é inválida!");
							}
							break;
						case "SE": // Sergipe
							if (!ValidarInscricaoEstadualSE(numeroInscricaoEstadual))
							{
								throw new Exception("A Inscrição estadual para Sergipe é inválida!");
							}
							break;
						case "AL": // Alagoas
							if (!ValidarInscricaoEstadualAL(numeroInscricaoEstadual))
							{
								throw new Exception("A Inscrição estadual para Alagoas é inválida!");
							}
							break;
						case "PE": // Pernambuco
							if (!ValidarInscricaoEstadualPE(numeroInscricaoEstadual))
							{
								throw new Exception("A Inscrição estadual para Pernambuco é inválida!");
							}
							break;
						case "PB": // Paraíba
							if (!ValidarInscricaoEstadualPB(numeroInscricaoEstadual))
							{
								throw new Exception("A Inscrição estadual para Paraíba é inválida!");
							}
							break;
						case "RN": // Rio Grande do Norte
							if (!ValidarInscricaoEstadualRN(numeroInscricaoEstadual))
							{
								throw new Exception("A Inscrição estadual para o Rio Grande do Norte é inválida!");
							}
							break;
						case "PI": // Piauí
							if (!ValidarInscricaoEstadualPI(numeroInscricaoEstadual))
							{
								throw new Exception("A Inscrição estadual para o Piauí é inválida!");
							}
							break;
						case "MA": // Maranhão
							if (!ValidarInscricaoEstadualMA(numeroInscricaoEstadual))
							{
								throw new Exception("A Inscrição estadual para o Maranhão é inválida!");
							}
							break;
						case "CE": // Ceará
							if (!ValidarInscricaoEstadualCE(numeroInscricaoEstadual))
							{
								throw new Exception("A Inscrição estadual para o Ceará é inválida!");
							}
							break;
						case "GO": // Goiás
							if (!ValidarInscricaoEstadualGO(numeroInscricaoEstadual))
							{
								throw new Exception("A Inscrição estadual para Goiás é inválida!");
							}
							break;
						case "TO": // Tocantins
							if (!ValidarInscricaoEstadualTO(numeroInscricaoEstadual))
							{
								throw new Exception("A Inscrição estadual para Tocantins é inválida!");
							}
							break;
						case "MT": // Mato Grosso
							if (!ValidarInscricaoEstadualMT(numeroInscricaoEstadual))
							{
								throw new Exception("A Inscrição estadual para o Mato Grosso é inválida!");
							}
							break;
						case "MS": // Mato Grosso do Sul
							if (!ValidarInscricaoEstadualMS(numeroInscricaoEstadual))
							{
								throw new Exception("A Inscrição estadual para o Mato Grosso do Sul é inválida!");
							}
							break;
						case "DF": // Distrito Federal
							if (!ValidarInscricaoEstadualDF(numeroInscricaoEstadual))
							{
								throw new Exception("A Inscrição estadual para o Distrito Federal é inválida!");
							}
							break;
						case "AM": // Amazonas
							if (!ValidarInscricaoEstadualAM(numeroInscricaoEstadual))
							{
								throw new Exception("A Inscrição estadual para Amazonas é inválida!");
							}
							break;
						case "AC": // Acre
							if (!ValidarInscricaoEstadualAC(numeroInscricaoEstadual))
							{
								throw new Exception("A Inscrição estadual para o Acre é inválida!");
							}
							break;
						case "PA": // Pará
							if (!ValidarInscricaoEstadualPA(numeroInscricaoEstadual))
							{
								throw new Exception("A Inscrição estadual para o Pará é inválida!");
							}
							break;
						case "RO": // Rondônia
							if (!ValidarInscricaoEstadualRO(numeroInscricaoEstadual))
							{
								throw new Exception("A Inscrição estadual para Rondônia é inválida!");
							}
							break;
						case "RR": // Roraima
							if (!ValidarInscricaoEstadualRR(numeroInscricaoEstadual))
							{
								throw new Exception("A Inscrição estadual para Roraima é inválida!");
							}
							break;
						case "AP": // Amapá
							if (!ValidarInscricaoEstadualAP(numeroInscricaoEstadual))
							{
								throw new Exception("A Inscrição estadual para o Amapá é inválida!");
							}
							break;
						// An unrecognised state code is rejected only when a non-exempt number is
						// present. An empty number with any state code is still accepted.
						default:
							throw new Exception("A Inscrição estadual é inválida!");
					}
				}
			}

			// The stored number keeps only letters and digits. The formatter relies on this,
			// because its Substring offsets count digits and would shift if dots, dashes or
			// slashes remained.
			this.NumeroInscricaoEstadual = Helpers.TextoHelper.RetornaLetrasNumeros(Helpers.TextoHelper.RemoveEspacoInicioFinal(numeroInscricaoEstadual));
			this.UfEstado = ufEstado;
		}

		/// <summary>
		/// Retorna a Inscrição Estadual Formatada.
		/// </summary>
		/// <returns></returns>
		public string getInscricaoEstadualFormatada()
		{
			string inscricaoEstadual = "";

			if (String.IsNullOrEmpty(NumeroInscricaoEstadual) || InscricaoEstadualIsento(NumeroInscricaoEstadual))
			{
				return NumeroInscricaoEstadual;
			}

			switch (UfEstado.ToUpper())
			{
				case "RS": /* Rio Grande do Sul */
					inscricaoEstadual = NumeroInscricaoEstadual.Substring(0, 3) + "/" + NumeroInscricaoEstadual.Substring(3, 7);
					break;
				case "SC": /* Santa Catarina */
					inscricaoEstadual = NumeroInscricaoEstadual.Substring(0, 3) + "." + NumeroInscricaoEstadual.Substring(3, 3) + "." + NumeroInscricaoEstadual.Substring(6, 3);
					break;
				case "PR": /* Paraná */
					inscricaoEstadual = NumeroInscricaoEstadual.Substring(0, 8) + "-" + NumeroInscricaoEstadual.Substring(8, 2);
					break;
				case "SP": /* São Paulo */
					if (!NumeroInscricaoEstadual.Substring(0, 1).ToUpper().Equals("P"))
					{
						inscricaoEstadual = NumeroInscricaoEstadual.Substring(0, 3) + "." + NumeroInscricaoEstadual.Substring(3, 3) + "." + NumeroInscricaoEstadual.Substring(6, 3) + "." + NumeroInscricaoEstadual.Substring(9, 3);
					}
					else
					{
						inscricaoEstadual = NumeroInscricaoEstadual.Substring(0, 1) + "-" + NumeroInscricaoEstadual.Substring(1, 8) + "." + NumeroInscricaoEstadual.Substring(9, 1) + "/" + NumeroInscricaoEstadual.Substring(10, 3);
					}
					break;
				case "MG": /* Minas Gerais */
					string numeroMG = NumeroInscricaoEstadual.PadLeft(13, '0');
					inscricaoEstadual = numeroMG.Substring(0, 3) + "." + numeroMG.Substring(3, 3) + "." + numeroMG.Substring(6, 3) + "/" + numeroMG.Substring(9, 4);
					break;
				case "RJ": /* Rio de Janeiro */
					inscricaoEstadual = NumeroInscricaoEstadual.Substring(0, 2) + "." + NumeroInscricaoEstadual.Substring(2, 3) + "." + NumeroInscricaoEstadual.Substring(5, 2) + "-" + NumeroInscricaoEstadual.Substring(7, 1);
					break;
				case "ES": /* Espírito Santo */
					inscricaoEstadual = NumeroInscricaoEstadual.Substring(0, 3) + "." + NumeroInscricaoEstadual.Substring(3, 3) + "." + NumeroInscricaoEstadual.Substring(6, 2) + "-" + NumeroInscricaoEstadual.Substring(8, 1);
					break;
				case "BA": /* Bahia */
					// Bahia accepts both 8- and 9-digit numbers, so the stored length selects the
					// split: 6-2 for 8 digits, 7-2 for 9.
					if (NumeroInscricaoEstadual.Length != 8)
					{
						inscricaoEstadual = NumeroInscricaoEstadual.Substring(0, 7) + "-" + NumeroInscricaoEstadual.Substring(7, 2);
					}
					else
					{
						inscricaoEstadual = NumeroInscricaoEstadual.Substring(0, 6) + "-" + NumeroInscricaoEstadual.Substring(6, 2);
					}
					break;
				case "SE": /* Sergipe */
					inscricaoEstadual = NumeroInscricaoEstadual.Substring(0, 8) + "-" + NumeroInscricaoEstadual.Substring(8, 1);
					break;
				case "AL": /* Alagoas */
					inscricaoEstadual = NumeroInscricaoEstadual;
					break;
				case "PE": /* Pernambuco */
					if (NumeroInscricaoEstadual.Length != 9)
					{
						inscricaoEstadual = NumeroInscricaoEstadual.Substring(0, 2) + "." + NumeroInscricaoEstadual.Substring(2, 1) + "." + NumeroInscricaoEstadual.Substring(3, 3) + "." + NumeroInscricaoEstadual.Substring(6, 7) + "-" + NumeroInscricaoEstadual.Substring(13, 1);
					}
					else
					{
						inscricaoEstadual = NumeroInscricaoEstadual.Substring(0, 7) + "-" + NumeroInscricaoEstadual.Substring(7, 2);
					}
					break;
				case "PB": /* Paraíba */
					inscricaoEstadual = NumeroInscricaoEstadual.Substring(0, 8) + "-" + NumeroInscricaoEstadual.Substring(8, 1);
					break;
				case "RN": /* Rio Grande do Norte */
					if (NumeroInscricaoEstadual.Length != 9)
					{
						inscricaoEstadual = NumeroInscricaoEstadual.Substring(0, 2) + "." + NumeroInscricaoEstadual.Substring(2, 1) + "." + NumeroInscricaoEstadual.Substring(3, 3) + "." + NumeroInscricaoEstadual.Substring(6, 3) + "-" + NumeroInscricaoEstadual.Substring(9, 1);
					}
					else
					{
						inscricaoEstadual = NumeroInscricaoEstadual.Substring(0, 2) + "." + NumeroInscricaoEstadual.Substring(2, 3) + "." + NumeroInscricaoEstadual.Substring(5, 3) + "-" + NumeroInscricaoEstadual.Substring(8, 1);
					}
					break;
				case "PI": /* Piauí */
					inscricaoEstadual = NumeroInscricaoEstadual;
					break;
				case "MA": /* Maranhão */
					inscricaoEstadual = NumeroInscricaoEstadual;
					break;
				case "CE": /* Ceará */
					inscricaoEstadual = NumeroInscricaoEstadual.Substring(0, 8) + "-" + NumeroInscricaoEstadual.Substring(8, 1);
					break;
				case "GO": /* Goiás */
					inscricaoEstadual = NumeroInscricaoEstadual.Substring(0, 2) + "." + NumeroInscricaoEstadual.Substring(2, 3) + "." + NumeroInscricaoEstadual.Substring(5, 3) + "-" + NumeroInscricaoEstadual.Substring(8, 1);
					break;
				case "TO": /* Tocantins */
					inscricaoEstadual = NumeroInscricaoEstadual;
					break;
				case "MT": /* Mato Grosso */
					string numeroMT = NumeroInscricaoEstadual.PadLeft(11, '0');
					inscricaoEstadual = numeroMT.Substring(0, 10) + "-" + numeroMT.Substring(10, 1);
					break;
				case "MS": /* Mato Grosso do Sul */
					inscricaoEstadual = NumeroInscricaoEstadual;
					break;
				case "DF": /* Distrito Federal */
					inscricaoEstadual = NumeroInscricaoEstadual.Substring(0, 11) + "-" + NumeroInscricaoEstadual.Substring(11, 2);
					break;
				case "AM": /* Amazonas */
					inscricaoEstadual = NumeroInscricaoEstadual.Substring(0, 2) + "." + NumeroInscricaoEstadual.Substring(2, 3) + "." + NumeroInscricaoEstadual.Substring(5, 3) + "-" + NumeroInscricaoEstadual.Substring(8, 1);
					break;
				case "AC": /* Acre */
					inscricaoEstadual = NumeroInscricaoEstadual.Substring(0, 2) + "." + NumeroInscricaoEstadual.Substring(2, 3) + "." + NumeroInscricaoEstadual.Substring(5, 3) + "/" + NumeroInscricaoEstadual.Substring(8, 3) + "-" + NumeroInscricaoEstadual.Substring(11, 2);
					break;
				case "PA": /* Pará */
					inscricaoEstadual = NumeroInscricaoEstadual.Substring(0, 2) + "-" + NumeroInscricaoEstadual.Substring(2, 6) + "-" + NumeroInscricaoEstadual.Substring(8, 1);
					break;
				case "RO": /* Rondônia */
					inscricaoEstadual = NumeroInscricaoEstadual.Substring(0, 13) + "-" + NumeroInscricaoEstadual.Substring(13, 1);
					break;
				case "RR": /* Roraima */
					inscricaoEstadual = NumeroInscricaoEstadual.Substring(0, 8) + "-" + NumeroInscricaoEstadual.Substring(8, 1);
					break;
				case "AP": /* Amapá */
					inscricaoEstadual = NumeroInscricaoEstadual;
					break;
				default: /* Default */
					inscricaoEstadual = NumeroInscricaoEstadual;
					break;
			}

			return inscricaoEstadual;
		}

		/// <summary>
		/// Verifica se a Inscrição Estadual é isento
		/// </summary>
		/// <param name="ie"></param>
		/// <returns></returns>
		public static bool InscricaoEstadualIsento(String ie)
		{
			// Desconsidera qualquer caractere que não corresponda a uma letra.
			ie = Helpers.TextoHelper.RetornaLetras(ie);
			return ie.ToUpper() == "ISENTO" ? true : false;
		}

		/// <summary>
		/// Valida a Inscrição Estadual no estado do RIO GRANDE DO SUL.
		/// </summary>
		/// <param name="ie"></param>
		/// <returns></returns>
		public static bool ValidarInscricaoEstadualRS(String ie)
		{
			Int32 str_tamanho_ie = 10;

			// Verifica se Contém Letras
			if (Helpers.TextoHelper.RetornaLetras(ie) != "")
			{
				return false;
			}
			// Desconsidera qualquer caractere que não corresponda a um número.
			ie = Helpers.TextoHelper.RetornaNumeros(ie);
			// Verifica se o tamanho da inscrição estadual é diferente de 10 caracteres
			Helpers.Guard.ValidarTamanhoString(ie, str_tamanho_ie, str_tamanho_ie, "A inscrição estadual do Rio Grande do Sul deve conter " + str_tamanho_ie.ToString() + " caracteres!");

			int[] intFatores = { 2, 9, 8, 7, 6, 5, 4, 3, 2 };
			string strResult = ie.Substring(0, 9);

			int intMult = 0;
			for (int i = 0; i < 9; i++)
			{
				intMult += Int32.Parse(strResult[i].ToString()) * intFatores[i];
			}

			int intRestoDiv = intMult % 11;
			intRestoDiv = 11 - intRestoDiv;

			int intValidacaoUm = ((intRestoDiv == 10) || (intRestoDiv == 11) ? 0 : intRestoDiv);

			if (ie == (strResult + intValidacaoUm.ToString()))
			{

				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Valida a Inscrição Estadual no estado de SANTA CATARINA.
		/// </summary>
		/// <param name="ie"></param>
		/// <returns></returns>
		public static bool ValidarInscricaoEstadualSC(String ie)
		{
			Int32 str_tamanho_ie = 9;

			// Verifica se Contém Letras
			if (Helpers.TextoHelper.RetornaLetras(ie) != "")
			{
				return false;
			}
			// Desconsidera qualquer caractere que não corresponda a um número.
			ie = Helpers.TextoHelper.RetornaNumeros(ie);
			// Verifica se o tamanho da inscrição estadual é diferente de 9 caracteres
			Helpers.Guard.ValidarTamanhoString(ie, str_tamanho_ie, str_tamanho_ie, "A inscrição estadual de Santa Catarina deve conter " + str_tamanho_ie.ToString() + " caracteres!");

			int[] intFatores = new int[] { 9, 8, 7, 6, 5, 4, 3, 2 };
			string strRes = ie.Substring(0, 8);

			int intMult = 0;
			for (int i = 0; i < 8; i++)
			{
				intMult += Int32.Parse(strRes[i].ToString()) * intFatores[i];
			}

			int intRestoDiv = intMult % 11;

			int intValidacaoUm = 0;
			if (intRestoDiv > 1)
			{
				intValidacaoUm = 11 - intRestoDiv;
			}
			int intResultado = ((intRestoDiv == 0) || (intRestoDiv == 1) ? 0 : intValidacaoUm);

			if (ie == (strRes + intResultado.ToString()))
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Valida a Inscrição Estadual no estado do PARANÁ.
		/// </summary>
		/// <param name="ie"></param>
		/// <returns></returns>
		public static bool ValidarInscricaoEstadualPR(String ie)
		{
			Int32 str_tamanho_ie = 10;

			// Verifica se Contém Letras
			if (Helpers.TextoHelper.RetornaLetras(ie) != "")
			{
				return false;
			}
			// Desconsidera qualquer caractere que não corresponda a um número.
			ie = Helpers.TextoHelper.RetornaNumeros(ie);
			// Verifica se o tamanho da inscrição estadual é diferente de 10 caracteres
			Helpers.Guard.ValidarTamanhoString(ie, str_tamanho_ie, str_tamanho_ie, "A inscrição estadual do Paraná deve conter " + str_tamanho_ie.ToString() + " caracteres!");

			int[] intFatores1 = new int[] { 3, 2, 7, 6, 5, 4, 3, 2 };
			int[] intFatores11 = new int[] { 4, 3, 2, 7, 6, 5, 4, 3, 2 };

			string res = ie.Substring(0, 8);

			int intMult1 = 0;
			for (int i = 0; i < 8; i++)
			{
				intMult1 += Int32.Parse(res[i].ToString()) * intFatores1[i];
			}

			int intRestoDiv1 = intMult1 % 11;
			int intValidacaoDois = ((intRestoDiv1 == 0) || (intRestoDiv1 == 1) ? 0 : 11 - intRestoDiv1);

			intMult1 = 0;
			intRestoDiv1 = 0;
			// The second pass must use the computed first check digit, not the one typed in
			// position 9. A wrong ninth digit therefore fails the final comparison instead of
			// being absorbed.
			string resInterno = res + intValidacaoDois.ToString();

			for (int i = 0; i < 9; i++)
			{
				intMult1 += Int32.Parse(resInterno[i].ToString()) * intFatores11[i];
			}

			intRestoDiv1 = intMult1 % 11;
			int intValidacaoEspecial = ((intRestoDiv1 == 0) || (intRestoDiv1 == 1) ? 0 : 11 - intRestoDiv1);

			if (ie == (res + intValidacaoDois.ToString() + intValidacaoEspecial.ToString()))
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Valida a Inscrição Estadual no estado de SÃO PAULO.
		/// </summary>
		/// <param name="ie"></param>
		/// <returns></returns>
		public static bool ValidarInscricaoEstadualSP(String ie)
		{
			Int32 str_tamanho_ie;

			// Verificar se é pessoa Rural
			if (ie.Substring(0, 1).ToUpper().Equals("P"))
			{
				str_tamanho_ie = 12;
				// Desconsidera qualquer caractere que não corresponda a um número.
				ie = Helpers.TextoHelper.RetornaNumeros(ie);
				// Verifica se o tamanho da inscrição estadual é diferente de 12 caracteres
				Helpers.Guard.ValidarTamanhoString(ie, str_tamanho_ie, str_tamanho_ie, "A inscrição estadual de produto rural de São Paulo deve conter " + str_tamanho_ie.ToString() + " caracteres!");

				// For both forms the first check digit is the weighted sum of eight digits
				// (weights 1,3,4,5,6,7,8,10) mod 11, with 10 mapped to 0. Unlike most states, the
				// remainder itself is the digit, not 11 minus it.
				int[] intFatores = new int[] { 1, 3, 4, 5, 6, 7, 8, 10 };
				string strRes = ie.Substring(0, 8);

				int varIntResultado = 0;
				for (int i = 0; i < 8; i++)
				{
					varIntResultado += Int32.Parse(strRes[i].ToString()) * intFatores[i];
				}

				int intValidacaoUm = varIntResultado % 11;

				int intRestoUm = ((intValidacaoUm == 10) ? 0 : intValidacaoUm);

				// In the rural form only the ninth digit is checked. The three digits after it are
				// copied from the input, so any values there pass.
				if (ie == (strRes + intRestoUm.ToString() + ie.Substring(9, 3)))
				{
					return true;
				}
				else
				{
					return false;
				}
			}
			else
			{
				str_tamanho_ie = 12;
				// Verifica se Contém Letras
				if (Helpers.TextoHelper.RetornaLetras(ie) != "")
				{
					return false;
				}
				// Desconsidera qualquer caractere que não corresponda a um número.
				ie = Helpers.TextoHelper.RetornaNumeros(ie);
				// Verifica se o tamanho da inscrição estadual é diferente de 12 caracteres
				Helpers.Guard.ValidarTamanhoString(ie, str_tamanho_ie, str_tamanho_ie, "A inscrição estadual de São Paulo deve conter " + str_tamanho_ie.ToString() + " caracteres!");

				int[] intFatores = new int[] { 1, 3, 4, 5, 6, 7, 8, 10 };
				int[] intFatoresB = new int[] { 3, 2, 10, 9, 8, 7, 6, 5, 4, 3, 2 };
				string strRes = ie.Substring(0, 8);

				int intResultado = 0;
				for (int i = 0; i < 8; i++)
				{
					intResultado += Int32.Parse(strRes[i].ToString()) * intFatores[i];
				}

				int intValidacaoUm = intResultado % 11;
				intResultado = 0;

				int intRestoUm = ((intValidacaoUm == 10) ? 0 : intValidacaoUm);

				// The second check digit covers eleven digits: the first eight, the computed
				// ninth, and the two typed digits at positions 10 and 11. The weights are
				// 3,2,10,9,8,7,6,5,4,3,2, and the result is again the remainder mod 11 with 10
				// mapped to 0.
				string strResPrimeiro = strRes + intRestoUm.ToString() + ie.Substring(9, 2); 

				intResultado = 0;
				for (int i = 0; i < 11; i++)
				{
					intResultado += Int32.Parse(strResPrimeiro[i].ToString()) * intFatoresB[i];
				}

				int intvalidacaoDois = intResultado % 11;

				int intRestoDois = ((intvalidacaoDois == 10) ? 0 : intvalidacaoDois);

				if (ie == (strRes + intRestoUm.ToString() + ie.Substring(9, 2) + intRestoDois.ToString()))
				{
					return true;
				}
				else
				{
					return false;
				}
			}
		}


		/// <summary>
		/// Valida a Inscrição Estadual no estado de MINAS GERAIS.
		/// </summary>
		/// <param name="ie"></param>
		/// <returns></returns>
		public static bool ValidarInscricaoEstadualMG(String ie)
		{
			Int32 str_tamanho_ie = 13;

			// Verifica se Contém Letras
			if (Helpers.TextoHelper.RetornaLetras(ie) != "")
			{
				return false;
			}
			// Desconsidera qualquer caractere que não corresponda a um número.
			ie = Helpers.TextoHelper.RetornaNumeros(ie);
			// Verifica se o tamanho da inscrição estadual está entre 11 e 13 caracteres
			Helpers.Guard.ValidarTamanhoString(ie, 11, str_tamanho_ie, "A inscrição estadual do Minas Gerais deve conter " + str_tamanho_ie.ToString() + " caracteres!");

			ie = ie.PadLeft(str_tamanho_ie, '0');

			int[] intFatoresFirst = new int[] { 1, 2, 1, 2, 1, 2, 1, 2, 1, 2, 1, 2 };
			int[] intFatoresSecond = new int[] { 3, 2, 11, 10, 9, 8, 7, 6, 5, 4, 3, 2 };

			// A "0" is inserted after the first three digits, giving the 12 characters that the
			// alternating 1,2 weights expect. Digits 12 and 13 are excluded here because they are
			// the check digits.
			string str_res = ie.Substring(0, 3) + "0" + ie.Substring(3, 8);

			int intMult = 0;
			System.Collections.Generic.List<int> addList = new System.Collections.Generic.List<int>();
			for (int i = 0; i < 12; i++)
			{
				var intResMult = Int32.Parse(str_res[i].ToString()) * intFatoresFirst[i];
				addList.Add(intResMult);
			}

			// Products of two digits are reduced to the sum of their digits before adding, as in a
			// Luhn sum. For example, 2 x 7 = 14 counts as 1 + 4 = 5.
			for (int j = 0; j < addList.Count; j++)
			{
				string res = addList[j].ToString();
				int x = Convert.ToInt32(res);

				if (res.Length > 1)
				{
					// first
					string one = res.Substring(0, 1);
					string second = res.Substring(1, 1);
					x = Convert.ToInt32(one) + Convert.ToInt32(second);
				}
				intMult += x;
			}

			int intRestoDiv = 0;
			// Rounds the sum up to the next multiple of ten using its leading digit plus one. For
			// example, 37 gives "4" then "40", so the first check digit is 40 - 37 = 3. A sum
			// already ending in 0 is kept, which gives a digit of 0.
			if (intMult % 10 != 0)
			{
				intRestoDiv = Convert.ToInt32(intMult.ToString().Substring(0, 1)) + 1;
				intRestoDiv = Convert.ToInt32(intRestoDiv.ToString() + 0.ToString());
			}
			else
			{
				intRestoDiv = intMult;
			}

			// A one-digit sum would give a leading digit of itself, so sums below 10 round up to
			// 10 instead. For example, 7 gives 3.
			intRestoDiv = (intMult < 10 ? 10 : intRestoDiv);

			int n1 = intRestoDiv - intMult;

			intMult = 0;

			// The second check digit weights the first eleven padded digits plus the computed
			// first digit with 3,2,11,10,...,2. A remainder mod 11 of 0 or 1 gives 0; otherwise
			// the digit is 11 minus the remainder.
			string str_Veificador1 = ie.Substring(0, 11) + n1.ToString();

			for (int i = 0; i < 12; i++)
			{
				intMult += Int32.Parse(str_Veificador1[i].ToString()) * intFatoresSecond[i];
			}

			int intRestoDiv2;
			intRestoDiv2 = intMult % 11;
			intRestoDiv2 = ((intRestoDiv2 == 0) || (intRestoDiv2 == 1) ? 0 : 11 - intRestoDiv2);

			int n2 = intRestoDiv2;

			if (ie == (ie.Substring(0, 11) + n1.ToString() + n2.ToString()))
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Valida a Inscrição Estadual no estado do RIO DE JANEIRO.
		/// </summary>
		/// <param name="ie"></param>
		/// <returns></returns>
		public static bool ValidarInscricaoEstadualRJ(String ie)
		{
			Int32 str_tamanho_ie = 8;

			// Verifica se Contém Letras
			if (Helpers.TextoHelper.RetornaLetras(ie) != "")
			{
				return false;
			}
			// Desconsidera qualquer caractere que não corresponda a um número.
			ie = Helpers.TextoHelper.RetornaNumeros(ie);
			// Verifica se o tamanho da inscrição estadual é diferente de 8 caracteres
			Helpers.Guard.ValidarTamanhoString(ie, str_tamanho_ie, str_tamanho_ie, "A inscrição estadual do Rio de Janeiro deve conter " + str_tamanho_ie.ToString() + " caracteres!");

			int[] intFatores = new int[] { 2, 7, 6, 5, 4, 3, 2 };
			string str_res = ie.Substring(0, 7);

			int intMult = 0;
			for (int i = 0; i < 7; i++)
			{
				intMult += Int32.Parse(str_res[i].ToString()) * intFatores[i];
			}

			int intRestoDiv;
			intRestoDiv = intMult % 11;
			intRestoDiv = (intRestoDiv <= 1 ? 0 : 11 - intRestoDiv);

			int intValiador;
			intValiador = intRestoDiv;

			if (ie == (str_res + intValiador.ToString()))
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Valida a Inscrição Estadual no estado do ESPÍRITO SANTO.
		/// </summary>
		/// <param name="ie"></param>
		/// <returns></returns>
		public static bool ValidarInscricaoEstadualES(String ie)
		{
			Int32 str_tamanho_ie = 9;

			// Verifica se Contém Letras
			if (Helpers.TextoHelper.RetornaLetras(ie) != "")
			{
				return false;
			}
			// Desconsidera qualquer caractere que não corresponda a um número.
			ie = Helpers.TextoHelper.RetornaNumeros(ie);
			// Verifica se o tamanho da inscrição estadual é diferente de 9 caracteres
			Helpers.Guard.ValidarTamanhoString(ie, str_tamanho_ie, str_tamanho_ie, "A inscrição estadual do Espírito Santo deve conter " + str_tamanho_ie.ToString() + " caracteres!");

			int[] intFatores = new int[] { 9, 8, 7, 6, 5, 4, 3, 2 };
			string str_res = ie.Substring(0, 8);

			int intMult = 0;

			for (int i = 0; i < 8; i++)
			{
				intMult += Int32.Parse(str_res[i].ToString()) * intFatores[i];
			}

			int intRestoDiv;
			intRestoDiv = intMult % 11;
			intRestoDiv = (intRestoDiv <= 1 ? 0 : 11 - intRestoDiv);

			int n2;
			n2 = intRestoDiv;

			if (ie == (str_res + n2.ToString()))
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Valida a Inscrição Estadual no estado da BAHIA.
		/// </summary>
		/// <param name="ie"></param>
		/// <returns></returns>
		public static bool ValidarInscricaoEstadualBA(String ie)
		{
			Int32 str_tamanho_ie;

			if (Helpers.TextoHelper.RetornaNumeros(ie).Length == 8)
			{
				str_tamanho_ie = 8;

				// Verifica se Contém Letras
				if (Helpers.TextoHelper.RetornaLetras(ie) != "")
				{
					return false;
				}
				// Desconsidera qualquer caractere que não corresponda a um número.
				ie = Helpers.TextoHelper.RetornaNumeros(ie);
				// Verifica se o tamanho da inscrição estadual é diferente de 8 caracteres
				Helpers.Guard.ValidarTamanhoString(ie, str_tamanho_ie, str_tamanho_ie, "A inscrição estadual da Bahia deve conter " + str_tamanho_ie.ToString() + " caracteres!");

				int[] intFatoresInc1 = { 7, 6, 5, 4, 3, 2 };
				int[] intFatoresInc2 = { 8, 7, 6, 5, 4, 3, 2 };

				string strResult = ie.Substring(0, 6);
				int intSoma = 0;

				for (int i = 0; i < 6; i++)
				{
					intSoma += Int32.Parse(strResult[i].ToString()) * intFatoresInc1[i];
				}

				int intValidacaoUm = 0;
				int intRestoDiv = 0;
				// In the 8-digit form a first digit of 6, 7 or 9 selects modulus 11, where 0 or 1
				// becomes 0. Any other first digit selects modulus 10, where the digit is 10 minus
				// the remainder and 0 stays 0. Example: a sum of 83 under modulus 10 gives 10 - 3
				// = 7.
				if (ie.Substring(0, 1) == "6" || ie.Substring(0, 1) == "7" || ie.Substring(0, 1) == "9")
				{
					intRestoDiv = intSoma % 11;
					intValidacaoUm = ((intRestoDiv == 0) || (intRestoDiv == 1) ? 0 : 11 - intRestoDiv);
				}
				else
				{
					intRestoDiv = intSoma % 10;
					intValidacaoUm = (intRestoDiv == 0 ? 0 : 10 - intRestoDiv);
				}

				// The second computation includes the first computed digit. The expected number
				// places the digit from this second computation before the first one.
				string resultComSoma = strResult + intValidacaoUm.ToString();
				intSoma = 0;
				intRestoDiv = 0;

				for (int i = 0; i < 7; i++)
				{
					intSoma += Int32.Parse(resultComSoma[i].ToString()) * intFatoresInc2[i];
				}

				int intVlidacaoDois = 0;

				if (ie.Substring(0, 1) == "6" || ie.Substring(0, 1) == "7" || ie.Substring(0, 1) == "9")
				{
					intRestoDiv = intSoma % 11;
					intVlidacaoDois = ((intRestoDiv == 0) || (intRestoDiv == 1) ? 0 : 11 - intRestoDiv);
				}
				else
				{
					intRestoDiv = intSoma % 10;
					intVlidacaoDois = (intRestoDiv == 0 ? 0 : 10 - intRestoDiv);
				}
				if (ie == (strResult + intVlidacaoDois.ToString() + intValidacaoUm.ToString()))
				{
					return true;
				}
				else
				{
					return false;
				}
			}

			else
			{
				str_tamanho_ie = 9;

				// Verifica se Contém Letras
				if (Helpers.TextoHelper.RetornaLetras(ie) != "")
				{
					return false;
				}
				// Desconsidera qualquer caractere que não corresponda a um número.
				ie = Helpers.TextoHelper.RetornaNumeros(ie);
				// Verifica se o tamanho da inscrição estadual é diferente de 9 caracteres
				Helpers.Guard.ValidarTamanhoString(ie, str_tamanho_ie, str_tamanho_ie, "A inscrição estadual da Bahia deve conter " + str_tamanho_ie.ToString() + " caracteres!");

				int[] intFatoresInc1 = new int[] { 8, 7, 6, 5, 4, 3, 2 };
				int[] intFatoresInc2 = new int[] { 9, 8, 7, 6, 5, 4, 3, 2 };

				string str_res = ie.Substring(0, 7);

				int intSoma = 0;

				for (int i = 0; i < 7; i++)
				{
					intSoma += Int32.Parse(str_res[i].ToString()) * intFatoresInc1[i];
				}

				int intValidacaoUm = 0;
				int intRestoDiv = 0;
				// In the 9-digit form the modulus is chosen by the second digit, not the first,
				// using the same 6, 7 or 9 test.
				if (ie.Substring(1, 1) == "6" || ie.Substring(1, 1) == "7" || ie.Substring(1, 1) == "9")
				{
					intRestoDiv = intSoma % 11;
					intValidacaoUm = ((intRestoDiv == 0) || (intRestoDiv == 1) ? 0 : 11 - intRestoDiv);
				}
				else
				{
					intRestoDiv = intSoma % 10;
					intValidacaoUm = (intRestoDiv == 0 ? 0 : 10 - intRestoDiv);
				}

				string resComSoma = str_res + intValidacaoUm.ToString();
				intSoma = 0;
				intRestoDiv = 0;

				for (int i = 0; i < 8; i++)
				{
					intSoma += Int32.Parse(resComSoma[i].ToString()) * intFatoresInc2[i];
				}

				int intValidacaoDois = 0;

				if (ie.Substring(1, 1) == "6" || ie.Substring(1, 1) == "7" || ie.Substring(1, 1) == "9")
				{
					intRestoDiv = intSoma % 11;
					intValidacaoDois = ((intRestoDiv == 0) || (intRestoDiv == 1) ? 0 : 11 - intRestoDiv);
				}
				else
				{
					intRestoDiv = intSoma % 10;
					intValidacaoDois = (intRestoDiv == 0 ? 0 : 10 - intRestoDiv);
				}
				if (ie == (str_res + intValidacaoDois.ToString() + intValidacaoUm.ToString()))
				{
					return true;
				}
				else
				{
					return false;
				}
			}
		}

		/// <summary>
		/// Valida a Inscrição Estadual no estado de SERGIPE.
		/// </summary>
		/// <param name="ie"></param>
		/// <returns></returns>
		public static bool ValidarInscricaoEstadualSE(String ie)
		{
			Int32 str_tamanho_ie = 9;

			// Verifica se Contém Letras
			if (Helpers.TextoHelper.RetornaLetras(ie) != "")
			{
				return false;
			}
			// Desconsidera qualquer caractere que não corresponda a um número.
			ie = Helpers.TextoHelper.RetornaNumeros(ie);
			// Verifica se o tamanho da inscrição estadual é diferente de 9 caracteres
			Helpers.Guard.ValidarTamanhoString(ie, str_tamanho_ie, str_tamanho_ie, "A inscrição estadual de Sergipe deve conter " + str_tamanho_ie.ToString() + " caracteres!");

			int[] intFatoresInc = new int[] { 9, 8, 7, 6, 5, 4, 3, 2 };
			string strResult = ie.Substring(0, 8);

			int intResultado = 0;
			for (int i = 0; i < 8; i++)
			{
				intResultado += Int32.Parse(strResult[i].ToString()) * intFatoresInc[i];
			}

			int intRestoDiv = intResultado % 11;
			intRestoDiv = 11 - intRestoDiv;
			int intValidacaoUm = (intRestoDiv == 10 || intRestoDiv == 11 ? 0 : intRestoDiv);

			if (ie == (strResult + intValidacaoUm.ToString()))
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Valida a Inscrição Estadual no estado de ALAGOAS.
		/// </summary>
		/// <param name="ie"></param>
		/// <returns></returns>
		public static bool ValidarInscricaoEstadualAL(String ie)
		{
			Int32 str_tamanho_ie = 9;

			// Verifica se Contém Letras
			if (Helpers.TextoHelper.RetornaLetras(ie) != "")
			{
				return false;
			}
			// Desconsidera qualquer caractere que não corresponda a um número.
			ie = Helpers.TextoHelper.RetornaNumeros(ie);
			// Verifica se o tamanho da inscrição estadual é diferente de 9 caracteres
			Helpers.Guard.ValidarTamanhoString(ie, str_tamanho_ie, str_tamanho_ie, "A inscrição estadual de Alagoas deve conter " + str_tamanho_ie.ToString() + " caracteres!");

			int[] intFatoresInc = new int[] { 9, 8, 7, 6, 5, 4, 3, 2 };
			string strResult = ie.Substring(0, 8);

			int intResult = 0;
			for (int i = 0; i < 8; i++)
			{
				intResult += Int32.Parse(strResult[i].ToString()) * intFatoresInc[i];
			}

			int intRestoDiv = intResult % 11;
			intRestoDiv = 11 - intRestoDiv;
			int inValidacaoUm = (intRestoDiv == 10 || intRestoDiv == 11 ? 0 : intRestoDiv);

			if (ie == (strResult + inValidacaoUm.ToString()))
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Valida a Inscrição Estadual no estado de Pernambuco.
		/// </summary>
		/// <param name="ie"></param>
		/// <returns></returns>
		public static bool ValidarInscricaoEstadualPE(String ie)
		{
			Int32 str_tamanho_ie;

			if (Helpers.TextoHelper.RetornaNumeros(ie).Length == 9)
			{
				str_tamanho_ie = 9;

				// Verifica se Contém Letras
				if (Helpers.TextoHelper.RetornaLetras(ie) != "")
				{
					return false;
				}
				// Desconsidera qualquer caractere que não corresponda a um número.
				ie = Helpers.TextoHelper.RetornaNumeros(ie);
				// Verifica se o tamanho da inscrição estadual é diferente de 9 caracteres
				Helpers.Guard.ValidarTamanhoString(ie, str_tamanho_ie, str_tamanho_ie, "A inscrição estadual de Pernambuco deve conter " + str_tamanho_ie.ToString() + " caracteres!");

				int[] intFatoresInc1 = { 8, 7, 6, 5, 4, 3, 2 };
				int[] intFatoresInc2 = { 9, 8, 7, 6, 5, 4, 3, 2 };

				string strResult = ie.Substring(0, 7);

				int intSoma = 0;
				for (int i = 0; i < 7; i++)
				{
					intSoma += Int32.Parse(strResult[i].ToString()) * intFatoresInc1[i];
				}

				int intRestoDiv = intSoma % 11;
				int intValidacaoUm = ((intRestoDiv == 0) || (intRestoDiv == 1) ? 0 : 11 - intRestoDiv);

				// The second check digit is computed over the seven digits plus the computed first
				// digit, so a wrong typed eighth digit fails.
				string strSoma = strResult + intValidacaoUm.ToString();

				intSoma = 0;
				intRestoDiv = 0;
				for (int i = 0; i < 8; i++)
				{
					intSoma += Int32.Parse(strSoma[i].ToString()) * intFatoresInc2[i];
				}

				intRestoDiv = intSoma % 11;
				int intValidaDois = ((intRestoDiv == 0) || (intRestoDiv == 1) ? 0 : 11 - intRestoDiv);

				if (ie == strResult + intValidacaoUm.ToString() + intValidaDois.ToString())
				{
					return true;
				}
				else
				{
					return false;
				}
			}

			else
			{
				str_tamanho_ie = 14;

				// Verifica se Contém Letras
				if (Helpers.TextoHelper.RetornaLetras(ie) != "")
				{
					return false;
				}
				// Desconsidera qualquer caractere que não corresponda a um número.
				ie = Helpers.TextoHelper.RetornaNumeros(ie);
				// Verifica se o tamanho da inscrição estadual é diferente de 14 caracteres
				Helpers.Guard.ValidarTamanhoString(ie, str_tamanho_ie, str_tamanho_ie, "A inscrição estadual de Pernambuco deve conter " + str_tamanho_ie.ToString() + " caracteres!");

				// In the 14-digit form the first thirteen digits are weighted 5,4,3,2,1,9,8,...,2.
				// A result above 9 is reduced by subtracting 10 from it, so 10 becomes 0 and 11 becomes 1.
				int[] intFatores = { 5, 4, 3, 2, 1, 9, 8, 7, 6, 5, 4, 3, 2 };
				string strResult = ie.Substring(0, 13);

				int intSoma = 0;
				for (int i = 0; i < 13; i++)
				{
					intSoma += Int32.Parse(strResult[i].ToString()) * intFatores[i];
				}

				int intRestoDiv = intSoma % 11;
				intRestoDiv = 11 - intRestoDiv;
				int intValidacaoUm = (intRestoDiv > 9 ? intRestoDiv - 10 : intRestoDiv);

				if (ie == (strResult + intValidacaoUm.ToString()))
				{
					return true;
				}
				else
				{
					return false;
				}
			}
		}

		/// <summary>
		/// Valida a Inscrição Estadual no estado da PARAÍBA.
		/// </summary>
		/// <param name="ie"></param>
		/// <returns></returns>
		public static bool ValidarInscricaoEstadualPB(String ie)
		{
			Int32 str_tamanho_ie = 9;

			// Verifica se Contém Letras
			if (Helpers.TextoHelper.RetornaLetras(ie) != "")
			{
				return false;
			}
			// Desconsidera qualquer caractere que não corresponda a um número.
			ie = Helpers.TextoHelper.RetornaNumeros(ie);
			// Verifica se o tamanho da inscrição estadual é diferente de 9 caracteres
			Helpers.Guard.ValidarTamanhoString(ie, str_tamanho_ie, str_tamanho_ie, "A inscrição estadual da Paraíba deve conter " + str_tamanho_ie.ToString() + " caracteres!");

			int[] intFatoresInc = new int[] { 9, 8, 7, 6, 5, 4, 3, 2 };
			string strResult = ie.Substring(0, 8);

			int intSoma = 0;
			for (int i = 0; i < 8; i++)
			{
				intSoma += Int32.Parse(strResult[i].ToString()) * intFatoresInc[i];
			}

			int intDivRest = intSoma % 11;
			intDivRest = 11 - intDivRest;
			int intRestUm = (intDivRest == 10 || intDivRest == 11 ? 0 : intDivRest);

			if (ie == (strResult + intRestUm.ToString()))
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Valida a Inscrição Estadual no estado do RIO GRANDE DO NORTE.
		/// </summary>
		/// <param name="ie"></param>
		/// <returns></returns>
		public static bool ValidarInscricaoEstadualRN(String ie)
		{
			Int32 str_tamanho_ie;

			if (Helpers.TextoHelper.RetornaNumeros(ie).Length == 9)
			{

				str_tamanho_ie = 9;

				// Verifica se Contém Letras
				if (Helpers.TextoHelper.RetornaLetras(ie) != "")
				{
					return false;
				}
				// Desconsidera qualquer caractere que não corresponda a um número.
				ie = Helpers.TextoHelper.RetornaNumeros(ie);
				// Verifica se o tamanho da inscrição estadual é diferente de 9 caracteres
				Helpers.Guard.ValidarTamanhoString(ie, str_tamanho_ie, str_tamanho_ie, "A inscrição estadual do Rio Grande do Norte deve conter " + str_tamanho_ie.ToString() + " caracteres!");

				int[] intFatoresInc = new int[] { 9, 8, 7, 6, 5, 4, 3, 2 };
				string strResult = ie.Substring(0, 8);

				int intResultado = 0;
				for (int i = 0; i < 8; i++)
				{
					intResultado += Int32.Parse(strResult[i].ToString()) * intFatoresInc[i];
				}

				// The check digit is (sum x 10) mod 11, with 10 mapped to 0. For example, a sum of
				// 25 gives 250 mod 11 = 8.
				int intRestoDiv = (intResultado * 10) % 11;
				int intValidacaoUm = (intRestoDiv == 10 ? 0 : intRestoDiv);

				if (ie == (strResult + intValidacaoUm.ToString()))
				{
					return true;
				}
				else
				{
					return false;
				}
			}
			else
			{
				str_tamanho_ie = 10;

				// Verifica se Contém Letras
				if (Helpers.TextoHelper.RetornaLetras(ie) != "")
				{
					return false;
				}
				// Desconsidera qualquer caractere que não corresponda a um número.
				ie = Helpers.TextoHelper.RetornaNumeros(ie);
				// Verifica se o tamanho da inscrição estadual é diferente de 10 caracteres
				Helpers.Guard.ValidarTamanhoString(ie, str_tamanho_ie, str_tamanho_ie, "A inscrição estadual de Pernambuco deve conter " + str_tamanho_ie.ToString() + " caracteres!");

				// In the 10-digit form the weights run 10..2 over nine digits, with the same x10
				// mod 11 rule.
				int[] intFatoresInc = new int[] { 10, 9, 8, 7, 6, 5, 4, 3, 2 };
				string strResult = ie.Substring(0, 9);

				int intResultado = 0;
				for (int i = 0; i < 9; i++)
				{
					intResultado += Int32.Parse(strResult[i].ToString()) * intFatoresInc[i];
				}

				int intRestoDiv = (intResultado * 10) % 11;
				int intValidacao = (intRestoDiv == 10 ? 0 : intRestoDiv);

				if (ie == (strResult + intValidacao.ToString()))
				{
					return true;
				}
				else
				{
					return false;
				}
			}
		}

		/// <summary>
		/// Valida a Inscrição Estadual no estado de PIAUÍ.
		/// </summary>
		/// <param name="ie"></param>
		/// <returns></returns>
		public static bool ValidarInscricaoEstadualPI(String ie)
		{
			Int32 str_tamanho_ie = 9;

			// Verifica se Contém Letras
			if (Helpers.TextoHelper.RetornaLetras(ie) != "")
			{
				return false;
			}
			// Desconsidera qualquer caractere que não corresponda a um número.
			ie = Helpers.TextoHelper.RetornaNumeros(ie);
			// Verifica se o tamanho da inscrição estadual é diferente de 9 caracteres
			Helpers.Guard.ValidarTamanhoString(ie, str_tamanho_ie, str_tamanho_ie, "A inscrição estadual do Piauí deve conter " + str_tamanho_ie.ToString() + " caracteres!");

			int[] intFatoresInc = new int[] { 9, 8, 7, 6, 5, 4, 3, 2 };
			string strResult = ie.Substring(0, 8);

			int intResult = 0;
			for (int i = 0; i < 8; i++)
			{
				intResult += Int32.Parse(strResult[i].ToString()) * intFatoresInc[i];
			}

			int intRestoDiv = intResult % 11;
			intRestoDiv = 11 - intRestoDiv;
			int intValidacaoUm = (intRestoDiv == 10 || intRestoDiv == 11 ? 0 : intRestoDiv);

			if (ie == (strResult + intValidacaoUm.ToString()))
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Valida a Inscrição Estadual no estado do MARANHÃO.
		/// </summary>
		/// <param name="ie"></param>
		/// <returns></returns>
		public static bool ValidarInscricaoEstadualMA(String ie)
		{
			Int32 str_tamanho_ie = 9;

			// Verifica se Contém Letras
			if (Helpers.TextoHelper.RetornaLetras(ie) != "")
			{
				return false;
			}
			// Desconsidera qualquer caractere que não corresponda a um número.
			ie = Helpers.TextoHelper.RetornaNumeros(ie);
			// Verifica se o tamanho da inscrição estadual é diferente de 9 caracteres
			Helpers.Guard.ValidarTamanhoString(ie, str_tamanho_ie, str_tamanho_ie, "A inscrição estadual do Maranhão deve conter " + str_tamanho_ie.ToString() + " caracteres!");

			int[] intFatoresInc = new int[] { 9, 8, 7, 6, 5, 4, 3, 2 };
			string strResult = ie.Substring(0, 8);

			int intResult = 0;
			for (int i = 0; i < 8; i++)
			{
				intResult += Int32.Parse(strResult[i].ToString()) * intFatoresInc[i];
			}

			int intRestoDiv = intResult % 11;
			int intValicadoUm = (intRestoDiv == 0 || intRestoDiv == 1 ? 0 : 11 - intRestoDiv);

			if (ie == (strResult + intValicadoUm.ToString()))
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Valida a Inscrição Estadual no estado do CEARÁ.
		/// </summary>
		/// <param name="ie"></param>
		/// <returns></returns>
		public static bool ValidarInscricaoEstadualCE(String ie)
		{
			Int32 str_tamanho_ie = 9;

			// Verifica se Contém Letras
			if (Helpers.TextoHelper.RetornaLetras(ie) != "")
			{
				return false;
			}
			// Desconsidera qualquer caractere que não corresponda a um número.
			ie = Helpers.TextoHelper.RetornaNumeros(ie);
			// Verifica se o tamanho da inscrição estadual é diferente de 9 caracteres
			Helpers.Guard.ValidarTamanhoString(ie, str_tamanho_ie, str_tamanho_ie, "A inscrição estadual do Ceará deve conter " + str_tamanho_ie.ToString() + " caracteres!");

			int[] intFatoresInc = new int[] { 9, 8, 7, 6, 5, 4, 3, 2 };
			string strResult = ie.Substring(0, 8);

			int intResult = 0;
			for (int i = 0; i < 8; i++)
			{
				intResult += Int32.Parse(strResult[i].ToString()) * intFatoresInc[i];
			}

			int intRestoDiv = intResult % 11;
			intRestoDiv = 11 - intRestoDiv;
			int intValidacaoUm = (intRestoDiv == 10 || intRestoDiv == 11 ? 0 : intRestoDiv);

			if (ie == (strResult + intValidacaoUm.ToString()))
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Valida a Inscrição Estadual no estado da GOIÁS.
		/// </summary>
		/// <param name="ie"></param>
		/// <returns></returns>
		public static bool ValidarInscricaoEstadualGO(String ie)
		{
			Int32 str_tamanho_ie = 9;

			// Verifica se Contém Letras
			if (Helpers.TextoHelper.RetornaLetras(ie) != "")
			{
				return false;
			}
			// Desconsidera qualquer caractere que não corresponda a um número.
			ie = Helpers.TextoHelper.RetornaNumeros(ie);
			// Verifica se o tamanho da inscrição estadual é diferente de 9 caracteres
			Helpers.Guard.ValidarTamanhoString(ie, str_tamanho_ie, str_tamanho_ie, "A inscrição estadual de Goiás deve conter " + str_tamanho_ie.ToString() + " caracteres!");

			int[] intFatoresInc = new int[] { 9, 8, 7, 6, 5, 4, 3, 2 };
			string strResult = ie.Substring(0, 8);

			int intResult = 0;
			for (int i = 0; i < 8; i++)
			{
				intResult += Int32.Parse(strResult[i].ToString()) * intFatoresInc[i];
			}

			int intRestoDiv = intResult % 11;
			int intValidacaoUm = 0;

			// This one base number accepts whatever ninth digit was typed when its remainder is 0
			// or 1, because the expected digit is taken from the input itself.
			if (((strResult) == "11094402") && ((intRestoDiv == 0) || (intRestoDiv == 1)))
			{
				intValidacaoUm = Int32.Parse(ie.Substring(8, 1));
			}
			else
			{
				if (intRestoDiv == 0)
				{
					intValidacaoUm = 0;
				}
				else if ((intRestoDiv == 1) && ((Int32.Parse(strResult) >= 10103105) && (Int32.Parse(strResult) <= 10119997)))
				{
					intValidacaoUm = 1;
				}
				else if ((intRestoDiv == 1) && ((Int32.Parse(strResult) < 10103105) || (Int32.Parse(strResult) > 10119997)))
				{
					intValidacaoUm = 0;
				}
				else
				{
					intValidacaoUm = 11 - intRestoDiv;
				}
			}

			if (ie == (strResult + intValidacaoUm.ToString()))
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Valida a Inscrição Estadual no estado de TOCANTINS.
		/// </summary>
		/// <param name="ie"></param>
		/// <returns></returns>
		public static bool ValidarInscricaoEstadualTO(String ie)
		{
			Int32 str_tamanho_ie = 11;

			// Verifica se Contém Letras
			if (Helpers.TextoHelper.RetornaLetras(ie) != "")
			{
				return false;
			}
			// Desconsidera qualquer caractere que não corresponda a um número.
			ie = Helpers.TextoHelper.RetornaNumeros(ie);
			// Verifica se o tamanho da inscrição estadual está entre 9 e 11 caracteres
			Helpers.Guard.ValidarTamanhoString(ie, 9, str_tamanho_ie, "A inscrição estadual do Tocantins deve conter " + str_tamanho_ie.ToString() + " caracteres!");

			int[] intFatoresInc = new int[] { 9, 8, 7, 6, 5, 4, 3, 2 };

			string strResult = ie.Substring(0, 8);

			if (ie.Length == 11)
			{
				// In the 11-digit form, positions 3 and 4 are left out of the weighted sum. For
				// example, "29012345678" is summed over "29" followed by "234567".
				strResult = ie.Substring(0, 2) + ie.Substring(4, 6);
			}

			int intResult = 0;
			for (int i = 0; i < 8; i++)
			{
				intResult += Int32.Parse(strResult[i].ToString()) * intFatoresInc[i];
			}

			int intRestoDiv = intResult % 11;
			int intValidacaoUm = (intRestoDiv < 2 ? 0 : 11 - intRestoDiv);

			if (ie == (ie.Substring(0, ie.Length - 1) + intValidacaoUm.ToString()))
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Valida a Inscrição Estadual no estado do MATO GROSSO.
		/// </summary>
		/// <param name="ie"></param>
		/// <returns></returns>
		public static bool ValidarInscricaoEstadualMT(String ie)
		{
			Int32 str_tamanho_ie = 11;

			// Verifica se Contém Letras
			if (Helpers.TextoHelper.RetornaLetras(ie) != "")
			{
				return false;
			}
			// Desconsidera qualquer caractere que não corresponda a um número.
			ie = Helpers.TextoHelper.RetornaNumeros(ie);
			// Verifica se o tamanho da inscrição estadual está entre 9 e 11 caracteres
			Helpers.Guard.ValidarTamanhoString(ie, 9, str_tamanho_ie, "A inscrição estadual do Mato Grosso deve conter " + str_tamanho_ie.ToString() + " caracteres!");

			while (ie.Length < str_tamanho_ie)
			{
				ie = "0" + ie;
			}

			int[] intFatoresInc = new int[] { 3, 2, 9, 8, 7, 6, 5, 4, 3, 2 };

			string str_res = ie.Substring(0, 10);

			int inResult = 0;
			for (int i = 0; i < 10; i++)
			{
				inResult += Int32.Parse(str_res[i].ToString()) * intFatoresInc[i];
			}

			int intRestoDiv = inResult % 11;
			int intValidacaoUm = (intRestoDiv == 1 || intRestoDiv == 0 ? 0 : 11 - intRestoDiv);

			if (ie == (str_res + intValidacaoUm.ToString()))
				{
					return true;
				}
				else
				{
					return false;
				}
		}

		/// <summary>
		/// Valida a Inscrição Estadual no estado do MATO GROSSO DO SUL.
		/// </summary>
		/// <param name="ie"></param>
		/// <returns></returns>
		public static bool ValidarInscricaoEstadualMS(String ie)
		{
			Int32 str_tamanho_ie = 9;

			// Verifica se Contém Letras
			if (Helpers.TextoHelper.RetornaLetras(ie) != "")
			{
				return false;
			}
			// Desconsidera qualquer caractere que não corresponda a um número.
			ie = Helpers.TextoHelper.RetornaNumeros(ie);
			// Verifica se o tamanho da inscrição estadual é diferente de 9 caracteres
			Helpers.Guard.ValidarTamanhoString(ie, str_tamanho_ie, str_tamanho_ie, "A inscrição estadual do Mato Grosso do Sul deve conter " + str_tamanho_ie.ToString() + " caracteres!");

			int[] intFatoresInc = new int[] { 9, 8, 7, 6, 5, 4, 3, 2 };
			string strResult = ie.Substring(0, 8);

			int intResult = 0;
			for (int i = 0; i < 8; i++)
			{
				intResult += Int32.Parse(strResult[i].ToString()) * intFatoresInc[i];
			}

			int intRestoDiv = intResult % 11;
			// A remainder of 0 gives 0. Otherwise the digit is 11 minus the remainder, and any
			// result above 9 (a remainder of 1) also gives 0.
			int intValidacaoUm = (intRestoDiv == 0 ? 0 : 11 - intRestoDiv > 9 ? 0 : 11 - intRestoDiv);

			if (ie == (strResult + intValidacaoUm.ToString()))
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Valida a Inscrição Estadual no estado do DISTRITO FEDERAL.
		/// </summary>
		/// <param name="ie"></param>
		/// <returns></returns>
		public static bool ValidarInscricaoEstadualDF(String ie)
		{
			Int32 str_tamanho_ie = 13;

			// Verifica se Contém Letras
			if (Helpers.TextoHelper.RetornaLetras(ie) != "")
			{
				return false;
			}
			// Desconsidera qualquer caractere que não corresponda a um número.
			ie = Helpers.TextoHelper.RetornaNumeros(ie);
			// Verifica se o tamanho da inscrição estadual é diferente de 13 caracteres
			Helpers.Guard.ValidarTamanhoString(ie, str_tamanho_ie, str_tamanho_ie, "A inscrição estadual do Distrito Federal deve conter " + str_tamanho_ie.ToString() + " caracteres!");

			int[] intFatoresInc1 = { 4, 3, 2, 9, 8, 7, 6, 5, 4, 3, 2 };
			int[] intFatoresInc2 = { 5, 4, 3, 2, 9, 8, 7, 6, 5, 4, 3, 2 };

			string strResult = ie.Substring(0, 11);

			int intSoma = 0;
			for (int i = 0; i < 11; i++)
			{
				intSoma += Int32.Parse(strResult[i].ToString()) * intFatoresInc1[i];
			}

			int intRestoDiv = intSoma % 11;
			intRestoDiv = 11 - intRestoDiv;
			int intValidacaoUm = (intRestoDiv == 10 || intRestoDiv == 11 ? 0 : intRestoDiv);

			intSoma = 0;
			intRestoDiv = 0;

			string strSoma = strResult + intValidacaoUm.ToString();

			for (int i = 0; i < 12; i++)
			{
				intSoma += Int32.Parse(strSoma[i].ToString()) * intFatoresInc2[i];
			}

			intRestoDiv = intSoma % 11;
			intRestoDiv = 11 - intRestoDiv;
			int intResultVerificaoDois = (intRestoDiv == 10 || intRestoDiv == 11 ? 0 : intRestoDiv);

			if (ie == (strResult + intValidacaoUm.ToString() + intResultVerificaoDois.ToString()))
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Valida a Inscrição Estadual no estado do AMAZONAS.
		/// </summary>
		/// <param name="ie"></param>
		/// <returns></returns>
		public static bool ValidarInscricaoEstadualAM(String ie)
		{
			Int32 str_tamanho_ie = 9;

			// Verifica se Contém Letras
			if (Helpers.TextoHelper.RetornaLetras(ie) != "")
			{
				return false;
			}
			// Desconsidera qualquer caractere que não corresponda a um número.
			ie = Helpers.TextoHelper.RetornaNumeros(ie);
			// Verifica se o tamanho da inscrição estadual é diferente de 9 caracteres
			Helpers.Guard.ValidarTamanhoString(ie, str_tamanho_ie, str_tamanho_ie, "A inscrição estadual do Amazonas deve conter " + str_tamanho_ie.ToString() + " caracteres!");

			int[] intFatoresInc = new int[] { 9, 8, 7, 6, 5, 4, 3, 2 };
			string strResult = ie.Substring(0, 8);

			int inResult = 0;
			for (int i = 0; i < 8; i++)
			{
				inResult += Int32.Parse(strResult[i].ToString()) * intFatoresInc[i];
			}

			// Sums under 11 are used as their own remainder. A remainder of 0 or 1 gives 0;
			// otherwise the digit is 11 minus the remainder.
			int intRestoDiv = inResult < 11 ? inResult : inResult % 11;
			int intValidacaoUm = (intRestoDiv <= 1 ? 0 : 11 - intRestoDiv);

			if (ie == (strResult + intValidacaoUm.ToString()))
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Valida a Inscrição Estadual no estado do ACRE.
		/// </summary>
		/// <param name="ie"></param>
		/// <returns></returns>
		public static bool ValidarInscricaoEstadualAC(String ie)
		{
			Int32 str_tamanho_ie = 13;

			// Verifica se Contém Letras
			if (Helpers.TextoHelper.RetornaLetras(ie) != "")
			{
				return false;
			}
			// Desconsidera qualquer caractere que não corresponda a um número.
			ie = Helpers.TextoHelper.RetornaNumeros(ie);
			// Verifica se o tamanho da inscrição estadual é diferente de 13 caracteres
			Helpers.Guard.ValidarTamanhoString(ie, str_tamanho_ie, str_tamanho_ie, "A inscrição estadual do Acre deve conter " + str_tamanho_ie.ToString() + " caracteres!");

			int[] intFatoresInc1 = { 4, 3, 2, 9, 8, 7, 6, 5, 4, 3, 2 };
			int[] intFatoresInc2 = { 5, 4, 3, 2, 9, 8, 7, 6, 5, 4, 3, 2 };

			string strResult = ie.Substring(0, 11);

			int intMult = 0;
			for (int i = 0; i < 11; i++)
			{
				intMult += Int32.Parse(strResult[i].ToString()) * intFatoresInc1[i];
			}

			int intRestoDiv = intMult % 11;
			intRestoDiv = 11 - intRestoDiv;
			int intResultValidacaoUm = (intRestoDiv == 10 || intRestoDiv == 11 ? 0 : intRestoDiv);

			intMult = 0;
			intRestoDiv = 0;

			string strSoma = strResult + intResultValidacaoUm.ToString();

			for (int i = 0; i < 12; i++)
			{
				intMult += Int32.Parse(strSoma[i].ToString()) * intFatoresInc2[i];
			}

			intRestoDiv = intMult % 11;
			intRestoDiv = 11 - intRestoDiv;
			int intResultValidacaoDois = (intRestoDiv == 10 || intRestoDiv == 11 ? 0 : intRestoDiv);

			if (ie == (strResult + intResultValidacaoUm.ToString() + intResultValidacaoDois.ToString()))
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Valida a Inscrição Estadual no estado do PARÁ.
		/// </summary>
		/// <param name="ie"></param>
		/// <returns></returns>
		public static bool ValidarInscricaoEstadualPA(String ie)
		{
			Int32 str_tamanho_ie = 9;

			// Verifica se Contém Letras
			if (Helpers.TextoHelper.RetornaLetras(ie) != "")
			{
				return false;
			}
			// Desconsidera qualquer caractere que não corresponda a um número.
			ie = Helpers.TextoHelper.RetornaNumeros(ie);
			// Verifica se o tamanho da inscrição estadual é diferente de 9 caracteres
			Helpers.Guard.ValidarTamanhoString(ie, str_tamanho_ie, str_tamanho_ie, "A inscrição estadual do Pará deve conter " + str_tamanho_ie.ToString() + " caracteres!");

			int[] intFatoresInc = new int[] { 9, 8, 7, 6, 5, 4, 3, 2 };

			string strResult = ie.Substring(0, 8);

			int intResultado = 0;
			for (int i = 0; i < 8; i++)
			{
				intResultado += Int32.Parse(strResult[i].ToString()) * intFatoresInc[i];
			}

			int intRestoDiv = intResultado % 11;
			int intValidacaoUm = (intRestoDiv == 1 || intRestoDiv == 0 ? 0 : 11 - intRestoDiv);

			if (ie == (strResult + intValidacaoUm.ToString()))
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Valida a Inscrição Estadual no estado de RONDÔNIA.
		/// </summary>
		/// <param name="ie"></param>
		/// <returns></returns>
		public static bool ValidarInscricaoEstadualRO(String ie)
		{
			Int32 str_tamanho_ie = 14;

			// Verifica se Contém Letras
			if (Helpers.TextoHelper.RetornaLetras(ie) != "")
			{
				return false;
			}
			// Desconsidera qualquer caractere que não corresponda a um número.
			ie = Helpers.TextoHelper.RetornaNumeros(ie);
			// Verifica se o tamanho da inscrição estadual é diferente de 14 caracteres
			Helpers.Guard.ValidarTamanhoString(ie, str_tamanho_ie, str_tamanho_ie, "A inscrição estadual de Rondônia deve conter " + str_tamanho_ie.ToString() + " caracteres!");

			int[] intFatoresInc = new int[] { 6, 5, 4, 3, 2, 9, 8, 7, 6, 5, 4, 3, 2 };

			string strResult = ie.Substring(0, 13);

			int intResultado = 0;
			for (int i = 0; i < 13; i++)
			{
				intResultado += Int32.Parse(strResult[i].ToString()) * intFatoresInc[i];
			}

			int intRestoDiv = intResultado % 11;
			intRestoDiv = 11 - intRestoDiv;
			int intValidacaoUm = (intRestoDiv == 10 || intRestoDiv == 11 ? intRestoDiv - 10 : intRestoDiv);

			if (ie == (strResult + intValidacaoUm.ToString()))
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Valida a Inscrição Estadual no estado de RORAIMA.
		/// </summary>
		/// <param name="ie"></param>
		/// <returns></returns>
		public static bool ValidarInscricaoEstadualRR(String ie)
		{
			Int32 str_tamanho_ie = 9;

			// Verifica se Contém Letras
			if (Helpers.TextoHelper.RetornaLetras(ie) != "")
			{
				return false;
			}
			// Desconsidera qualquer caractere que não corresponda a um número.
			ie = Helpers.TextoHelper.RetornaNumeros(ie);
			// Verifica se o tamanho da inscrição estadual é diferente de 9 caracteres
			Helpers.Guard.ValidarTamanhoString(ie, str_tamanho_ie, str_tamanho_ie, "A inscrição estadual de Roraima deve conter " + str_tamanho_ie.ToString() + " caracteres!");

			// Weights rise 1..8, and the check digit is the sum mod 9 taken directly. For example,
			// a sum of 40 gives 4.
			int[] intFatoresInc = new int[] { 1, 2, 3, 4, 5, 6, 7, 8 };
			string strResult = ie.Substring(0, 8);

			int intResult = 0;
			for (int i = 0; i < 8; i++)
			{
				intResult += Int32.Parse(strResult[i].ToString()) * intFatoresInc[i];
			}

			int intResultValidacaoUm = intResult % 9;

			if (ie == (strResult + intResultValidacaoUm.ToString()))
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Valida a Inscrição Estadual no estado do AMAPÁ.
		/// </summary>
		/// <param name="ie"></param>
		/// <returns></returns>
		public static bool ValidarInscricaoEstadualAP(String ie)
		{
			Int32 str_tamanho_ie = 9;

			// Verifica se Contém Letras
			if (Helpers.TextoHelper.RetornaLetras(ie) != "")
			{
				return false;
			}
			// Desconsidera qualquer caractere que não corresponda a um número.
			ie = Helpers.TextoHelper.RetornaNumeros(ie);
			// Verifica se o tamanho da inscrição estadual é diferente de 9 caracteres
			Helpers.Guard.ValidarTamanhoString(ie, str_tamanho_ie, str_tamanho_ie, "A inscrição estadual do Amapá deve conter " + str_tamanho_ie.ToString() + " caracteres!");

			int[] intFatoresInc = new int[] { 9, 8, 7, 6, 5, 4, 3, 2 };
			string strResult = ie.Substring(0, 8);

			int intResult = 0;
			for (int i = 0; i < 8; i++)
			{
				intResult += Int32.Parse(strResult[i].ToString()) * intFatoresInc[i];
			}

			int intP;
			int intD;

			// The eight-digit base selects two constants, p and d. From 3000001 to 3017000 they
			// are p = 5 and d = 0. From 3017001 to 3019022 they are p = 9 and d = 1. Any other
			// base uses 0 and 0.
			if (Int32.Parse(strResult) >= 3000001 && Int32.Parse(strResult) <= 3017000)
			{
				intP = 5;
				intD = 0;
			}
			else if (Int32.Parse(strResult) >= 3017001 && Int32.Parse(strResult) <= 3019022)
			{
				intP = 9;
				intD = 1;
			}
			else
			{
				intP = 0;
				intD = 0;
			}

			// The constant p is added to the weighted sum before reducing mod 11. A result of 11
			// takes d, 10 takes 0, and anything else is the digit. Example: base 3000001 with a
			// weighted sum of 30 gives 35 mod 11 = 2, so 11 - 2 = 9.
			int intTotalSls = intP + intResult;
			intTotalSls = intTotalSls % 11;
			intTotalSls = 11 - intTotalSls;

			int intValidacaoUm;
			switch (intTotalSls)
			{
				case 11:
					intValidacaoUm = intD; //Se equivaler a D
					break;
				case 10:
					intValidacaoUm = 0;
					break;
				default:
					intValidacaoUm = intTotalSls; //Se nao for D ou 0 ele equivale ao proprio Calculo;
					break;
			}

			if (ie == (strResult + intValidacaoUm.ToString()))
			{
				return true;
			}
			else
			{
				return false;
			}
		}
	}
}
