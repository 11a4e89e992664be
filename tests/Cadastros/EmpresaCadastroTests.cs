/*
 * Submits a new-company payload shaped like the signup screen's JSON. It reads back the company,
 * its matrix local, the stored CEP and the trial plan, then activates the company and logs in. The
 * checks on the still inactive company must run before activation, so the order of steps matters.
 */
using System;
using System.Linq;
using MelbeTro.Application;
using MelbeTro.Data.Context;
using MelbeTro.Tests.Application;
using Newtonsoft.Json.Linq;
using Xunit;
using Entidades = MelbeTro.Domain.Entities;

namespace MelbeTro.Tests.Cadastros
{
    /// <summary>O cadastro de uma empresa nova (p_grava_novaempresa): empresa, matriz com endereço, usuário no local e plano de teste; depois ativada pela chave.</summary>
    [Collection("BancoDados")]
    public class EmpresaCadastroTests
    {
        public EmpresaCadastroTests()
        {
            // The plan allows a trial and carries 3 PDVs; the assertions on the created plan link
            // expect this id and this PDV count.
            CadastrosTeste.LocalEmSaoPaulo(9701);
            EmpresaTeste.Sql(@"
insert into plano (pla_id, pla_nome, pla_descricao, pla_valor, pla_numeropdvs, pla_matrizfilial, pla_ativo, pla_textocontrato, pla_possuiteste, pla_nivel)
  values (9701, 'PLANO CADASTRO 9701', 'PLANO CADASTRO', 79.90, 3, true, true, 'CONTRATO', true, 1) on conflict do nothing;");
        }

        [Fact]
        public void EmpresaNovaGravaMatrizUsuarioEPlanoDeTeste()
        {
            // Json.NET accepts the unquoted keys and single-quoted strings. The CEP goes in with
            // its hyphen, and the plan choice asks for the free trial.
            var payload = JObject.Parse(@"{
  usu_email: 'dono9701@novaempresa.com.br', usu_nome: 'DONO DA LOJA', emp_nomefantasia: 'LOJA 9701', emp_razaosocial: 'LOJA 9701 LTDA',
  loc_cnpj: '97.970.001/0001-09', loc_inscricaoestadual: '111.222.333.444', loc_telefone: '(11) 3970-9701', loc_celular: '',
  loc_tipoContribuinte: 4, regimeTributario: 3, loc_complemento: '', bairro: 'ITAIM BIBI', logradouro: 'RUA NOVE SETE ZERO UM',
  loc_numeroestabelecimento: '97', cep: { cep_cep: '04538-971', cid_descricao: 'Sao Paulo', est_sigla: 'SP' },
  planoSelecionado: { testeGratuito: true, plano: { pla_id: 9701, pla_nome: 'PLANO CADASTRO 9701', pla_numeropdvs: 3 } }
}");

            var retorno = new EmpresaAppService().Incluir(payload);

            using (var contexto = new MelbeTroContext())
            {
                var empresa = contexto.Set<Entidades.Empresa>().Single(e => e.emp_id == retorno.emp_id);
                var local = contexto.Set<Entidades.Local>().Single(l => l.loc_id == retorno.loc_id);
                Assert.Equal("LOJA 9701 LTDA", empresa.emp_razaosocial);
                // A company created by Incluir stays inactive until the activation at the end of
                // the test.
                Assert.False(empresa.emp_ativa);
                Assert.Equal(3, empresa.emp_regimetributario);
                Assert.Equal(4, local.loc_tipocontribuinte);
                Assert.True(local.loc_matriz);
                Assert.Equal(retorno.emp_id, local.emp_id);
                // The CEP is reached through the local's lcd_id and comes back without the hyphen
                // sent in the payload.
                Assert.Equal("04538971", contexto.Database.SqlQuery<string>(
                    "select cep.cep_cep from logradourocidade inner join cep on (cep.cep_id = logradourocidade.cep_id) where logradourocidade.lcd_id = {0}", local.lcd_id).Single());
            }
            Assert.Equal("SP", new LocalAppService().RetornaUfLocal(retorno.loc_id));
            var plano = new LocalPlanoAppService().RetornaPlanoAtual(retorno.loc_id);
            Assert.Equal(9701, plano.pla_id);
            Assert.True(plano.lcp_periodoteste);
            // The trial runs 15 days from today, and its PDV count is copied from the plan's 3.
            Assert.Equal(DateTime.Today.AddDays(15), plano.lcp_validadeplano);
            Assert.Equal(3, plano.lcp_numeropdvs);

            // The password goes in base 64, while login uses it in plain text. After activation
            // the company reads as active and the owner logs in as admin.
            Assert.True(new EmpresaAppService().AtivarNovaEmpresa("dono9701@novaempresa.com.br", Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes("segredo"))));
            Assert.True(new EmpresaAppService().BuscarEmpresa(retorno.emp_id).emp_ativa);
            Assert.True(new UsuarioAppService().EfetuarLogin("dono9701@novaempresa.com.br", "segredo").usu_admin);
        }
    }
}
