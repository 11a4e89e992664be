/*
 * Repository for GrupoServicoLc116; it only passes its MelbeTroContext on to RepositoryBase.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class GrupoServicoLc116Repository : RepositoryBase<GrupoServicoLc116>
    {
        public GrupoServicoLc116Repository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
