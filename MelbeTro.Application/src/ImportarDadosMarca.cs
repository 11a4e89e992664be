/*
 * Imports brands (Marca) from a base64 spreadsheet: each row gives the name in column 0 and a
 * 'SIM'/other flag in column 1. Rows are queued on one repository and written by the single Commit
 * after the loop, and the method returns true whenever no exception escapes.
 */
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.ValueObjects;
using MelbeTro.Helpers;
using System.Data;
using System.Data.Entity.Validation;
using System.Data.SqlClient;

namespace MelbeTro.Application
{
    public class ImportarDadosMarca
    {
        public bool Importar(int empresa, long local, string dados)
        {
            // Only the segment after the first comma is decoded, so a data-URI prefix is dropped.
            var planilha = ExcelHelper.PlanilhaParaDataTable(System.Convert.FromBase64String(dados.Split(',')[1]));

            var repositorioMarca = new MarcaRepository(new MelbeTroContext());

            foreach (DataRow linha in planilha.Rows)
            {


                var marca = new Domain.Entities.Marca(empresa,                                                         
                                                        linha[0].ToString(),                                                                                                               
                                               linha[1].ToString().ToUpper() == "SIM"
                                                        ? true
                                                        : false);

                repositorioMarca.Inserir(marca);
                
            }
            repositorioMarca.Commit();
            return true;
        }

        public bool TipoEntidade(string entidade)
        {
            return entidade.ToLower() == "marca";
        }
    }
}
