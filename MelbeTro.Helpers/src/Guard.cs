using System;
using System.Linq;

namespace MelbeTro.Helpers
{
    /// <summary>
    /// Argument checks used by the entity setters: each one throws an ArgumentException carrying
    /// the caller's message when the value is refused, and does nothing otherwise.
    /// </summary>
    public static class Guard
    {
        private static void Falhar(string mensagem)
        {
            throw new ArgumentException(mensagem);
        }

        /// <summary>An id is valid when it is greater than zero.</summary>
        public static void ParaIdValido(long id, string mensagem)
        {
            if (id <= 0)
                Falhar(mensagem);
        }

        public static void ParaIdValido(long? id, string mensagem)
        {
            if (id == null || id <= 0)
                Falhar(mensagem);
        }

        /// <summary>Form that takes the field name first; the message is built from it.</summary>
        public static void ParaIdValido(string campo, long id)
        {
            ParaIdValido(id, "O " + campo + " é inválido!");
        }

        public static void ParaNullOuEmBranco(object valor, string mensagem)
        {
            if (valor == null || (valor is string texto && string.IsNullOrWhiteSpace(texto)))
                Falhar(mensagem);
        }

        /// <summary>Same check, with the standard message built from the field name.</summary>
        public static void ParaNullOuEmBrancoMensagemPadrao(object valor, string campo)
        {
            ParaNullOuEmBranco(valor, "O campo " + campo + " deve ser informado!");
        }

        /// <summary>A value is valid when it is informed and greater than zero.</summary>
        public static void ParaValorValido(decimal? valor, string mensagem)
        {
            if (valor == null || valor <= 0)
                Falhar(mensagem);
        }

        public static void ParaValorValido(long? valor, string mensagem)
        {
            if (valor == null || valor <= 0)
                Falhar(mensagem);
        }

        public static void ParaValorValido(double? valor, string mensagem)
        {
            if (valor == null || valor <= 0)
                Falhar(mensagem);
        }

        public static void ParaValorValidoMaiorZero(decimal? valor, string mensagem)
        {
            ParaValorValido(valor, mensagem);
        }

        public static void ParaValorValidoMaiorZero(long? valor, string mensagem)
        {
            ParaValorValido(valor, mensagem);
        }

        public static void ParaValorValidoMaiorZero(double? valor, string mensagem)
        {
            ParaValorValido(valor, mensagem);
        }

        /// <summary>Refuses negative values; zero passes.</summary>
        public static void ParaValorNegativo(long valor, string mensagem)
        {
            if (valor < 0)
                Falhar(mensagem);
        }

        public static void ParaValorNegativo(decimal valor, string mensagem)
        {
            if (valor < 0)
                Falhar(mensagem);
        }

        public static void ParaValorNegativo(decimal? valor, string mensagem)
        {
            if (valor < 0)
                Falhar(mensagem);
        }

        public static void ParaValorNegativo(double valor, string mensagem)
        {
            if (valor < 0)
                Falhar(mensagem);
        }

        /// <summary>A positive value is greater than zero.</summary>
        public static void ParaValorPositivo(long valor, string mensagem)
        {
            if (valor <= 0)
                Falhar(mensagem);
        }

        public static void ParaValorPositivo(decimal valor, string mensagem)
        {
            if (valor <= 0)
                Falhar(mensagem);
        }

        public static void ParaValorPositivoMaiorZero(long valor, string mensagem)
        {
            ParaValorPositivo(valor, mensagem);
        }

        public static void ParaValorPositivoMaiorZero(decimal valor, string mensagem)
        {
            ParaValorPositivo(valor, mensagem);
        }

        /// <summary>Refuses a text longer than tamanhoMaximo; null passes.</summary>
        public static void ValidarTamanhoString(string valor, int tamanhoMaximo, string mensagem)
        {
            if (valor != null && valor.Length > tamanhoMaximo)
                Falhar(mensagem);
        }

        /// <summary>Refuses a text whose length is outside tamanhoMinimo..tamanhoMaximo; null counts as empty.</summary>
        public static void ValidarTamanhoString(string valor, int tamanhoMinimo, int tamanhoMaximo, string mensagem)
        {
            var tamanho = valor?.Length ?? 0;
            if (tamanho < tamanhoMinimo || tamanho > tamanhoMaximo)
                Falhar(mensagem);
        }

        /// <summary>Form that takes the field name first; the message is built from it.</summary>
        public static void ValidarTamanhoString(string campo, string valor, int tamanhoMaximo)
        {
            ValidarTamanhoString(valor, tamanhoMaximo, "O campo " + campo + " deve conter no máximo " + tamanhoMaximo + " caracteres!");
        }

        public static void ValidarTamanhoString(string campo, string valor, int tamanhoMinimo, int tamanhoMaximo)
        {
            var mensagem = tamanhoMinimo == tamanhoMaximo
                ? "O campo " + campo + " deve conter " + tamanhoMaximo + " caracteres!"
                : "O campo " + campo + " deve conter entre " + tamanhoMinimo + " e " + tamanhoMaximo + " caracteres!";
            ValidarTamanhoString(valor, tamanhoMinimo, tamanhoMaximo, mensagem);
        }

        /// <summary>Refuses a value outside valorMinimo..valorMaximo (both ends accepted).</summary>
        public static void ValidarValoresEntre(long valor, long valorMinimo, long valorMaximo, string mensagem)
        {
            if (valor < valorMinimo || valor > valorMaximo)
                Falhar(mensagem);
        }

        public static void ValidarValoresEntre(decimal valor, decimal valorMinimo, decimal valorMaximo, string mensagem)
        {
            if (valor < valorMinimo || valor > valorMaximo)
                Falhar(mensagem);
        }

        /// <summary>Accepts a value inside either of the two ranges.</summary>
        public static void ValidarValoresEntre(long valor, long valorMinimo, long valorMaximo, long valorMinimo2, long valorMaximo2, string mensagem)
        {
            if ((valor < valorMinimo || valor > valorMaximo) && (valor < valorMinimo2 || valor > valorMaximo2))
                Falhar(mensagem);
        }

        /// <summary>
        /// Checks the access key of an NF-e: 44 digits whose last one is the modulo-11 check digit
        /// of the first 43 (weights 2 to 9 from the right; a remainder of 0 or 1 gives 0).
        /// </summary>
        public static void VerificarDvChaveNfe(string chaveNfe)
        {
            var chave = TextoHelper.RetornaNumeros(chaveNfe);
            if (chave == null || chave.Length != 44)
                Falhar("A chave de acesso da NF-e deve conter 44 dígitos!");

            if (NFeHelper.CalcularDvChaveAcesso(chave.Substring(0, 43)) != chave[43] - '0')
                Falhar("O dígito verificador da chave de acesso da NF-e é inválido!");
        }
    }
}
