/*
 * Repository for the ControleDocumentoEletronico entity; it only passes its MelbeTroContext to
 * RepositoryBase.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class ControleDocEletronicoRepository : RepositoryBase<ControleDocumentoEletronico>
    {
        public ControleDocEletronicoRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
