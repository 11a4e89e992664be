/*
 * Looks up SEFAZ technical standard records by description, with optional state and model filters,
 * and supplies the full list for sync. Both methods read through NormaTecnicaSefazRepository over
 * the context the service holds, which the caller can pass in or the constructor creates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Domain.Interfaces.Repositories;
using MelbeTro.Data.Repositories;
using MelbeTro.Data.Context;
using MelbeTro.Domain.DTO;
using MelbeTro.Helpers;
using MelbeTro.Domain.DTO.PdvSincro;
using MelbeTro.Agents;

namespace MelbeTro.Application
{
    public class NormaTecnicaSefazAppService : EntidadeDownloadAppService, INormaTecnicaSefazAppService
    {
        private MelbeTroContext _contexto;
        public NormaTecnicaSefazAppService(MelbeTroContext contexto = null)
        {
            // With null the service builds its own context; passing one shares it with the caller.
            this._contexto = contexto ?? new MelbeTroContext();
        }

        public NormaTecnicaSefaz Buscar(string descricaoNormaTecnica, string uf = null, string modelo = null)
        {
            NormaTecnicaSefazRepository repositorio = new NormaTecnicaSefazRepository(this._contexto);
            List<object> listaParametros = new List<object>();
            listaParametros.Add(descricaoNormaTecnica);
            // uf and modelo are added even when null, so {1} and {2} always point at the same
            // slots; their placeholders are written into the SQL only for non-empty values.
            listaParametros.Add(uf);
            listaParametros.Add(modelo);

            string comandoSql = @"select * from normatecnicasefaz where nts_descricao = {0}";
            if (!String.IsNullOrEmpty(uf))
            {
                comandoSql = comandoSql + @" and nts_uf = {1}";
            }
            if (!String.IsNullOrEmpty(modelo))
            {
                comandoSql = comandoSql + @" and nts_modelo = {2}";
            }

            // Returns the first matching record, or null when none matches.
            return repositorio.ComandoSql(comandoSql, listaParametros).DefaultIfEmpty(null).FirstOrDefault();
        }

        public override RetornoSincroDTO DownloadDados(int codigoEmpresa, long codigoLocal, DateTime? dataSincro = default(DateTime?), int pagina = 0, int nroRegistros = 0)
        {
            RetornoSincroDTO retorno = new RetornoSincroDTO();
            NormaTecnicaSefazRepository rep = new NormaTecnicaSefazRepository(_contexto);
            // dados carries every row from ListarTodos with no paging, while total is set to 1.
            retorno.dados = rep.ListarTodos();
            retorno.total = 1;
            return retorno;
            
        }
    }
}
