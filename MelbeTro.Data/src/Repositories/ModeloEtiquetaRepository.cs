/*
 * Repository for ModeloEtiqueta entities with no members beyond what RepositoryBase provides.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class ModeloEtiquetaRepository : RepositoryBase<ModeloEtiqueta>
    {
        public ModeloEtiquetaRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
