/*
 * Seeds the shared test database with raw SQL so each test class can build its own company data.
 * Criar, Produto and Pessoa all run their inserts through Sql, which opens a new MelbeTroContext
 * for each call. Every insert ends in PostgreSQL's on conflict do nothing. Calling a helper again
 * with the same codes, as the test class constructors do before every test, therefore leaves the
 * existing rows as they are.
 */
using System;
using MelbeTro.Data.Context;

namespace MelbeTro.Tests.Application
{
    /// <summary>Uma empresa com seu usuário e um local (matriz), com os códigos dados, no banco do fixture.</summary>
    internal static class EmpresaTeste
    {
        /// <summary>Executa o SQL (com {0}, {1}... para os valores) no banco do fixture.</summary>
        public static void Sql(string sql, params object[] valores)
        {
            // Entity Framework's ExecuteSqlCommand sends the {0}, {1} placeholders as query
            // parameters instead of pasting the values into the text.
            using (var contexto = new MelbeTroContext())
                contexto.Database.ExecuteSqlCommand(sql, valores);
        }

        /// <summary>
        /// One code keys the whole chain: the street, its city link, the user, the company owned by
        /// that user and its head-office local all get codigo as their id. {1} fills every
        /// inclusion and last-login date.
        /// </summary>
        public static void Criar(int codigo)
        {
            // The mixed-case column name stays double-quoted (doubled inside the verbatim string)
            // because PostgreSQL folds unquoted names to lower case.
            Sql(@"
insert into logradouro (log_id, log_logradouro) values ({0}, 'RUA A') on conflict do nothing;
insert into logradourocidade (lcd_id, log_id) values ({0}, {0}) on conflict do nothing;
insert into usuario (usu_id, usu_email, usu_senha, usu_nome, usu_datainclusao, usu_ultimologin, usu_ativo, usu_admin, usu_usuariopdv, usu_suporte, usu_sac)
  values ({0}, 'u' || {0} || '@teste.com.br', 'x', 'USUARIO', {1}, {1}, true, false, false, false, false) on conflict do nothing;
insert into empresa (emp_id, usu_id, emp_nomefantasia, emp_razaosocial, emp_ativa, emp_datainclusao, emp_regimetributario, emp_enquadramentofiscal, emp_usasac)
  values ({0}, {0}, 'LOJA', 'LOJA LTDA', true, {1}, 1, 1, false) on conflict do nothing;
insert into local (loc_id, emp_id, loc_cnpj, loc_cpf, lcd_id, loc_email, loc_substitutotributario, loc_ativo, loc_cpfresponsavel, loc_datainclusao, loc_matriz, loc_incentivofiscalissqn, loc_centrodistribuicao, loc_tipoemissao, ""loc_ModoCoexistencia"")
  values ({0}, {0}, '11222333000181', '', {0}, 'loja@teste.com.br', false, true, '', {1}, true, false, false, 1, false) on conflict do nothing;",
                    codigo, DateTime.Now);
        }

        /// <summary>
        /// The product's id and its pro_codigo are both the given code. The origin '0' and unit
        /// 'UN' rows it points to are shared by all companies and are inserted only when missing.
        /// </summary>
        public static void Produto(int empresa, long codigo, string descricao)
        {
            Sql(@"
insert into cstorigemmercadoria (orm_id, orm_descricao) values ('0', 'NACIONAL') on conflict do nothing;
insert into unidademedida (ump_id, ump_descricao, ump_casasdecimais) values ('UN', 'UNIDADE', 0) on conflict do nothing;
insert into produto (pro_id, emp_id, orm_id, ump_id, pro_codigo, pro_descricao, pro_produto, pro_servico, pro_materiaprima, pro_usabalanca, pro_ativo, pro_usagrade, pro_eaninvalido, pro_fabricacaopropria, pro_naocontrolaestoque)
  values ({1}, {0}, '0', 'UN', {1}, {2}, true, false, false, false, true, false, false, false, false) on conflict do nothing;",
                    empresa, codigo, descricao);
        }

        /// <summary>Uma pessoa física da empresa, ainda sem cadastro de cliente.</summary>
        public static void Pessoa(int empresa, long codigo, string nome)
        {
            Sql(@"
insert into pessoa (pes_id, emp_id, pes_nome, pes_fisicajuridica, pes_datainclusao, pes_ativo, pes_cliente, pes_fornecedor, pes_vendedor, pes_transportador, pes_funcionario, pes_motorista, pes_orgaopublico, pes_contato, pes_parceiro)
  values ({1}, {0}, {2}, 1, {3}, true, true, false, false, false, false, false, false, false, false) on conflict do nothing;",
                    empresa, codigo, nome, DateTime.Now);
        }
    }
}
