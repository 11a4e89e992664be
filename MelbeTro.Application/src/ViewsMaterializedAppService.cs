/*
 * Starts a database refresh of materialized views by running RefreshAllMaterializedViews('dw') on
 * a fresh context from a thread-pool task. Because Refresh returns void, callers continue without
 * waiting for the refresh to finish.
 */
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using System;
using System.Threading.Tasks;
using MelbeTro.Domain.Interfaces.Repositories;
using MelbeTro.Domain.Services;
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Data.UoW;

namespace MelbeTro.Application
{
    public class ViewsMaterializedAppService : IViewsMaterializedAppService
    {
        public async void Refresh()
        {
            try
            {
                await Task.Run(() =>
                    {
                       new RepositoryBase<Object>(new MelbeTroContext()).ExecutarSqlAsync("select RefreshAllMaterializedViews('dw')", null);
                    });
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
