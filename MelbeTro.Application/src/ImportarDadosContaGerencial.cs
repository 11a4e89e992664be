/*
 * Imports management accounts (ContaGerencial) from a base64 spreadsheet. For each row it finds
 * the DRE and the category by their descriptions, then queues an account for insertion, and one
 * Commit at the end stores them all. A description with no match leaves its id at 0 rather than
 * failing the row.
 */
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Helpers;
using System.Data;

namespace MelbeTro.Application
{
    public class ImportarDadosContaGerencial
    {
        public bool Importar(int empresa, long local, string dados)
        {
            // Takes the text after the first comma, as in a data URI, decodes it from base64 and
            // reads the workbook into a DataTable; a string without a comma throws.
            var planilha = ExcelHelper.PlanilhaParaDataTable(System.Convert.FromBase64String(dados.Split(',')[1]));

            var repositorioContaGerencial = new ContaGerencialRepository(new MelbeTroContext());

            foreach (DataRow linha in planilha.Rows)
            {
                long codigoDre = 0;
                long contaGerencialId = 0;

                // Each lookup uses a short-lived context that is disposed right after, separate
                // from the context that collects the inserts.
                var dreRepository = new DreRepository(new MelbeTroContext());
                var categoriaContaGerencialRepository = new CategoriaContaGerencialRepository(new MelbeTroContext());

                var dre = dreRepository.Buscar(d => d.dre_descricao == linha[1].ToString());
                var categoriaContaGerencial = categoriaContaGerencialRepository.Buscar(c => c.ctc_descricao == linha[2].ToString());

                dreRepository.Dispose();
                categoriaContaGerencialRepository.Dispose();

                if (dre != null)
                {
                    codigoDre = dre.dre_id;
                }

                if (categoriaContaGerencial != null)
                {
                    contaGerencialId = categoriaContaGerencial.ctc_id;
                }


                // Column 0 is not read; columns 3 to 5 go in as text, and column 6 becomes true
                // only for 'SIM' in any letter case.
                var contaGerencial = new Domain.Entities.ContaGerencial(empresa,
                                                         contaGerencialId,
                                                         codigoDre,
                                                         linha[3].ToString(),
                                                         linha[4].ToString(),
                                                         linha[5].ToString(),
                                                         linha[6].ToString().ToUpper() == "SIM"
                                                         ? true
                                                         : false);

                repositorioContaGerencial.Inserir(contaGerencial);

            }
            repositorioContaGerencial.Commit();
            return true;
        }

        public bool TipoEntidade(string entidade)
        {
            return entidade.ToLower() == "contagerencial";
        }
    }
}
