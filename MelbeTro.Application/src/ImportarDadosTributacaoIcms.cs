/*
 * Imports ICMS taxation rules from a spreadsheet passed as a comma-separated string whose second
 * part is Base64, read into a DataTable. Each row becomes a TributacaoIcms and a linked
 * IcmsOrigemDestino. Each one is saved and committed on its own, so rows processed before a
 * failing one stay stored. TipoEntidade lets a caller pick this importer by entity name.
 */
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.Entities;
using MelbeTro.Helpers;
using System;
using System.Data;
using System.Web;

namespace MelbeTro.Application
{
    public class ImportarDadosTributacaoIcms
    {


        public bool Importar(int empresa, long local, string dados)
        {
            var planilha = ExcelHelper.PlanilhaParaDataTable(Convert.FromBase64String(dados.Split(',')[1]));
            var repTributacao = new TributacaoIcmsRepository(new MelbeTroContext());
            var repIcms = new IcmsOrigemDestinoRepository(new MelbeTroContext());
            // Rate cells are read once before any row is saved, so a bad rate stops the import
            // before anything is committed.
            foreach (DataRow item in planilha.Rows)
            {
                Convert.ToDecimal(item[5], System.Globalization.CultureInfo.InvariantCulture);
                Convert.ToDecimal(item[6], System.Globalization.CultureInfo.InvariantCulture);
                Convert.ToDecimal(item[7], System.Globalization.CultureInfo.InvariantCulture);
            }
            foreach (DataRow item in planilha.Rows)
            {
                // Only the exact text "SIM" turns on base reduction; "Sim", "sim" or a blank cell
                // give false.
                var trb_reducaoBC = item[9].ToString() == "SIM" ? true : false;
                var t = new TributacaoIcms(empresa, item[0].ToString(), trb_reducaoBC);
                repTributacao.Inserir(t);
                // Commit runs before t.icm_id is read for the origin/destination record below.
                repTributacao.Commit();

                // Either spelling of "não possui", in any letter case, means no state and stores
                // null.
                string trbORigem = item[2].ToString().ToUpper() == "NÃO POSSUI" || item[2].ToString().ToUpper() == "NAO POSSUI" ? null : item[2].ToString();
                string trbDestino = item[1].ToString().ToUpper() == "NÃO POSSUI" || item[1].ToString().ToUpper() == "NAO POSSUI" ? null : item[1].ToString();
                // Rates are given as percentages and stored as fractions, e.g. 18 in column F
                // becomes 0.18.
                var icms = new IcmsOrigemDestino(t.icm_id, trbDestino, trbORigem, item[3].ToString(), item[4].ToString(),
                    Convert.ToDecimal(item[5], System.Globalization.CultureInfo.InvariantCulture) / 100, Convert.ToDecimal(item[6], System.Globalization.CultureInfo.InvariantCulture) / 100, Convert.ToDecimal(item[7], System.Globalization.CultureInfo.InvariantCulture) / 100, item[8].ToString());
                repIcms.Inserir(icms);
                repIcms.Commit();
            }

            // Returns true whenever no exception escapes; conversion or save errors propagate to
            // the caller.
            return true;
        }

        public bool TipoEntidade(string entidade)
        {
            return entidade.ToLower() == "tributacaoicms";
        }
    }
}
