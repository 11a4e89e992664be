/*
 * Wraps an individual taxpayer number (CPF) of 11 digits. The constructor extracts the digits,
 * checks the length and verifies the check digits with ValidarNumero, and throws when they do not
 * match. Null or empty input is stored unchanged. The formatting method prints the number as
 * 3.3.3-2.
 */
using System;
using MelbeTro.Helpers;

namespace MelbeTro.Domain.ValueObjects
{
    public class CPF
    {
        public const int CpfMaxLength = 11;

        public string Numero { get; set; }

        protected CPF()
        {
        }

        public CPF(string cpf)
        {
            // Null or empty input skips validation, so Numero can end up null or empty.
            if (!string.IsNullOrEmpty(cpf))
            {
                cpf = cpf.RetornaNumeros();

                Guard.ParaNullOuEmBrancoMensagemPadrao(cpf, "CPF");
                Guard.ValidarTamanhoString(cpf, CpfMaxLength, CpfMaxLength,
                    "O CPF deve conter " + CpfMaxLength + " caracteres!");

                if (!ValidarNumero(cpf))
                {
                    throw new Exception("O CPF informado é inválido!");
                }
            }

            Numero = cpf;
        }

        public string RetornaCpfFormatado()
        {
            if (!string.IsNullOrEmpty(this.Numero))
            {
                // For example, 12345678901 becomes 123.456.789-01.
                return this.Numero.Substring(0, 3) + "."
                       + this.Numero.Substring(3, 3) + "."
                       + this.Numero.Substring(6, 3) + "-"
                       + this.Numero.Substring(9, 2);
            }

            return this.Numero;
        }

        public static bool ValidarNumero(string cpf)
        {
            // Repeating the digit extraction and length guard lets callers pass raw input
            // directly.
            cpf = cpf.RetornaNumeros();

            Guard.ValidarTamanhoString(cpf, CpfMaxLength, CpfMaxLength,
                "O CPF deve conter " + CpfMaxLength + " caracteres!");

            // Any repeated-digit string yields its own digit twice in the checksum, so these
            // strings are refused explicitly.
            if (cpf == "00000000000" ||
                cpf == "11111111111" ||
                cpf == "22222222222" ||
                cpf == "33333333333" ||
                cpf == "44444444444" ||
                cpf == "55555555555" ||
                cpf == "66666666666" ||
                cpf == "77777777777" ||
                cpf == "88888888888" ||
                cpf == "99999999999")
            {
                return false;
            }

            int[] multiplicador1 = new int[9] { 10, 9, 8, 7, 6, 5, 4, 3, 2 };
            // The first weight, 11, equals CpfMaxLength, which also serves as the modulus below.
            int[] multiplicador2 = new int[] { CpfMaxLength, 10, 9, 8, 7, 6, 5, 4, 3, 2 };
            cpf = cpf.Trim();
            cpf = cpf.Replace(".", "").Replace("-", "");

            if (cpf.Length != CpfMaxLength)
            {
                return false;
            }

            string tempCpf = cpf.Substring(0, 9);
            int soma = 0;

            for (int i = 0; i < 9; i++)
            {
                soma += int.Parse(tempCpf[i].ToString()) * multiplicador1[i];
            }

            int resto = soma % CpfMaxLength;

            // A remainder under 2 gives 0, otherwise 11 minus the remainder. A sum of 250 leaves
            // 8, giving 3.
            resto = resto < 2 ? 0 : CpfMaxLength - resto;

            string digito = resto.ToString();
            tempCpf = tempCpf + digito;
            soma = 0;

            for (int i = 0; i < 10; i++)
            {
                soma += int.Parse(tempCpf[i].ToString()) * multiplicador2[i];
            }

            resto = soma % CpfMaxLength;

            resto = resto < 2 ? 0 : CpfMaxLength - resto;

            // The two check digits are joined as text and compared with the end of the number.
            digito = digito + resto;

            return cpf.EndsWith(digito);
        }
    }
}
