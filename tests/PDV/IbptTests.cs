/*
 * Checks the PDV's IBPT table download. The constructor stores location 2 in SP with one old row
 * and points Program.CodigoLocal at it. One test serves a new table from a local ERP answer and
 * reads the approximate taxes; the other checks that a failed download keeps the old row.
 */
using System.Linq;
using System.Net;
using MelbeTro.Data.Local;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Data.Local.Repositorios;
using MelbeTro.PDV.Desktop;
using MelbeTro.PDV.Desktop.AppServices;
using MelbeTro.Tests.DataLocal;
using Xunit;

namespace MelbeTro.Tests.PDV
{
    /// <summary>
    /// A tabela IBPT do PDV: baixada do ERP para a UF da loja, substitui a anterior e dá o imposto aproximado da venda.
    /// </summary>
    [Collection("BancoDadosLocal")]
    public class IbptTests : BancoDadosLocalTemporario
    {
        public IbptTests()
        {
            var bd = new BancoDados();
            new RepositorioBase<LocaisEmpresa>(bd).Incluir(new LocaisEmpresa { loc_id = 2, loc_uf = "SP" });
            new RepositorioBase<IBPT>(bd).Incluir(new IBPT { codigo = "61091000", nacionalfederal = 1m, estadual = 1m, municipal = 0m, chave = "ANTIGA" });
            Program.CodigoLocal = 2;
        }

        public override void Dispose()
        {
            // Program.CodigoLocal is static, so it is reset to keep later tests from inheriting
            // location 2.
            Program.CodigoLocal = 0;
            base.Dispose();
        }

        [Fact]
        public void DownloadSubstituiATabelaEDaOImpostoAproximado()
        {
            using (var erp = new ApiErpLocal(HttpStatusCode.OK,
                "[{\"codigo\":\"61091000\",\"ex\":\"\",\"nacionalfederal\":13.45,\"importadosfederal\":17.28,\"estadual\":18.00,\"municipal\":0,\"chave\":\"W7L3\"}," +
                " {\"codigo\":\"61159500\",\"ex\":\"\",\"nacionalfederal\":13.45,\"estadual\":18.00,\"municipal\":0,\"chave\":\"W7L3\"}]"))
            {
                Assert.True(new IbptAppService().AtualizarDadosTabela());
                // The UF comes from the location's loc_uf. The GET carries no body, which leaves
                // the trailing space in the recorded entry.
                Assert.Equal("GET /api/IBPT/Download?uf=SP ", erp.Recebidos.Single());
            }

            // Two rows remain, so the old ANTIGA row for 61091000 was replaced rather than kept
            // beside the new one.
            Assert.Equal(2, new RepositorioBase<IBPT>(new BancoDados()).TotalRegistros());
            // On 150: federal 13.45% = 20.175, expected as 20.18; state 18% = 27; total 47.18.
            // With the third argument set to 1, the importadosfederal rate of 17.28% gives 25.92.
            var imposto = new IbptAppService().retornaValorAproximadoTributos("61091000", null, 0, 150m);
            Assert.Equal(20.18m, imposto.valorIbptFederal);
            Assert.Equal(27m, imposto.valorIbptEstadual);
            Assert.Equal(47.18m, imposto.valorIbptTotal);
            Assert.Equal("W7L3", imposto.chaveIbpt);
            Assert.Equal(25.92m, new IbptAppService().retornaValorAproximadoTributos("61091000", null, 1, 150m).valorIbptFederal);
        }

        [Fact]
        public void DownloadRecusadoMantemATabela()
        {
            using (new ApiErpLocal(HttpStatusCode.InternalServerError, "erro"))
                Assert.False(new IbptAppService().AtualizarDadosTabela());

            // The 500 reply makes AtualizarDadosTabela return false, and the old row is still the
            // only one.
            Assert.Equal("ANTIGA", new RepositorioBase<IBPT>(new BancoDados()).ListarTodos().Single().chave);
        }
    }
}
