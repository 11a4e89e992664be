/*
 * Declares DataSourceRelatorios operations: a full list, lookup by Guid, and create, edit and
 * remove from a dynamic payload. Each of the last three returns the affected entity.
 */
using System;
using System.Collections.Generic;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IDataSourceRelatoriosAppService
    {
        IList<DataSourceRelatorios> Listar();
        DataSourceRelatorios BuscarPorId(Guid idDataSourceRelatorios);
        DataSourceRelatorios Incluir(dynamic dadosDataSourceRelatorios);
        DataSourceRelatorios Editar(dynamic dadosDataSourceRelatorios);
        DataSourceRelatorios Excluir(dynamic dadosDataSourceRelatorios);
    }
}
