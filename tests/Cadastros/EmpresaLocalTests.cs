/*
 * Tests new-company activation and new-branch creation against the shared database. The
 * constructor makes company 9305 an active head office with a São Paulo address and a plan valid
 * until Validade, and puts company 9316 and its location in the inactive state that activation
 * starts from, with user 9316 linked to location 9316. The activation test goes through
 * EmpresaAppService and then logs in through UsuarioAppService. The branch tests post the
 * NovaFilial DTO through LocalAppService and check the stored branch, its plan, its NF-e
 * configuration and the data sent to the PDVs.
 */
using System;
using System.Linq;
using MelbeTro.Application;
using MelbeTro.Data.Context;
using MelbeTro.Domain.ValueObjects;
using MelbeTro.Tests.Application;
using Xunit;
using Entidades = MelbeTro.Domain.Entities;
using Filial = MelbeTro.Domain.DTO.API.Local;

namespace MelbeTro.Tests.Cadastros
{
    /// <summary>A empresa nova ativada pela chave do e-mail, e a filial nova: endereço gravado, o plano da matriz copiado, a configuração de NF-e criada.</summary>
    [Collection("BancoDados")]
    public class EmpresaLocalTests
    {
        /// <summary>
        /// Static, so the plan row inserted by the constructor and the validity checked on the
        /// branch use the same date, fixed when the class is first used.
        /// </summary>
        private static readonly DateTime Validade = DateTime.Today.AddMonths(6);

        /// <summary>
        /// Inactive company and location 9316 are what activation has to switch on. The
        /// user-location link is inserted only when user 9316 has none, so repeated runs add no
        /// duplicates.
        /// </summary>
        public EmpresaLocalTests()
        {
            EmpresaTeste.Criar(9305);
            EmpresaTeste.Criar(9316);
            CadastrosTeste.LocalEmSaoPaulo(9305);
            EmpresaTeste.Sql(@"
insert into plano (pla_id, pla_nome, pla_descricao, pla_valor, pla_numeropdvs, pla_matrizfilial, pla_ativo, pla_textocontrato, pla_possuiteste, pla_nivel)
  values (9305, 'PLANO LOJA', 'PLANO LOJA', 99.90, 2, true, true, 'CONTRATO', false, 1) on conflict do nothing;
insert into localplano (lcp_id, pla_id, loc_id, lcp_ativo, lcp_periodoteste, lcp_datainclusao, lcp_validadeplano, lcp_numeropdvs, lcp_periodoassinatura)
  values (9305, 9305, 9305, true, false, {0}, {1}, 2, 12) on conflict do nothing;
update empresa set emp_ativa = false where emp_id = 9316;
update local set loc_ativo = false where loc_id = 9316;
insert into usuario_local (usu_id, loc_id) select 9316, 9316 where not exists (select 1 from usuario_local where usu_id = 9316);", DateTime.Today, Validade);
        }

        /// <summary>
        /// A branch of company 9305 with every field the branch tests send; callers may change
        /// fields before posting.
        /// </summary>
        private static Filial NovaFilial()
        {
            return new Filial
            {
                emp_id = 9305, loc_descricao = "LOJA CENTRO", loc_nomefantasia = "CENTRO", loc_cnpj = new CNPJ("11222333009308"), loc_email = new Email("centro@loja.com.br"),
                loc_numeroestabelecimento = "200", loc_telefone = "(11) 3333-4444", loc_tipocontribuinte = new MelbeTro.Domain.DTO.API.ChaveTipoContribuinte { key = 1 },
                endereco = new MelbeTro.Domain.DTO.Endereco { cep_cep = "01393-001", est_sigla = "SP", cid_descricao = "Sao Paulo", log_logradouro = "AVENIDA PAULISTA", bai_nome = "BELA VISTA" }
            };
        }

        [Fact]
        public void EmpresaNovaAtivadaPeloEmailEntraComASenhaDada()
        {
            // The password goes in base 64 of its UTF-8 bytes, and the login below uses it in
            // plain text.
            Assert.True(new EmpresaAppService().AtivarNovaEmpresa("u9316@teste.com.br", Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes("segredo"))));

            Assert.True(new EmpresaAppService().BuscarEmpresa(9316).emp_ativa);
            Assert.True(new LocalAppService().BuscarLocal(9316L).loc_ativo);
            Assert.True(new UsuarioAppService().EfetuarLogin("u9316@teste.com.br", "segredo").usu_admin);
        }

        [Fact]
        public void FilialNovaHerdaOPlanoDaMatriz()
        {
            // The new branch is not the head office and should take the head office's plan.
            var filial = new LocalAppService().Incluir(9305, NovaFilial());

            Assert.Equal("0093", filial.loc_codigo);
            Assert.False(filial.loc_matriz);
            Assert.Equal("CENTRO", new LocalAppService().BuscarLocal(filial.loc_id).loc_nomefantasia);
            // The state comes from the address's est_sigla, resolved through the São Paulo rows
            // seeded by LocalEmSaoPaulo.
            Assert.Equal("SP", new LocalAppService().RetornaUfLocal(filial.loc_id));
            var plano = new LocalPlanoAppService().RetornaPlanoAtual(filial.loc_id);
            Assert.Equal(9305, plano.pla_id);
            // The branch's plan carries the head office's validity date, not one newly computed.
            Assert.Equal(Validade, plano.lcp_validadeplano);
            // A NF-e configuration is expected to exist for the branch, set to the production
            // environment.
            using (var contexto = new MelbeTroContext())
                Assert.Equal((int)MelbeTro.Domain.Enuns.TipoAmbiente.taProducao, contexto.Set<Entidades.LocalConfigNFe>().Single(c => c.loc_id == filial.loc_id).lcn_ambienteemissao);
        }

        [Fact]
        public void FilialSemBairroIncluidaEEditada()
        {
            var dados = NovaFilial();
            // This test posts a CNPJ other than NovaFilial's own.
            dados.loc_cnpj = new CNPJ("11222333009480");
            dados.endereco.bai_nome = "";
            // An empty district name must still be accepted on insert.
            var filial = new LocalAppService().Incluir(9305, dados);

            dados.loc_id = filial.loc_id;
            dados.loc_descricao = "LOJA NORTE";
            // The edit reuses the same DTO, now carrying the new branch's id.
            Assert.Equal("LOJA NORTE", new LocalAppService().Editar(9305, dados).loc_descricao);
            // Editing must keep the branch on the same address row instead of creating a new one.
            Assert.Equal(filial.lcd_id, new LocalAppService().BuscarLocal(filial.loc_id).lcd_id);
            // E vai aos PDVs, como as filiais com bairro.
            Assert.Contains(filial.loc_id, new LocalAppService().DownloadDados(9305, filial.loc_id).dados.Cast<MelbeTro.Domain.DTO.PdvSincro.LocalPdvDTO>().Select(l => l.loc_id));
        }
    }
}
