/*
 * Checks that BacenPixProvider turns a CobrancaPixCommand and a Pix-configured BancoServicoConfig
 * into the charge body, compared as exact JSON text.
 */
using MelbeTro.Application.Cobranca.Provedor;
using MelbeTro.Domain.DTO.API;
using MelbeTro.Domain.Entities.Cobranca.Configurar;
using MelbeTro.Domain.Enuns;
using Newtonsoft.Json;
using Xunit;

namespace MelbeTro.Tests.Application
{
    public class PixPayloadTests
    {
        [Fact]
        public void CobrancaPix_TemValorChaveEDescricao_NoFormatoDaApiPix()
        {
            var config = new BancoServicoConfig("041", TipoAmbiente.taHomologacao);
            config.ConfiguraPix(chavePix: "12345678000195");
            var comando = new CobrancaPixCommand { Valor = 1234.5m, Descricao = "Pedido 77", IdFormaPagamento = 3 };

            var cobranca = new BacenPixProvider().GerarCobrancaPix(comando, config);

            // The body as BanrisulPixService sends it to the bank.
            string corpo = JsonConvert.SerializeObject(cobranca, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
            // With nulls ignored, only filled fields appear. The value is written as a two-decimal
            // string (1234.5 becomes "1234.50"), and expiracao and modalidadeAlteracao come from
            // the provider, since the command sets neither.
            Assert.Equal("{\"calendario\":{\"expiracao\":50000},\"revisao\":0,\"valor\":{\"original\":\"1234.50\",\"modalidadeAlteracao\":1},"
                + "\"chave\":\"12345678000195\",\"solicitacaoPagador\":\"Pedido 77\"}", corpo);
        }
    }
}
