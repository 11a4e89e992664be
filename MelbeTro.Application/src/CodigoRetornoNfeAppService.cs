/*
 * Looks up one CodigoRetornoNfe record by passing the numeric return code to BuscarPorId as its
 * id, building a fresh MelbeTroContext and repository on each call.
 */
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Repositories;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Data.Repositories;
using MelbeTro.Data.Context;

namespace MelbeTro.Application
{
    public class CodigoRetornoNfeAppService : ICodigoRetornoNfeAppService
    {

        public CodigoRetornoNfe BuscarCodigoRetornoNfe(int codigoRetorno)
        {
            CodigoRetornoNfeRepository _repCodigoRetNfe = new CodigoRetornoNfeRepository(new MelbeTroContext());
            return _repCodigoRetNfe.BuscarPorId(codigoRetorno);
        }
        
    }
}
