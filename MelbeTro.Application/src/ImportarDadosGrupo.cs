/*
 * Imports groups from a base64 spreadsheet: column 0 is the name, and column 1 is true only for
 * 'SIM' in any letter case, e.g. 'sim' → true, 'Não' → false. All rows are inserted through one
 * repository and committed once, and the method returns true unless it throws.
 */
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Helpers;
using System.Data;

namespace MelbeTro.Application
{
    public class ImportarDadosGrupo
    {
        public bool Importar(int empresa, long local, string dados)
        {
            var planilha = ExcelHelper.PlanilhaParaDataTable(System.Convert.FromBase64String(dados.Split(',')[1]));

            var repositorioGrupo = new GrupoRepository(new MelbeTroContext());

            foreach (DataRow linha in planilha.Rows)
            {

                var grupo = new Domain.Entities.Grupo(empresa, 
                                                        linha[0].ToString(),                                                                                                               
                                                        linha[1].ToString().ToUpper() == "SIM"
                                                        ? true
                                                        : false);

                repositorioGrupo.Inserir(grupo);

            }
            repositorioGrupo.Commit();
            return true;
        }


        public bool TipoEntidade(string entidade)
        {
            // Compares case-insensitively, so 'Grupo' matches; a null name throws.
            return entidade.ToLower() == "grupo";
        }
    }
}
