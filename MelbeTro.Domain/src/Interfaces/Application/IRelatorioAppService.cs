/*
 * Contract for reports identified by Guid: list per company and local or list the fixed system
 * ones, do CRUD through dynamic payloads, send by email, and fetch report data.
 */
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.Entities;
using System;
using System.Linq;
using System.Collections.Generic;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IRelatorioAppService
    {
       IQueryable<Relatorio> Listar(int codigoEmpresa, long codigoLocal, dynamic parametros);

       IQueryable<Relatorio> ListarRelatorioFixoSistema(dynamic parametros);

       Relatorio BuscarPorId(Guid idRelatorio);

       Relatorio Incluir(dynamic dadosRelatorio);

       Relatorio Editar(dynamic dadosRelatorio);

       Relatorio Excluir(dynamic dadosRelatorio);

       bool EnviarRelatorioPorEmail(dynamic dadosRelatorioEnvio);

       /// <summary>
       /// Data comes back as a list of string-keyed dictionaries. Company, local and custom-field
       /// code are nullable, and both trailing strings default to null.
       /// </summary>
       List<Dictionary<string, object>> RetornaDadosRelatorio(Guid idRelatorio, int? codigoEmpresa, long? codigoLocal, int? codigoEnumCampoPersonalizado, 
                                                             dynamic filtros, string listaDataSourceAdd = null, string filtrosCampoAdicional = null);
    }
}
