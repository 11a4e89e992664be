/*
 * Imports fiscal series from a spreadsheet sent as text. The Base64 part of `dados` is decoded and
 * turned into a DataTable by ExcelHelper. Each row becomes a SerieFiscal queued on one repository.
 * Every insert is committed together at the end, so an exception on any row leaves the method
 * before Commit runs.
 */
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Helpers;
using System.Data;

namespace MelbeTro.Application
{
    /// <summary>
    /// Columns: 1 model description, 2 series, 3 and 5 integers, 4 issuer enum.
    /// </summary>
    public class ImportarDadosSerieFiscal
    {
        public bool Importar(int empresa, long local, string dados)
        {
            // Split(',')[1] keeps the text between the first and second comma. For example,
            // 'x;base64,AAAA' yields 'AAAA'. A string with no comma throws
            // IndexOutOfRangeException.
            var planilha = ExcelHelper.PlanilhaParaDataTable(System.Convert.FromBase64String(dados.Split(',')[1]));

            var repositorioSerieFiscal = new SerieFiscalRepository(new MelbeTroContext());

            foreach (DataRow linha in planilha.Rows)
            {
                string codMdocFiscal = null;


                var repositorioModeloDocFiscal = new ModeloDocFiscalRepository(new MelbeTroContext());

                // The lookup opens a new context on every row; an unmatched model leaves the id
                // null.
                var modeloDocFiscal = repositorioModeloDocFiscal.Buscar(m => m.mdf_descricao == linha[1].ToString());

                repositorioModeloDocFiscal.Dispose();

                if (modeloDocFiscal != null)
                {
                    codMdocFiscal = modeloDocFiscal.mdf_id;
                }


                // Columns 3 and 5 go through Convert.ToInt32, so a blank or non-numeric cell
                // throws. Column 4 is cast to EmitenteDocumento with no range check.
                var serieFiscal = new Domain.Entities.SerieFiscal(codMdocFiscal,
                                                        local,
                                                        linha[2].ToString(),
                                                        System.Convert.ToInt32(linha[3]),
                                                        (Domain.Enuns.EmitenteDocumento)System.Convert.ToInt32(linha[4]),
                                                        System.Convert.ToInt32(linha[5]),
                                                        true,
														0);

                repositorioSerieFiscal.Inserir(serieFiscal);

            }
            // A single commit for every row.
            repositorioSerieFiscal.Commit();
            // Always returns true; any failure surfaces as an exception instead.
            return true;
        }
        
        public bool TipoEntidade(string entidade)
        {
            // The comparison ignores case through ToLower, so 'SerieFiscal' and 'SERIEFISCAL' both
            // return true.
            return entidade.ToLower() == "seriefiscal";
        }
    }
}
