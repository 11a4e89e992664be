/*
 * Base for spreadsheet importers: TipoEntidade tells whether an importer handles an entity name,
 * and Importar loads its rows.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.DTO;

namespace MelbeTro.Application
{
    public abstract class ImportarDados
    {
        public abstract bool TipoEntidade(string entidade);
        public abstract ValidacaoImportacaoDTO Importar(int empresa, long local, string dados);
    }
}
