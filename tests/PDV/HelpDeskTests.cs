/*
 * Checks that a help-desk ticket, given to HelpDeskAppService as page JSON, reaches the ERP's
 * AbrirChamado endpoint with all its attachments in one "anexos" array, in the order they were
 * sent.
 */
using System.Linq;
using System.Net;
using MelbeTro.PDV.Desktop.AppServices;
using MelbeTro.Tests.DataLocal;
using Newtonsoft.Json.Linq;
using Xunit;

namespace MelbeTro.Tests.PDV
{
    /// <summary>
    /// O chamado aberto pela página do PDV chega à API do ERP com os anexos numa lista só.
    /// </summary>
    [Collection("BancoDadosLocal")]
    public class HelpDeskTests : BancoDadosLocalTemporario
    {
        [Fact]
        public void ChamadoLevaOsAnexosNumaLista()
        {
            using (var erp = new ApiErpLocal(HttpStatusCode.OK, "{\"id\":1}"))
            {
                // Two attachments, a.png and b.png, in the ticket's JSON.
                new HelpDeskAppService().AbreChamado("{\"descricao\":\"IMPRESSORA\",\"versaoPdv\":\"1.0\",\"anexos\":[" +
                    "{\"base64\":\"QQ==\",\"nome\":\"a\",\"nomeArquivo\":\"a.png\",\"tipoArquivo\":\"image/png\"},{\"base64\":\"Qg==\",\"nome\":\"b\",\"nomeArquivo\":\"b.png\",\"tipoArquivo\":\"image/png\"}]}");

                // Each entry in Recebidos is the method, the path and the body. Removing the
                // method and path prefix leaves the JSON body.
                var anexos = (JArray)JObject.Parse(erp.Recebidos.Single().Substring("POST /api/HelpDesk/AbrirChamado ".Length))["anexos"];
                // Both file names arrive, in the order they were sent.
                Assert.Equal(new[] { "a.png", "b.png" }, anexos.Select(a => (string)a["nomeArquivo"]));
            }
        }
    }
}
