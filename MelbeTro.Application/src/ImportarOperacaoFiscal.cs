/*
 * Imports fiscal operations. The base64 text after the first comma is decoded, ExcelHelper turns
 * it into a DataTable, and one OperacaoFiscal is built per row from fixed columns. Each row is
 * inserted and committed through a repository on its own new MelbeTroContext, with no unit of work
 * or rollback. Any conversion error escapes to the caller; true is returned once all rows are
 * done.
 */
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Data.UoW;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Enuns;
using MelbeTro.Helpers;
using System;
using System.Data;

namespace MelbeTro.Application
{
    public class ImportarOperacaoFiscal
    {
        public bool Importar(int empresa, long local, string dados)
        {
            byte[] array =
                Convert.FromBase64String(dados.Split(',')[1]);

            var data = ExcelHelper.PlanilhaParaDataTable(array);


            OperacaoFiscalRepository opfRepo = new OperacaoFiscalRepository(new MelbeTroContext());


            foreach (DataRow item in data.Rows)
            {
                // Convert.ToBoolean accepts only "True" or "False" text in any case, so "SIM" or
                // "1" throws FormatException.
                var opf_movimenta_estoque = Convert.ToBoolean(item[1].ToString());
                var opf_gera_financeiro = Convert.ToBoolean(item[3].ToString());
                var opf_compra = Convert.ToBoolean(item[5].ToString());
                var opf_venda = Convert.ToBoolean(item[4].ToString());
                var opf_exterior = Convert.ToBoolean(item[2].ToString());
                // Column G is read as an integer and cast directly to IndicadorPresenca.
                var opf_finalidade_emissao = Convert.ToInt32(item[6].ToString());
                var opf_preco_form_custo = Convert.ToBoolean(item[11].ToString());
                var opf_preco_fixo = Convert.ToBoolean(item[10].ToString());
                var opf_id = Convert.ToInt64(item[8].ToString());
                var idt_id = Convert.ToInt32(item[7].ToString());


                OperacaoFiscal opfVo =
                new OperacaoFiscal(
                   local,
                   idt_id,
                    opf_id,
                    null,
                    true,
                    opf_movimenta_estoque,
                    opf_gera_financeiro,
                    opf_compra,
                    opf_venda,
                    opf_exterior,
                    (IndicadorPresenca)opf_finalidade_emissao,
                    opf_preco_fixo,
                    opf_preco_form_custo, null, TipoPrecoUtilizar.NaoConsiderar, null
                  );


                opfRepo.Inserir(opfVo);
                // Committed per row, so rows before a failing one have already been committed.
                opfRepo.Commit();


            }
            return true;
        }
        /// <summary>
        /// The name is lower-cased first, so "OperacaoFiscal" matches.
        /// </summary>
        public bool TipoEntidade(string entidade)
        {
            return entidade.ToLower() == "operacaofiscal";
        }
    }
}
