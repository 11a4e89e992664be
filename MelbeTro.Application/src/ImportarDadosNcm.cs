/*
 * Imports NCM rows from a spreadsheet sent as a base64 data string, turning each row into an Ncm
 * entity for the given company. All rows are inserted first and then saved with one commit.
 */
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.ValueObjects;
using MelbeTro.Helpers;
using System.Data;

namespace MelbeTro.Application
{
    /// <summary>
    /// Columns: 0 code, 1 and 2 descriptions passed in swapped order, 3 and 4 texts, 5 rate in
    /// percent.
    /// </summary>
    public class ImportarDadosNcm
    {
        public bool Importar(int empresa, long local, string dados)
        {
            // Only the text after the first comma is decoded, as in a "prefix,base64" data string.
            // Input with no comma throws before any row is read.
            var planilha = ExcelHelper.PlanilhaParaDataTable(System.Convert.FromBase64String(dados.Split(',')[1]));

            var repositorioNcm = new NcmRepository(new MelbeTroContext());

            foreach (DataRow linha in planilha.Rows)
            {
                // The NCM value object may reject a malformed code, which aborts the whole import.
                var ncmCodigo = new NCM(linha[0].ToString());

                var ncm = new Domain.Entities.Ncm(empresa,
                                                    ncmCodigo,
                                                    linha[2].ToString(), 
                                                    linha[1].ToString(),
                                                    System.Convert.ToDecimal(linha[5], System.Globalization.CultureInfo.InvariantCulture) / 100,
                                                    linha[3].ToString(),
                                                    linha[4].ToString(),
                                                    true);

                repositorioNcm.Inserir(ncm);                                                            
            }

            // Because the only commit comes after the loop, a row that throws leaves nothing from
            // this import saved.
            repositorioNcm.Commit();

            return true;
        }
        
        public bool TipoEntidade(string entidade)
        {
            // The entity name is compared without regard to case, so "NCM" and "Ncm" both match.
            return entidade.ToLower() == "ncm";
        }
    }
}
