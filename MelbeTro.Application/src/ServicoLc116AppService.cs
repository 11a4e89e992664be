/*
 * Serves servicolc116 records, each joined to its gruposervicolc116 group description. They come
 * either as a filterable raw-SQL query for lookups or as the row set a synchronization download
 * sends: all rows, or only those changed after a given date.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.DTO.PdvSincro;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Helpers;

#endregion

namespace MelbeTro.Application
{
    public class ServicoLc116AppService : EntidadeDownloadAppService, IServicoLc116AppService
    {
         
        public IQueryable<ServicoLc116DTO> ListarTodos(string filtro)
        {
            List<object> parâmetros = new List<object>();
            var repository = new RepositoryBase<ServicoLc116DTO>(new MelbeTroContext());

            // The inner join leaves out any service whose gsv_id has no matching group row.
            string sql = @"SELECT servicolc116.csv_id, servicolc116.gsv_id, servicolc116.csv_descricao, gruposervicolc116.gsv_descricao from servicolc116" 
            + " INNER JOIN gruposervicolc116 ON servicolc116.gsv_id = gruposervicolc116.gsv_id";

            if (!string.IsNullOrEmpty(filtro))
            {
                parâmetros.Add("%" + filtro + "%");
                // The id test uses the text that TextoHelper.RetornaNumeros returns for the
                // filter. Both ilike tests bind {0} to "%filter%", so a filter "limp" matches any
                // service or group description containing it, in any letter case.
                sql += " WHERE servicolc116.csv_id = '" + TextoHelper.RetornaNumeros(filtro) + "' " +
                     "OR servicolc116.csv_descricao ilike {0} " +
                     "OR gruposervicolc116.gsv_descricao ilike {0} "; }

            return repository.ComandoSql(sql,parâmetros);
        }

        public override RetornoSincroDTO DownloadDados(int codigoEmpresa, long codigoLocal, DateTime? dataSincro = null, int pagina = 0, int nroRegistros = 0)
        {
            RetornoSincroDTO retorno = new RetornoSincroDTO() ;
            var repository = new ServicoLc116Repository(new MelbeTroContext());
            if( !dataSincro.HasValue ) {
                retorno.dados = repository.ListarTodos();
            } else {
                retorno.dados = repository
                .Consultar(f => f.data_sincro > dataSincro); 
            } 
            retorno.total = 1;
            return retorno;
        }
    }
}
