/*
 * Lists boleto instructions by building one SQL string with optional bank and description filters
 * and running it through InstrucaoBoletoRepository.ComandoSql.
 */
using System;
using System.Data.SqlClient;
using System.Linq;
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Data.UoW;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;

namespace MelbeTro.Application
{
    public class InstrucaoBoletoAppService : IInstrucaoBoletoAppService
    {
        public IQueryable<InstrucaoBoleto> Listar(string codigoBanco = null, string filtro = null)
        {
            InstrucaoBoletoRepository insRepo = new InstrucaoBoletoRepository(new MelbeTroContext());

            // 'where 1 = 1' lets each optional filter be appended with ' and ...' without tracking
            // whether a condition already exists.
            string sql = "Select isp_id, ban_id, isp_codigo, isp_descricao from InstrucaoBoleto where 1 = 1";

            if (!string.IsNullOrEmpty(codigoBanco))
            {
                // Single quotes are doubled, so O'Brien becomes O''Brien inside the literal.
                sql = sql + " and ban_id = '" + codigoBanco.Replace("'", "''") + "'";
            }

            if (!string.IsNullOrEmpty(filtro))
            {
                // ilike matches without regard to case, and the surrounding % finds the filter
                // anywhere in the description.
                sql = sql + " and isp_descricao ilike '%" + filtro.Replace("'", "''") + "%'";
            }

            return insRepo.ComandoSql(sql);
        }
    }
}
