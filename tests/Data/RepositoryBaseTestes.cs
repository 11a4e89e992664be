/*
 * Runs the repository base and unit of work against the PostgreSQL test database, with each test
 * opening its own contexts. Writes go through Inserir and then Salvar, and reads use a new context
 * so they come from the database. The tests cover the saved sync timestamp, generated keys,
 * ConsultarPaginacao's filter, sort and paging, and a rollback after Salvar.
 */
using System;
using System.Linq;
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Data.UoW;
using MelbeTro.Domain.Entities;
using Xunit;

namespace MelbeTro.Tests.Data
{
    [Collection("BancoDados")]
    public class RepositoryBaseTestes
    {
        [Fact]
        public void EntidadeSalvaPeloRepositorioEhLidaDeVoltaComDataSincro()
        {
            // One second is taken off to cover clock resolution between this process and the saved
            // data_sincro.
            var antes = DateTime.Now.AddSeconds(-1);
            using (var contexto = new MelbeTroContext())
            {
                // In Entity Framework 6, passing true makes the check throw instead of returning
                // false when the database has no model metadata.
                Assert.True(contexto.Database.CompatibleWithModel(true));
                var repositorio = new UnidadeMedidaRepository(contexto);
                repositorio.Inserir(new UnidadeMedida("CX", "Caixa", 2));
                repositorio.Salvar();
            }
            using (var contexto = new MelbeTroContext())
            {
                var lida = new UnidadeMedidaRepository(contexto).BuscarPorId("CX");
                Assert.Equal("Caixa", lida.ump_descricao);
                // data_sincro is never set by the test, so it must be filled in when the row is
                // saved.
                Assert.True(lida.data_sincro >= antes);
            }
        }

        [Fact]
        public void CategoriaComNomeComumEhGravada()
        {
            long id;
            using (var contexto = new MelbeTroContext())
            {
                var categoria = new Categoria(1, "Camisetas", true);
                var repositorio = new RepositoryBase<Categoria>(contexto);
                repositorio.Inserir(categoria);
                repositorio.Salvar();
                // The key is read after Salvar, once the database has assigned it to the entity.
                id = categoria.cat_id;
            }
            using (var contexto = new MelbeTroContext())
                Assert.Equal("Camisetas", new RepositoryBase<Categoria>(contexto).BuscarPorId(id).cat_descricao);
        }

        [Fact]
        public void ConsultarPaginacaoFiltraOrdenaEPagina()
        {
            using (var contexto = new MelbeTroContext())
            {
                var repositorio = new UnidadeMedidaRepository(contexto);
                foreach (var codigo in new[] { "P1", "P2", "P3", "P4", "P5" })
                    repositorio.Inserir(new UnidadeMedida(codigo, "Pagina " + codigo, 3));
                repositorio.Inserir(new UnidadeMedida("P6", "Outra", 1));
                repositorio.Salvar();

                // Five rows have 3 decimals. Sorted by ump_id descending they are P5, P4, P3, P2,
                // P1, and page 2 of size 2 gives P3, P2. P6 has 1 decimal and is filtered out.
                var retorno = repositorio.ConsultarPaginacao(u => u.ump_casasdecimais == 3, 2, 2, "-ump_id");

                // total counts the filtered rows before paging, not the rows on the page.
                Assert.Equal(5, retorno.total);
                Assert.Equal(new[] { "P3", "P2" }, retorno.dados.Select(u => u.ump_id).ToArray());
            }
        }

        [Fact]
        public void RollbackDaUnidadeDeTrabalhoDescartaOQueFoiSalvo()
        {
            using (var uow = new UnitOfWork())
            {
                var repositorio = new UnidadeMedidaRepository(uow.contexto);
                repositorio.Inserir(new UnidadeMedida("RB", "Desfeita", 2));
                // Salvar runs inside the unit of work's transaction, so Rollback still undoes it.
                repositorio.Salvar();
                uow.Rollback();
            }
            using (var contexto = new MelbeTroContext())
                Assert.Null(new UnidadeMedidaRepository(contexto).BuscarPorId("RB"));
        }
    }
}
