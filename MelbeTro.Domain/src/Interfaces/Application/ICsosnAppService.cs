/*
 * Declares one unfiltered listing of Csosn as an IQueryable.
 */
using MelbeTro.Domain.Entities;
using System.Linq;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface ICsosnAppService
    {
        IQueryable<Csosn> Listar();
    }
}
