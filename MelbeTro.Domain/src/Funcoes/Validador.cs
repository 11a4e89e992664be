using MelbeTro.Domain.ValueObjects;
using MelbeTro.Helpers;

namespace MelbeTro.Domain.Funcoes
{
    public static class Validador
    {
        /// <summary>
        /// True when the text, with its punctuation removed, is a CNPJ with valid check digits; a
        /// CPF or any other length gives false.
        /// </summary>
        public static bool ValidarCnpj(string cnpj)
        {
            cnpj = TextoHelper.RetornaNumeros(cnpj ?? "");
            return cnpj.Length == CNPJ.CnpjMaxLength && CNPJ.ValidarNumero(cnpj);
        }
    }
}
