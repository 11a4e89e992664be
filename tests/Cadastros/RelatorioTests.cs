using System.Collections.Generic;
using System.Linq;
using MelbeTro.Application;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.Entities;
using MelbeTro.Tests.Application;
using Xunit;

namespace MelbeTro.Tests.Cadastros
{
    /// <summary>Um relatório montado pela definição guardada no MongoDB: colunas, parâmetro da empresa e filtro do usuário.</summary>
    [Collection("BancoDados")]
    public class RelatorioTests
    {
        public RelatorioTests()
        {
            EmpresaTeste.Criar(9311);
            EmpresaTeste.Criar(9312);
            EmpresaTeste.Produto(9311, 931101, "CANETA AZUL");
            EmpresaTeste.Produto(9311, 931102, "LAPIS");
            EmpresaTeste.Produto(9312, 931201, "CANETA DE OUTRA EMPRESA");
        }

        [Fact]
        public void RelatorioDeProdutosFiltraPelaEmpresaEPeloTexto()
        {
            var relatorio = new Relatorio
            {
                Nome = "PRODUTOS",
                DataSources = new List<DataSourceRelatorios>
                {
                    new DataSourceRelatorios
                    {
                        Nome = "Produtos", Entidade = "produto", Relacionamento = "[]",
                        AtributoPrincipal = "[{\"possui\": false, \"listarApenasPrincipal\": false}]",
                        Atributos = "[{\"nome\": \"pro_codigo\", \"nomeExibir\": \"Código\"}, {\"nome\": \"pro_descricao\", \"nomeExibir\": \"Descrição\"}]",
                        Parametros = "[{\"nome\": \"emp_id\", \"entidadeParametro\": \"produto\", \"interno\": true, \"tipo\": \"int\"},"
                                   + " {\"nome\": \"pro_descricao\", \"entidadeParametro\": \"produto\", \"utilizar\": true, \"tipo\": \"string\"}]"
                    }
                }
            };
            new MongoDbRepository<Relatorio>().Incluir(relatorio);

            var linhas = new RelatorioAppService().RetornaDadosRelatorio(relatorio.Id, 9311, 9311, null, "[{\"nome\": \"pro_descricao\", \"tipo\": \"string\", \"model\": \"caneta\"}]");

            Assert.Equal("CANETA AZUL", (string)linhas.Single()["Descrição"]);
            Assert.Equal(931101L, (long)linhas.Single()["Código"]);
        }
    }
}
