/*
 * Wraps a company registration number (CNPJ) of 14 letters or digits. The constructor cleans the
 * input, checks its length and verifies its two check digits through ValidarNumero, and rejects a
 * bad number with ArgumentException. Missing input is stored as an empty string, and formatting
 * then returns it unchanged.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using MelbeTro.Helpers;

namespace MelbeTro.Domain.ValueObjects
{
    public class CNPJ
    {
        public const int CnpjMaxLength = 14;

        public string Numero { get; private set; }

        protected CNPJ()
        {
        }

        public CNPJ(string cnpj)
        {
            // Turning null into an empty string means Numero is never null.
            if (cnpj == null)
            {
                cnpj = "";
            }

            // Whitespace-only input skips all checks and is stored as given.
            if (!string.IsNullOrWhiteSpace(cnpj))
            {
                cnpj = LimparCnpj(cnpj);

                Guard.ParaNullOuEmBrancoMensagemPadrao(cnpj, "CNPJ");
                Guard.ValidarTamanhoString(cnpj, CnpjMaxLength, CnpjMaxLength,
                    string.Format("O CNPJ deve conter {0} caracteres!", CnpjMaxLength));

                if (!ValidarNumero(cnpj))
                {
                    throw new ArgumentException("CNPJ inválido.", nameof(cnpj));
                }
            }

            Numero = cnpj;
        }

        private static string LimparCnpj(string cnpj)
        {
            // Uppercases the input and drops anything that is not a letter or digit, so "ab.12-3"
            // becomes "AB123".
            return new string(cnpj.ToUpper().Where(char.IsLetterOrDigit).ToArray());
        }

        public string RetornaCnpjFormatado()
        {
            if (string.IsNullOrEmpty(this.Numero))
            {
                return this.Numero;
            }

            // Splits the 14 characters as 2.3.3/4-2.
            return this.Numero.Substring(0, 2) + "."
                   + this.Numero.Substring(2, 3) + "."
                   + this.Numero.Substring(5, 3) + "/"
                   + this.Numero.Substring(8, 4) + "-"
                   + this.Numero.Substring(12, 2);
        }

        private static int ConverterCharParaNumero(char c)
        {
            // Digits map to 0 through 9. A letter maps to its character-code distance from '0', so
            // 'A' gives 17.
            return c - '0';
        }

        public static bool ValidarNumero(string cnpj)
        {
            if (string.IsNullOrWhiteSpace(cnpj))
                return false;

            cnpj = LimparCnpj(cnpj);

            if (cnpj.Length != CnpjMaxLength)
                return false;

            // char.IsLetterOrDigit also accepts non-ASCII letters, and this pattern rejects them.
            if (!Regex.IsMatch(cnpj, "^[A-Z0-9]{" + CnpjMaxLength + "}$"))
                return false;

            // Strings made of one repeated character, such as fourteen zeros, are refused.
            if (cnpj.Distinct().Count() == 1)
                return false;

            if (cnpj.All(c => c == cnpj[0]))
                return false;

            int[] multiplicadores1 = new int[] { 5, 4, 3, 2, 9, 8, 7, 6, 5, 4, 3, 2 };
            int[] multiplicadores2 = new int[] { 6, 5, 4, 3, 2, 9, 8, 7, 6, 5, 4, 3, 2 };

            string tempCnpj = cnpj.Substring(0, 12);
            int soma = 0;

            for (int i = 0; i < 12; i++)
            {
                soma += ConverterCharParaNumero(tempCnpj[i]) * multiplicadores1[i];
            }

            int resto = soma % 11;

            // A remainder below 2 gives 0, otherwise 11 minus the remainder. A sum of 101 leaves
            // remainder 2, giving 9.
            int digito1 = resto < 2 ? 0 : 11 - resto;
            // Appending the first digit makes the second pass weigh 13 characters.
            tempCnpj += digito1;

            soma = 0;
            for (int i = 0; i < 13; i++)
            {
                soma += ConverterCharParaNumero(tempCnpj[i]) * multiplicadores2[i];
            }

            resto = soma % 11;
            int digito2 = resto < 2 ? 0 : 11 - resto;
            string verificador = string.Format("{0}{1}", digito1, digito2);

            // The computed check digits are always numeric, so a number ending in letters fails.
            return cnpj.EndsWith(verificador);
        }
    }
}
