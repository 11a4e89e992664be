namespace MelbeTro.Tests.Cadastros
{
    /// <summary>Linhas de apoio dos testes de cadastro, além das de EmpresaTeste.</summary>
    internal static class CadastrosTeste
    {
        /// <summary>Um produto de EmpresaTeste.Produto, completo para ser lido pela entidade (kit de composição falso).</summary>
        public static void Produto(int empresa, long codigo, string descricao)
        {
            Application.EmpresaTeste.Produto(empresa, codigo, descricao);
            Application.EmpresaTeste.Sql("update produto set pro_kitcomposicao = false where pro_id = {0};", codigo);
        }

        /// <summary>Põe o local (de EmpresaTeste.Criar) em São Paulo, SP: país, estado, cidade e CEP.</summary>
        public static void LocalEmSaoPaulo(int codigo)
        {
            Application.EmpresaTeste.Sql(@"
insert into pais (pse_id, pse_nome, pse_sigla, pse_codigoiso, pse_codigobacen, pse_status) values (33, 'BRASIL', 'BR', 76, '1058', true) on conflict do nothing;
insert into estado (est_id, pse_id, est_sigla, est_descricao, est_status) values (35, 33, 'SP', 'SAO PAULO', true) on conflict do nothing;
insert into cidade (cid_id, est_id, cid_descricao, cid_capitalestado, cid_capitalpais, cid_ibge, cid_numcepinicial, cid_numcepfinal, cid_status)
  values (3550308, 35, 'SAO PAULO', true, false, 3550308, '01000000', '05999999', true) on conflict do nothing;
insert into cep (cep_id, cep_cep, cid_id) values (9300001, '01393001', 3550308) on conflict do nothing;
update logradourocidade set cep_id = 9300001, cid_id = 3550308 where lcd_id = {0};", codigo);
        }
    }
}
