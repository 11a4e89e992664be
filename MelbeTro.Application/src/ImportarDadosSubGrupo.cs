/*
 * Decodes a base64 spreadsheet and builds one subgroup per row. Column 0 gives the text, column 1
 * the group code and column 2 the flag. Each row's group code is looked up among the company's
 * active groups, and only matched rows are inserted. A single commit follows the loop.
 */
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.Entities;
using MelbeTro.Helpers;
using System;
using System.Data;

namespace MelbeTro.Application
{
    public class ImportarDadosSubGrupo
    {

        public bool Importar(int empresa, long local, string dados)
        {
            var partes = dados.Split(',');
            // Input is expected as a data URL, "prefix,base64"; only the part after the first
            // comma is decoded. Without a comma, partes[1] throws.
            DataTable tabela = ExcelHelper.PlanilhaParaDataTable(Convert.FromBase64String(partes[1]));
            var repSubgrupo = new SubgrupoRepository(new MelbeTroContext());
            foreach (DataRow dr in tabela.Rows)
            {
                var repGrupo = new GrupoRepository(new MelbeTroContext());
                // Column 1 is parsed as an int and widened to long, so a non-numeric cell throws.
                long codigoGrupo = Convert.ToInt32(dr[1].ToString());
                var grupoConsulta = repGrupo.Buscar(g => g.emp_id == empresa && g.gru_id == codigoGrupo && g.gru_ativo == true);
                repGrupo.Dispose();

                // Rows with no matching active group are skipped without any error.
                if (grupoConsulta != null)
                {

                    // Column 2 gives true only for "SIM" in any letter case, so "sim" counts and
                    // anything else is false.
                    var subgrupo = new Subgrupo(grupoConsulta.gru_id, dr[0].ToString(), dr[2].ToString().ToUpper() == "SIM" ? true : false);

                    repSubgrupo.Inserir(subgrupo);
                }
            }
            repSubgrupo.Commit();
            return true;
        }

        public bool TipoEntidade(string entidade)
        {
            if (entidade.ToLower() == "subgrupo") return true;
            return false;
        }
    }
}
