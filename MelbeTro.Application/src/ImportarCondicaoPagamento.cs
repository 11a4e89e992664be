/*
 * Imports payment conditions from a spreadsheet whose text after the first comma is Base64,
 * creating one CondicaoPagamento per row for the company. The name comes from column A and the
 * sale flag from column C. Each row is committed separately, and TipoEntidade matches
 * 'condicaopagamento' ignoring letter case.
 */
using System;
using System.Data;
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.Entities;
using MelbeTro.Helpers;

namespace MelbeTro.Application
{
    public class ImportarCondicaoPagamento
    {
        public bool Importar(int empresa, long local, string dados)
        {
            var conteudo = Convert.FromBase64String(dados.Split(',')[1]);
            var planilha = ExcelHelper.PlanilhaParaDataTable(conteudo);

            var condicaoRepositorio = new CondicaoPagamentoRepository(new MelbeTroContext());

            foreach (DataRow row in planilha.Rows)
            {
                var condicao = row[0].ToString();
                // Convert.ToBoolean accepts only 'True' or 'False' in any letter case, so text
                // such as 'SIM' throws a FormatException.
                var venda = Convert.ToBoolean(row[2].ToString());

                var entidade = new CondicaoPagamento(empresa, condicao, venda, null, null);

                condicaoRepositorio.Inserir(entidade);

                condicaoRepositorio.Commit();
            }


            return true;
        }

        public bool TipoEntidade(string entidade)
        {
            return (entidade.ToLower() == "condicaopagamento");
        }
    }
}
