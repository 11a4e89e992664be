using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace MelbeTro.Helpers
{
    /// <summary>Date formats used in screens, receipts, SQL text and the TEF messages.</summary>
    public static class DataHelpers
    {
        private static readonly CultureInfo CulturaBrasil = new CultureInfo("pt-BR");

        /// <summary>"dd/MM/yyyy"; empty when there is no date.</summary>
        public static string RetornaData(this DateTime? data)
        {
            return data.HasValue ? data.Value.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture) : string.Empty;
        }

        public static string RetornaData(this DateTime data)
        {
            return RetornaData((DateTime?)data);
        }

        /// <summary>The date and its time to the whole second (the fraction of a second dropped), as stored in the local database.</summary>
        public static DateTime RetornaDataComHora(DateTime data)
        {
            return new DateTime(data.Year, data.Month, data.Day, data.Hour, data.Minute, data.Second, data.Kind);
        }

        /// <summary>"HH:mm".</summary>
        public static string RetornaHora(DateTime data)
        {
            return data.ToString("HH:mm", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The given day (text in the machine's, the Brazilian or the ISO form) at the current time of day; with no
        /// text, now.
        /// </summary>
        public static DateTime RetornaDataComHoraAtual(string data = null)
        {
            var agora = DateTime.Now;
            if (string.IsNullOrWhiteSpace(data))
                return agora;

            return LerData(data).Date.Add(agora.TimeOfDay);
        }

        /// <summary>"yyyy-MM-dd" from a date text; with no text, today.</summary>
        public static string RetornaDataInvertida(this string data)
        {
            var dia = string.IsNullOrWhiteSpace(data) ? DateTime.Today : LerData(data);
            return dia.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
        }

        /// <summary>The date read from its text (in the machine's, the Brazilian or the ISO form).</summary>
        public static DateTime ToDateTime(this string data)
        {
            return LerData(data);
        }

        /// <summary>"yyyy-MM-dd HH:mm:ss".</summary>
        public static string RetornaDataHoraInvertida(this DateTime data)
        {
            return data.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        }

        public static string RetornaDataHoraInvertida(this DateTime? data)
        {
            return data.HasValue ? RetornaDataHoraInvertida(data.Value) : string.Empty;
        }

        /// <summary>"yyyy-MM-dd HH:mm:ss", the form compared inside SQL text.</summary>
        public static string RetornaDataHoraPesquisaSql(DateTime? data)
        {
            return RetornaDataHoraInvertida(data);
        }

        /// <summary>"yyyyMMdd", the date form of the TEF (SiTef) messages.</summary>
        public static string RetornaDataInvertidaTef(DateTime data)
        {
            return data.ToString("yyyyMMdd", CultureInfo.InvariantCulture);
        }

        /// <summary>"HHmmss", the time form of the TEF (SiTef) messages.</summary>
        public static string RetornaHoraTef(DateTime data)
        {
            return data.ToString("HHmmss", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Breaks a text into lines of at most tamanhoLinha characters without cutting words (a
        /// word longer than a line is cut), numbered from 0.
        /// </summary>
        public static Dictionary<int, string> QuebrarPalavras(this string texto, int tamanhoLinha = 48)
        {
            var linhas = new Dictionary<int, string>();
            if (string.IsNullOrEmpty(texto))
                return linhas;

            var linha = new StringBuilder();
            foreach (var palavra in texto.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var resto = palavra;
                while (resto.Length > 0)
                {
                    var espaco = linha.Length > 0 ? 1 : 0;
                    if (linha.Length + espaco + resto.Length <= tamanhoLinha)
                    {
                        if (espaco == 1)
                            linha.Append(' ');
                        linha.Append(resto);
                        resto = string.Empty;
                    }
                    else if (linha.Length > 0)
                    {
                        linhas.Add(linhas.Count, linha.ToString());
                        linha.Clear();
                    }
                    else
                    {
                        linhas.Add(linhas.Count, resto.Substring(0, tamanhoLinha));
                        resto = resto.Substring(tamanhoLinha);
                    }
                }
            }
            if (linha.Length > 0)
                linhas.Add(linhas.Count, linha.ToString());

            return linhas;
        }

        private static DateTime LerData(string data)
        {
            DateTime resultado;
            if (DateTime.TryParse(data, CultureInfo.CurrentCulture, DateTimeStyles.None, out resultado)
                || DateTime.TryParse(data, CulturaBrasil, DateTimeStyles.None, out resultado))
                return resultado;

            return DateTime.Parse(data, CultureInfo.InvariantCulture);
        }
    }
}
