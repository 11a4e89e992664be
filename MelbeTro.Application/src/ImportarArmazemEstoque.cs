/*
 * Imports stock warehouses from a spreadsheet sent as text, where only the part after the first
 * comma is Base64-decoded. Each row becomes one ArmazemEstoque for the given place, with the flag
 * set true. Columns A, B, D and C feed codigo, descricao, abreviacao and emus, in that order.
 */
using System;
using System.Data;
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.Entities;
using MelbeTro.Helpers;

namespace MelbeTro.Application
{
    public class ImportarArmazemEstoque
    {
        public bool Importar(int empresa, long local, string dados)
        {
            var conteudo = Convert.FromBase64String(dados.Split(',')[1]);
            var planilha = ExcelHelper.PlanilhaParaDataTable(conteudo);

            var armazemRepositorio = new ArmazemEstoqueRepository(new MelbeTroContext());

            foreach (DataRow row in planilha.Rows)
            {
                var _local = local;
                var codigo = row[0].ToString();
                var descricao = row[1].ToString();
                var abreviacao = row[3].ToString();
                var emus = row[2].ToString();
                var _uf = true;

                var entidade = new ArmazemEstoque(_local, codigo, descricao, abreviacao, emus, _uf);

                armazemRepositorio.Inserir(entidade);

                // Each row is committed on its own, so a row that fails leaves the earlier rows
                // saved, and the exception reaches the caller.
                armazemRepositorio.Commit();
            }


            return true;
        }

        public bool TipoEntidade(string entidade)
        {
            return entidade.ToLower() == "armazemestoque";
        }
    }
}
