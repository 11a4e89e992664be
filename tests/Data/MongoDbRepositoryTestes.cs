/*
 * Runs an NfeRascunho through MongoDbRepository in sequence: insert, query by predicate, replace
 * by Id, delete, and finally the empty-collection check. Each step reads what the previous one
 * left. The closing Assert.Empty expects no other drafts in the collection.
 */
using System.Linq;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.Entities;
using Xunit;

namespace MelbeTro.Tests.Data
{
    [Collection("BancoDados")]
    public class MongoDbRepositoryTestes
    {
        [Fact]
        public void DocumentoIncluidoEhEncontradoSubstituidoEExcluido()
        {
            var repositorio = new MongoDbRepository<NfeRascunho>();
            var rascunho = new NfeRascunho { ntf_id = 7, nota = "<NFe/>" };

            Assert.True(repositorio.Incluir(rascunho));
            Assert.Equal("<NFe/>", repositorio.BuscarPor(r => r.ntf_id == 7).Single().nota);

            rascunho.nota = "<NFe>2</NFe>";
            // Id was never set in the test, so it holds the value filled in by Incluir.
            Assert.True(repositorio.Alterar(rascunho.Id, rascunho));
            Assert.Equal("<NFe>2</NFe>", repositorio.RetornarPorId(rascunho.Id).nota);

            Assert.True(repositorio.Excluir(rascunho));
            Assert.Null(repositorio.RetornarPorId(rascunho.Id));
            Assert.Empty(repositorio.RetornarTodos());
        }
    }
}
