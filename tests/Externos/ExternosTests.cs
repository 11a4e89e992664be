/*
 * Runs the help desk and activation-email flows against local MailGun, Octadesk and Softdesk
 * servers started at the configured URLs. ServidoresExternosFixture starts all three once for the
 * test class, records what they receive, and registers Softdesk clients, branches and users the
 * way support does. ExternosTests open tickets through HelpDeskAppService and then inspect the
 * recorded messages and incidents. Softdesk tickets need the location to be registered there
 * first, or support is emailed instead.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Text;
using MailGunServer;
using MelbeTro.Application;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.Enuns;
using MelbeTro.Tests.Application;
using Newtonsoft.Json.Linq;
using OctadeskServer;
using SoftdeskServer;
using Xunit;

namespace MelbeTro.Tests.Externos
{
    /// <summary>
    /// Os stand-ins do MailGun, do Octadesk e do Softdesk nos endereços das configurações MailGun.UrlBase,
    /// Octadesk.UrlBase e Softdesk.UrlApi.
    /// </summary>
    public class ServidoresExternosFixture : IDisposable
    {
        /// <summary>
        /// Trims any trailing slashes and adds one back, so the base always ends in exactly one
        /// slash.
        /// </summary>
        public readonly ServidorMailGun MailGun = new ServidorMailGun(ConfigurationManager.AppSettings["MailGun.UrlBase"].TrimEnd('/') + "/");
        public readonly ServidorOctadesk Octadesk = new ServidorOctadesk(ConfigurationManager.AppSettings["Octadesk.UrlBase"]);
        /// <summary>
        /// Keeps only the scheme, host and port of the API URL, so the server listens at the root
        /// and the API path stays in the requests.
        /// </summary>
        public readonly ServidorSoftdesk Softdesk = new ServidorSoftdesk(new Uri(ConfigurationManager.AppSettings["Softdesk.UrlApi"]).GetLeftPart(UriPartial.Authority) + "/");

        /// <summary>
        /// All three servers are started before any test of the class runs and stay up until
        /// Dispose.
        /// </summary>
        public ServidoresExternosFixture()
        {
            MailGun.Iniciar();
            Octadesk.Iniciar();
            Softdesk.Iniciar();
        }

        public void Dispose()
        {
            MailGun.Dispose();
            Octadesk.Dispose();
            Softdesk.Dispose();
        }

        /// <summary>Cadastra no Softdesk um cliente ou uma filial, como o suporte faz, e devolve o código dado.</summary>
        public string CadastrarNoSoftdesk(string recurso, object dados)
        {
            // The request is sent synchronously through .Result, with a hash_api header and the
            // data serialized as JSON. The returned code is read from objeto.codigo.
            using (var cliente = new System.Net.Http.HttpClient())
            {
                cliente.DefaultRequestHeaders.Add("hash_api", "teste");
                var resposta = cliente.PostAsync(ConfigurationManager.AppSettings["Softdesk.UrlApi"] + recurso,
                    new System.Net.Http.StringContent(JObject.FromObject(dados).ToString(), Encoding.UTF8, "application/json")).Result;
                return (string)JObject.Parse(resposta.Content.ReadAsStringAsync().Result)["objeto"]["codigo"];
            }
        }
    }

    /// <summary>
    /// Uses the database collection for one-at-a-time runs and shares one set of servers across
    /// this class's tests.
    /// </summary>
    [Collection("BancoDados")]
    public class ExternosTests : IClassFixture<ServidoresExternosFixture>
    {
        private readonly ServidoresExternosFixture _servidores;

        public ExternosTests(ServidoresExternosFixture servidores)
        {
            _servidores = servidores;
            // Runs before each test. The tests rely on company 9401's name being LOJA.
            EmpresaTeste.Criar(9401);
        }

        [Fact]
        public void UsuarioNovoRecebeEmailDeAtivacao()
        {
            // This overload takes only an email and a name, and it must send the activation email.
            new UsuarioAppService().Incluir("externos.novo@teste.com.br", "NOVO USUARIO");

            // Filters by recipient because the server keeps the messages of every test in the
            // class.
            var mensagem = Assert.Single(_servidores.MailGun.Mensagens, m => m.Para.Contains("externos.novo@teste.com.br"));
            Assert.Equal("Ativação de conta", mensagem.Assunto);
            // The key in the link is the base64 of the email, the same form AtivarNovoUsuario
            // takes.
            Assert.Contains(Convert.ToBase64String(Encoding.UTF8.GetBytes("externos.novo@teste.com.br")), mensagem.Html);
        }

        [Fact]
        public void ChamadoAbertoNoOctadeskEhListadoComSeusComentarios()
        {
            var servico = new HelpDeskAppService();
            // No classification is given, yet the stored ticket must be classified as Duvida.
            var aberto = servico.AbrirChamado(SistemaHelpDesk.OctaDesk, new AberturaChamadoDTO
            {
                emp_id = 9401, loc_id = 9401, usu_id = 9401, descricao = "A NFC-e não sai", ambiente = "Produção", anexos = new List<AnexoChamadoDTO>()
            });
            using (var contexto = new MelbeTro.Data.Context.MelbeTroContext())
                Assert.Equal((int)ClassificacaoHelpDesk.Duvida, contexto.Set<MelbeTro.Domain.Entities.HelpDesk>().Single(h => h.loc_id == 9401).hlp_classificacao);
            // The Octadesk ticket number is the returned protocol parsed as a long.
            servico.AdicionarComentario(SistemaHelpDesk.OctaDesk, JObject.FromObject(new { hlp_numeroticket = long.Parse(aberto.numeroProtocolo), hlp_novoComentario = "Segue o erro" }), 9401, 9401);

            // Lists today's tickets for user 9401, and exactly one is expected.
            var chamado = Assert.Single(servico.ListaChamadosUsuarioLogado(9401, DateTime.Today, null, null, codigoUsuario: 9401));
            Assert.True(aberto.chamadoAberto);
            Assert.Equal(aberto.numeroProtocolo, chamado.hlp_numeroticket.ToString());
            Assert.Equal("A NFC-e não sai", chamado.hlp_descricaoticket);
            Assert.Equal("LOJA", chamado.hlp_empresaselecionada);
            Assert.Equal((int)StatusHelpDesk.Novo, chamado.hlp_status);
            var comentarios = servico.ListarComentariosChamados(SistemaHelpDesk.OctaDesk, chamado.hlp_numeroticket).listaComentarios;
            // The ticket's own description comes first in the comment list, followed by the added
            // comment.
            Assert.Equal(new[] { "A NFC-e não sai", "Segue o erro" }, comentarios.Select(c => (string)c.descricao));
        }

        [Fact]
        public void ChamadoDaFilialCadastradaEhAbertoNoSoftdesk()
        {
            EmpresaTeste.Criar(9402);
            // A client and a branch are registered with the same integration code, and the branch
            // is linked to the client by its code.
            var cliente = _servidores.CadastrarNoSoftdesk("cliente", new { codigo_integracao = "MelbeTro_11222333000181", nome = "LOJA LTDA" });
            _servidores.CadastrarNoSoftdesk("filial", new { codigo_integracao = "MelbeTro_11222333000181", cliente = new { codigo = cliente } });

            var aberto = new HelpDeskAppService().AbrirChamado(SistemaHelpDesk.SoftDesk, new AberturaChamadoDTO
            {
                emp_id = 9402, loc_id = 9402, usu_id = 9402, descricao = "O caixa fecha com falta", origem_ticket = "PDV", anexos = new List<AnexoChamadoDTO>()
            });

            var incidente = Assert.Single(_servidores.Softdesk.Incidentes, i => i.Numero.ToString() == aberto.numeroProtocolo);
            Assert.Equal(cliente, incidente.Cliente);
            // The expected title joins LOJA with the origem_ticket value PDV.
            Assert.Equal("LOJA PDV", incidente.Titulo);
            Assert.Contains("O caixa fecha com falta", incidente.Descricao);
        }

        [Fact]
        public void ChamadoDeFilialSemCadastroMasDeUsuarioCadastradoVaiParaOClienteDoUsuario()
        {
            EmpresaTeste.Criar(9404);
            // Sets the location's CNPJ before any Softdesk record is created.
            EmpresaTeste.Sql("update local set loc_cnpj = '94049404000113' where loc_id = 9404");
            var cliente = _servidores.CadastrarNoSoftdesk("cliente", new { codigo_integracao = "MelbeTro_9404", nome = "LOJA LTDA" });
            var filial = _servidores.CadastrarNoSoftdesk("filial", new { codigo_integracao = "MelbeTro_9404_1", cliente = new { codigo = cliente } });
            // The user is registered with the same client and branch codes.
            _servidores.CadastrarNoSoftdesk("usuario", new { codigo_integracao = "MelbeTro_9404", login = "u9404@teste.com.br", senha = "1", confirmacao_senha = "1", cliente = new { codigo = cliente }, filial = new { codigo = filial } });

            var aberto = new HelpDeskAppService().AbrirChamado(SistemaHelpDesk.SoftDesk, new AberturaChamadoDTO
            {
                emp_id = 9404, loc_id = 9404, usu_id = 9404, descricao = "Filial nova", anexos = new List<AnexoChamadoDTO>()
            });

            var incidente = Assert.Single(_servidores.Softdesk.Incidentes, i => i.Numero.ToString() == aberto.numeroProtocolo);
            // The incident must carry the user's client and branch codes.
            Assert.Equal(cliente, incidente.Cliente);
            Assert.Equal(filial, incidente.Filial);
        }

        [Fact]
        public void ChamadoDeFilialSemCadastroNoSoftdeskAvisaOSuportePorEmail()
        {
            EmpresaTeste.Criar(9403);
            // Nothing is registered in Softdesk for this location.
            EmpresaTeste.Sql("update local set loc_cnpj = '94039403000198' where loc_id = 9403");

            // The exact type Exception is required, and a subclass would fail.
            var erro = Assert.Throws<Exception>(() => new HelpDeskAppService().AbrirChamado(SistemaHelpDesk.SoftDesk, new AberturaChamadoDTO
            {
                emp_id = 9403, loc_id = 9403, usu_id = 9403, descricao = "Sem cadastro", anexos = new List<AnexoChamadoDTO>()
            }));

            Assert.Contains("não foi possivel localizar o cadastro desta filial", erro.Message);
            // Support is emailed with the company name in the subject and the ticket's description
            // in the body.
            var aviso = Assert.Single(_servidores.MailGun.Mensagens, m => m.Assunto == "Erro Sistema -LOJA");
            Assert.Contains("analista1@exemplosistemas.example", aviso.Para);
            Assert.Contains("Sem cadastro", aviso.Html);
        }
    }
}
