/*
 * Follows one new user of company 9304 from creation to login. It also checks that a day blocked
 * in the user's schedule denies access at location level. Both schedule tests build the user with
 * BloqueadoHoje, which blocks whatever weekday the test runs on, so the result does not depend on
 * the date. Activation keys are built with Base64, UTF-8 bytes in base 64.
 */
using System;
using System.Linq;
using System.Text;
using MelbeTro.Application;
using MelbeTro.Tests.Application;
using Newtonsoft.Json.Linq;
using Xunit;

namespace MelbeTro.Tests.Cadastros
{
    /// <summary>Um usuário novo da empresa: gravado com filial e permissões, ativado pela chave do e-mail, e o login.</summary>
    [Collection("BancoDados")]
    public class UsuarioTests
    {
        /// <summary>
        /// Runs before each test and provides company 9304 and its location 9304, which the users
        /// are tied to.
        /// </summary>
        public UsuarioTests()
        {
            EmpresaTeste.Criar(9304);
        }

        /// <summary>
        /// Builds activation keys the same way the activation email carries them, as UTF-8 bytes
        /// encoded in base 64.
        /// </summary>
        private static string Base64(string texto)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(texto));
        }

        [Fact]
        public void UsuarioNovoRecebePermissoesAtivaAContaEEntra()
        {
            // The user starts inactive and has one branch. Their single page allows Incluir and
            // denies Excluir.
            var dados = JObject.Parse(@"{ usu_email: { endereco: 'maria.9304@loja.com.br' }, usu_nome: 'MARIA', usu_ativo: false, usu_hashalterasenha: null,
                usu_admin: false, usu_usuariopdv: true, listaFiliais: [ { loc_id: 9304 } ],
                listaPermissoesPaginas: [ { pagina: 'Produtos', acesso: true, permissoes: [ { controller: 'Produto', metodo: 'Incluir', acesso: true }, { controller: 'Produto', metodo: 'Excluir', acesso: false } ] } ] }");
            var servico = new UsuarioAppService();
            var usuario = servico.Incluir(9304, dados);

            // A user is expected to pass the company-level check right after creation, even before
            // activation.
            Assert.True(servico.VerificarAcesso(usuario.usu_id, 9304, MelbeTro.Domain.Enuns.VerificarAcesso.Empresa));
            // The page was sent as "Produtos" but is queried in upper case. Single requires
            // exactly one stored entry for it.
            var permissao = new PermissaoUsuarioAppService().Listar(usuario.usu_id, 9304, "PRODUTOS").Single();
            // The denied permission must survive as compact JSON text inside pru_permissoes.
            Assert.Contains("\"metodo\":\"Excluir\",\"acesso\":false", permissao.pru_permissoes);

            // Antes de ativada a senha é o hash do e-mail; a chave do e-mail de ativação traz o e-mail em base 64.
            Assert.Null(servico.EfetuarLogin("maria.9304@loja.com.br", "segredo"));
            // Both the email and the new password are passed base64-encoded.
            Assert.True(servico.AtivarNovoUsuario(Base64("maria.9304@loja.com.br"), Base64("segredo")));
            // The email's local part is typed in upper case here, so login must not depend on the
            // case of the email.
            var logado = servico.EfetuarLogin("MARIA.9304@loja.com.br", "segredo");
            Assert.Equal(usuario.usu_id, logado.usu_id);
            Assert.True(logado.usu_ativo);
        }

        /// <summary>
        /// DayOfWeek numbers Sunday as 0, so the array index gives the abbreviation for today, used
        /// as the schedule key.
        /// </summary>
        private static string Hoje => new[] { "dom", "seg", "ter", "qua", "qui", "sex", "sab" }[(int)DateTime.Today.DayOfWeek];

        /// <summary>Um usuário da filial 9304 com o dia de hoje bloqueado.</summary>
        private static MelbeTro.Domain.Entities.Usuario BloqueadoHoje(string nome)
        {
            // The JSON is built by concatenation. The email uses the lower-cased name, and today's
            // entry has no hours but is marked as blocked.
            var dados = JObject.Parse(@"{ usu_email: { endereco: '" + nome.ToLower() + @".9304@loja.com.br' }, usu_nome: '" + nome + @"', usu_ativo: true, usu_hashalterasenha: null,
                usu_admin: false, usu_usuariopdv: true, listaFiliais: [ { loc_id: 9304 } ], listaPermissoesPaginas: [],
                listaDefinicaoHorario: { " + Hoje + @": [ { horaInicial: null, horaFinal: null, bloqueado: true } ] } }");
            return new UsuarioAppService().Incluir(9304, dados);
        }

        [Fact]
        public void DiaBloqueadoNaEmpresaDoLocalImpedeOAcesso()
        {
            var usuario = BloqueadoHoje("JOAO");

            // The Local check is expected to deny access because today is blocked.
            Assert.False(new UsuarioAppService().VerificarAcesso(usuario.usu_id, 9304, MelbeTro.Domain.Enuns.VerificarAcesso.Local));
        }

        [Fact]
        public void HorarioNovoSemBloqueadoNaoApagaOsHorariosGravados()
        {
            var usuario = BloqueadoHoje("ANA");

            // Today's entry is sent without the bloqueado field.
            var edicao = JObject.Parse(@"{ usu_id: " + usuario.usu_id + @", listaDefinicaoHorario: { " + Hoje + @": [ { horaInicial: null, horaFinal: null } ] } }");
            // Any exception is accepted, and the check below proves that the stored block is still
            // in place.
            Assert.ThrowsAny<Exception>(() => new UsuarioAppService().AdicionarHorariosAcesso(9304, edicao));

            Assert.False(new UsuarioAppService().VerificarAcesso(usuario.usu_id, 9304, MelbeTro.Domain.Enuns.VerificarAcesso.Local));
        }
    }
}
