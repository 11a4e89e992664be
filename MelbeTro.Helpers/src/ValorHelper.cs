using System;
using System.Globalization;

namespace MelbeTro.Helpers
{
    /// <summary>Rounding and display of amounts (Brazilian format, whatever the machine's culture).</summary>
    public static class ValorHelper
    {
        private static readonly CultureInfo CulturaBrasil = new CultureInfo("pt-BR");

        /// <summary>
        /// Rounds to casasDecimais places. The next digit decides: from arredondarAPartirDe on the
        /// value goes up (away from zero), below it the rest is dropped. The default 5 is the
        /// usual half-up rounding of the tax documents. The result carries exactly casasDecimais
        /// places (50.00, not 50), as the fiscal layouts write it.
        /// </summary>
        public static decimal Arredondar(this decimal valor, int casasDecimais, int arredondarAPartirDe = 5)
        {
            var fator = (decimal)Math.Pow(10, casasDecimais);
            var absoluto = Math.Abs(valor);
            var truncado = Math.Truncate(absoluto * fator);
            var proximoDigito = (int)Math.Truncate((absoluto * fator - truncado) * 10);
            if (proximoDigito >= arredondarAPartirDe)
                truncado += 1;

            return Math.Sign(valor) * truncado / fator + new decimal(0, 0, 0, false, (byte)casasDecimais);
        }

        public static decimal? Arredondar(this decimal? valor, int casasDecimais, int arredondarAPartirDe = 5)
        {
            return valor.HasValue ? Arredondar(valor.Value, casasDecimais, arredondarAPartirDe) : (decimal?)null;
        }

        /// <summary>"R$ 1.234,56".</summary>
        public static string RetornarFormatado(this decimal valor, int qtdCasasDecimais = 2)
        {
            return "R$ " + RetornarFormatadoSemRS(valor, qtdCasasDecimais);
        }

        public static string RetornarFormatado(this decimal? valor, int qtdCasasDecimais = 2)
        {
            return RetornarFormatado(valor ?? 0, qtdCasasDecimais);
        }

        /// <summary>"1.234,56".</summary>
        public static string RetornarFormatadoSemRS(this decimal valor, int qtdCasasDecimais = 2)
        {
            return valor.ToString("N" + qtdCasasDecimais, CulturaBrasil);
        }

        public static string RetornarFormatadoSemRS(this decimal? valor, int qtdCasasDecimais = 2)
        {
            return RetornarFormatadoSemRS(valor ?? 0, qtdCasasDecimais);
        }
    }
}
