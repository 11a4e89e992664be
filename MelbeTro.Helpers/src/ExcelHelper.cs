using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using ExcelDataReader;

namespace MelbeTro.Helpers
{
    public static class ExcelHelper
    {
        /// <summary>Heading rows of the import templates, above the first data row (sheet row 4).</summary>
        private const int LinhasCabecalho = 3;

        /// <summary>
        /// Reads the first sheet of a spreadsheet (xlsx or xls) into a table: one row per data row
        /// below the template's heading rows, columns by position, blank rows left out; a number cell
        /// as its invariant text ("7.25"), as the importers read a typed one.
        /// </summary>
        public static DataTable PlanilhaParaDataTable(byte[] planilha)
        {
            var tabela = new DataTable();
            using (var stream = new MemoryStream(planilha))
            using (var leitor = ExcelReaderFactory.CreateReader(stream))
            {
                var numeroLinha = 0;
                while (leitor.Read())
                {
                    numeroLinha++;
                    while (tabela.Columns.Count < leitor.FieldCount)
                        tabela.Columns.Add("Coluna" + (tabela.Columns.Count + 1), typeof(object));

                    if (numeroLinha <= LinhasCabecalho)
                        continue;

                    var valores = new object[tabela.Columns.Count];
                    for (var i = 0; i < leitor.FieldCount; i++)
                        valores[i] = leitor.GetValue(i) is double numero ? numero.ToString(CultureInfo.InvariantCulture) : leitor.GetValue(i);

                    if (valores.All(v => v == null || string.IsNullOrWhiteSpace(v.ToString())))
                        continue;

                    tabela.Rows.Add(valores);
                }
            }
            return tabela;
        }
    }
}
