/*
 * Tests the PDV local database repository. It covers generated ids versus ERP keys,
 * insert-or-edit, paging with filter, ordering and projection type, raw SQL mapped to a DTO, and
 * transaction rollback. BancoDados.CaminhoArquivo is a static path, so the test class derives from
 * BancoDadosLocalTemporario, which points it at a new temporary file and restores it afterwards.
 * The shared collection keeps these tests from running in parallel. Each test starts from an empty
 * file, so the counts and orders it checks are exact.
 */
using System;
using System.IO;
using System.Linq;
using MelbeTro.Data.Local;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Data.Local.Repositorios;
using Xunit;

namespace MelbeTro.Tests.DataLocal
{
    /// <summary>Testes que usam o banco local (BancoDados.CaminhoArquivo é estático): rodam um de cada vez.</summary>
    [CollectionDefinition("BancoDadosLocal")]
    public class BancoDadosLocalCollection
    {
    }

    [Collection("BancoDadosLocal")]
    /// <summary>
    /// Aponta o banco local do PDV para um arquivo temporário durante o teste e o apaga no fim.
    /// </summary>
    public abstract class BancoDadosLocalTemporario : IDisposable
    {
        /// <summary>
        /// A new GUID per instance. Since xUnit builds one instance per test, every test gets its
        /// own empty database file.
        /// </summary>
        private readonly string _arquivo = Path.Combine(Path.GetTempPath(), "melbetro-" + Guid.NewGuid().ToString("N") + ".db");
        /// <summary>
        /// Captured when the field initializer runs, before the constructor replaces the path, so
        /// Dispose can put the earlier value back.
        /// </summary>
        private readonly string _arquivoAnterior = BancoDados.CaminhoArquivo;

        protected BancoDadosLocalTemporario()
        {
            BancoDados.CaminhoArquivo = _arquivo;
        }

        public virtual void Dispose()
        {
            BancoDados.CaminhoArquivo = _arquivoAnterior;
            // Forces a collection and waits for finalizers before deleting, so objects the test
            // left behind are finalized first.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            File.Delete(_arquivo);
        }
    }

    public class RepositorioBaseTests : BancoDadosLocalTemporario
    {
        /// <summary>
        /// Result type for ComandoSql. Its property names Id, pes_nome and TotalCompras are the
        /// column names the query selects.
        /// </summary>
        public class ClienteResumoDTO
        {
            public int Id { get; set; }
            public string pes_nome { get; set; }
            public decimal TotalCompras { get; set; }
        }

        [Fact]
        public void IncluirDevolveOIdGeradoOuAChaveDoErp()
        {
            var repCliente = new RepositorioBase<Cliente>(new BancoDados());
            var primeiro = repCliente.Incluir(new Cliente { pes_nome = "ANA" });
            var segundo = repCliente.Incluir(new Cliente { pes_nome = "BIA" });

            // No key is set on these Cliente objects, so the ids come from the database; the two
            // must differ.
            Assert.NotNull(primeiro.Id);
            Assert.NotEqual(primeiro.Id, segundo.Id);
            Assert.Equal("BIA", repCliente.BuscarPorId(segundo.Id).pes_nome);

            // Tabelas baixadas do ERP têm a chave do ERP como chave local: BuscarPorId(fpg_id).
            var repForma = new RepositorioBase<FormaPagamento>(new BancoDados());
            // FormaPagamento is stored under fpg_id 17, which is also the key BuscarPorId uses.
            repForma.Incluir(new FormaPagamento { fpg_id = 17, fpg_descricao = "PIX" });
            // The same key 17 updates the existing row instead of adding one. The count stays 1
            // and the new description replaces the old one.
            repForma.IncluirOuEditar(new FormaPagamento { fpg_id = 17, fpg_descricao = "PIX LOJA" });
            Assert.Equal("PIX LOJA", repForma.BuscarPorId(17).fpg_descricao);
            Assert.Equal(1, repForma.TotalRegistros());
        }

        [Fact]
        public void ConsultarComPaginacaoFiltraOrdenaEPagina()
        {
            var repCliente = new RepositorioBase<Cliente>(new BancoDados());
            foreach (var nome in new[] { "EVA", "ANA", "DAN", "CAU", "BIA" })
                repCliente.Incluir(new Cliente { pes_nome = nome, pes_fisicajuridica = nome == "DAN" ? 2 : 1 });

            // Page 2 of size 2, no filter, ordered by name: ANA BIA, then CAU DAN, then EVA.
            var pagina2 = repCliente.ConsultarComPaginacao<Cliente>(2, 2, null, c => c.pes_nome).Select(c => c.pes_nome);
            Assert.Equal(new[] { "CAU", "DAN" }, pagina2);

            // The result type Vendedor differs from the Cliente being queried, so rows are
            // projected. DAN is the only one with pes_fisicajuridica 2 and is filtered out,
            // leaving four names in a page of 10.
            var fisicas = repCliente.ConsultarComPaginacao<Vendedor>(1, 10, c => c.pes_fisicajuridica == 1, c => c.pes_nome).Select(c => c.pes_nome);
            Assert.Equal(new[] { "ANA", "BIA", "CAU", "EVA" }, fisicas);
        }

        [Fact]
        public void ComandoSqlMapeiaAProjecaoPeloNomeDaColuna()
        {
            var banco = new BancoDados();
            var cliente = new RepositorioBase<Cliente>(banco).Incluir(new Cliente { pes_nome = "ANA" });
            var repNota = new RepositorioBase<NotaFiscal>(banco);
            // A fixed time lets the SQL window below be written as literal text. The invoices at
            // 14:30 and 17:30 fall inside it; the one a day later does not.
            var hoje = new DateTime(2026, 3, 10, 14, 30, 0);
            repNota.Incluir(new NotaFiscal { ClienteId = cliente.Id, ntf_valortotal = 10.5m, ntf_dataemissao = hoje });
            repNota.Incluir(new NotaFiscal { ClienteId = cliente.Id, ntf_valortotal = 4.5m, ntf_dataemissao = hoje.AddHours(3) });
            repNota.Incluir(new NotaFiscal { ClienteId = cliente.Id, ntf_valortotal = 99m, ntf_dataemissao = hoje.AddDays(1) });

            // As datas são comparadas no texto do SQL como "yyyy-MM-dd HH:mm:ss" (o caixa do dia).
            var resumo = new RepositorioBase<ClienteResumoDTO>(banco).ComandoSql(
                @"SELECT c.Id, c.pes_nome,
                         (SELECT coalesce(SUM(NotaFiscal.ntf_valortotal),0) FROM NotaFiscal WHERE NotaFiscal.ClienteId = c.Id
                             and NotaFiscal.ntf_dataemissao between '2026-03-10 08:00:00' and '2026-03-10 18:00:00') as TotalCompras
                  FROM Cliente c").Single();

            Assert.Equal(cliente.Id, resumo.Id);
            Assert.Equal("ANA", resumo.pes_nome);
            // 10.5 + 4.5 = 15; the 99 invoice is outside the window. coalesce turns a sum over no
            // rows into 0.
            Assert.Equal(15m, resumo.TotalCompras);
        }

        [Fact]
        public void TransacaoDesfeitaNaoDeixaNada()
        {
            var banco = new BancoDados();
            // Both inserts go through repositories sharing this BancoDados, so both run inside
            // this transaction.
            banco.BeginTransaction();
            var venda = new RepositorioBase<VendaCondicional>(banco).Incluir(new VendaCondicional { vnc_observacao = "teste" });
            new RepositorioBase<VendaCondicionalItem>(banco).Incluir(new VendaCondicionalItem { VendaCondicionalId = venda.Id, pro_id = 1 });
            banco.Rollback();

            // Counted through new BancoDados instances, which read what the file holds after the
            // rollback: neither the header nor the item is left.
            Assert.Equal(0, new RepositorioBase<VendaCondicional>(new BancoDados()).TotalRegistros());
            Assert.Equal(0, new RepositorioBase<VendaCondicionalItem>(new BancoDados()).TotalRegistros());
        }
    }
}
