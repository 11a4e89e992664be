/*
 * Creates, updates, deactivates, deletes, lists and counts the employees of one company (emp_id),
 * and returns full employee records. Each employee is a Funcionario row linked to a Pessoa, which
 * in turn has a PessoaFisica row holding CPF, RG and birth data. Both write paths take the API DTO
 * through the same steps: upsert the Pessoa, upsert the PessoaFisica, store the contact and
 * address lists, save the Funcionario, and only then save the extra fields through
 * SalvarDadosCamposAdicionaisFuncionario, because those need the employee's fun_id. Listar and
 * TotalRegistros build raw SQL with {0}-style parameters and apply the same joins and text filter.
 * The two ListarFuncionario methods assemble a FuncionarioDTO with one repository lookup per
 * related row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http.Headers;
using MelbeTro.Data.Repositories;
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Helpers;
using MelbeTro.Domain.DTO.API;
using MelbeTro.Domain.ValueObjects;
using MelbeTro.Domain.Enuns;
using MelbeTro.Domain.Services;
using Vendedor = MelbeTro.Domain.Entities.Vendedor;

namespace MelbeTro.Application
{
    /// <summary>
    /// Application service for employees. Each employee (Funcionario) hangs off a Pessoa row scoped
    /// to a company (emp_id), plus a PessoaFisica row that carries CPF, RG and birth data. Every
    /// repository here gets its own MelbeTroContext, so each Commit persists on its own and nothing
    /// is rolled back together.
    /// </summary>
    public class FuncionarioAppService : MelbeTro.Domain.Interfaces.Application.IFuncionarioAppService
    {
        /// <summary>
        /// Upserts a whole employee from the DTO and returns the saved Funcionario entity. Despite
        /// its name, it falls back to inserting at each level: a new Pessoa when none matches in
        /// the company, a new PessoaFisica when the person has none, and a new Funcionario when
        /// fun_id matches no row. Every step commits on its own. A failure part way through
        /// therefore leaves the earlier steps saved, for example a person edited while the employee
        /// row is not.
        /// </summary>
        public MelbeTro.Domain.Entities.Funcionario Editar(int codigoEmpresa, MelbeTro.Domain.DTO.API.Funcionario funcionario)
        {
            FuncionarioRepository funcionarioRepository = new FuncionarioRepository(new MelbeTroContext());
            PessoaRepository pessoaRepository = new PessoaRepository(new MelbeTroContext());
            PessoaAppService pessoaAppService = new PessoaAppService();
            // pes_id is nullable in the DTO, as the null check in the DTO overload of Incluir
            // shows. The explicit cast here requires it to have a value and throws
            // InvalidOperationException when it is null.
            long codigoPessoa = (long)funcionario.pes_id;
            long codigoFuncionario = (long)funcionario.fun_id;
            // The lookup is scoped to the company. A pes_id that exists but belongs to another
            // emp_id is treated as not found, so a new Pessoa is created in this company rather
            // than the other company's row being edited.
            Pessoa pessoa = pessoaRepository.Buscar(p => p.emp_id == codigoEmpresa && p.pes_id == codigoPessoa);
            if (pessoa != null)
            {
                // Rewrites the person's name, forces the type to FisicaJuridica.Fisica and stamps
                // DateTime.Today. The existing role flags (cliente, fornecedor, vendedor,
                // transportador, motorista, idestrangeiro, orgaopublico) are read back from the
                // loaded row and passed through unchanged, so only the employee-related fields
                // change.
                pessoaAppService.Editar(pessoa.pes_id, codigoEmpresa, funcionario.pes_nome, FisicaJuridica.Fisica, true, DateTime.Today, pessoa.pes_cliente, pessoa.pes_fornecedor, pessoa.pes_vendedor, pessoa.pes_transportador, true, pessoa.pes_motorista, pessoa.pes_idestrangeiro, pessoa.pes_orgaopublico);
                codigoPessoa = pessoa.pes_id;
            }
            else
            {
                // Creates a new person in the company with both dates set to today and the literal
                // flags shown. codigoPessoa is replaced with the generated pes_id, so every later
                // step links to this new row instead of the DTO's pes_id.
                pessoa = pessoaAppService.Incluir(codigoEmpresa, funcionario.pes_nome, FisicaJuridica.Fisica, DateTime.Today, true, DateTime.Today, false, false, false, false, true, false, "", false);
                codigoPessoa = pessoa.pes_id;
            }
            //salvar pessoa física
            MelbeTro.Domain.ValueObjects.CPF cpf = new MelbeTro.Domain.ValueObjects.CPF(funcionario.pef_cpf);
            PessoaFisicaRepository pessoaFisicaRepository = new PessoaFisicaRepository(new MelbeTroContext());
            PessoaFisicaAppService pessoaFisicaAppService = new PessoaFisicaAppService();
            // This looks up the PessoaFisica row that belongs to the person. As in Incluir, the row
            // is created when the person has none, such as a person just created above.
            long codigoPessoaFisica = (pessoaFisicaRepository.Buscar(pf => pf.pes_id == codigoPessoa) ?? pessoaFisicaAppService.Incluir(
                codigoPessoa,
                funcionario.ecv_id,
                funcionario.pef_datanascimento,
                funcionario.pef_codigocidadenascimento,
                funcionario.pef_dataalteracao,
                funcionario.pef_sexo,
                cpf,
                funcionario.pef_rgorgaoexpedidor,
                funcionario.pef_rgdataexpedicao,
                funcionario.pef_rguf,
                funcionario.pef_apelido,
                funcionario.pef_nomepai,
                funcionario.pef_nomemae,
                funcionario.pef_renda,
                false,
                funcionario.pef_rg
            )).pef_id;
            // Runs even when the row was just created by the Incluir above, so the DTO's values
            // are written twice in that case. The two calls take the same values in a different
            // order: pef_rg is last in Incluir but comes right after cpf in Editar. Keep this in
            // mind when changing either signature.
            pessoaFisicaAppService.Editar(
                codigoPessoaFisica,
                codigoPessoa,
                funcionario.ecv_id,
                funcionario.pef_datanascimento,
                funcionario.pef_codigocidadenascimento,
                funcionario.pef_dataalteracao,
                funcionario.pef_sexo,
                cpf,
                funcionario.pef_rg,
                funcionario.pef_rgorgaoexpedidor,
                funcionario.pef_rgdataexpedicao,
                funcionario.pef_rguf,
                funcionario.pef_apelido,
                funcionario.pef_nomepai,
                funcionario.pef_nomemae,
                funcionario.pef_renda,
                false
            );
            //salvar outras informações da pessoa física
            PessoaOcupacaoAppService pessoaOcupacaoAppService = new PessoaOcupacaoAppService();
            // Occupations and nationalities are keyed by the PessoaFisica id, while phones,
            // e-mails and other contacts further down are keyed by the Pessoa id. The DTO lists
            // are handed over as they are, so how empty or null lists are treated is decided by
            // each service.
            pessoaOcupacaoAppService.IncluirOcupacao(codigoPessoaFisica, funcionario.listaOcupacao);
            PessoaNacionalidadeAppService pessoaNacionalidadeAppService = new PessoaNacionalidadeAppService();
            pessoaNacionalidadeAppService.IncluirNacionalidade(codigoPessoaFisica, funcionario.listaNacionalidade);
            PessoaTelefoneAppService pessoaTelefoneAppService = new PessoaTelefoneAppService();
            pessoaTelefoneAppService.IncluirTelefone(codigoPessoa, funcionario.listaTelefones);
            PessoaEmailAppService pessoaEmailAppService = new PessoaEmailAppService();
            pessoaEmailAppService.IncluirEmail(codigoPessoa, funcionario.emails);
            PessoaOutroContatoAppService pessoaOutroContatoAppService = new PessoaOutroContatoAppService();
            pessoaOutroContatoAppService.IncluirOutroContato(codigoPessoa, funcionario.listaOutrosContatos);
            PessoaEnderecoAppService pessoaEnderecoAppService = new PessoaEnderecoAppService(null);
            // The address service gets both ids. codigoPessoaFisica is passed alongside
            // codigoPessoa, and the read methods below show state registrations being looked up
            // per address.
            pessoaEnderecoAppService.Incluir(codigoPessoa, funcionario.listaEnderecos, false, codigoPessoaFisica);
            //salvar dados do funcionário
            MelbeTro.Domain.Entities.Funcionario funcionarioObjeto = funcionarioRepository.Buscar(f => f.fun_id == codigoFuncionario);
            // The employee lookup uses fun_id alone, with no company filter. A DTO whose fun_id
            // matches no row falls into the insert branch below.
            if (funcionarioObjeto != null)
            {
                // The employee is active unless the DTO gives a dismissal date or an explicit
                // false for fun_ativo. For example, fun_ativo true together with fun_datademissao
                // set still stores the employee as inactive.
                bool funcionarioAtivo = true;
                if (funcionario.fun_datademissao != null || funcionario.fun_ativo == false)
                {
                    funcionarioAtivo = false;
                }
                funcionarioObjeto.SetFun_CodigoFolhaFuncionario(funcionario.fun_codigonafolha);
                funcionarioObjeto.SetFun_CodigoSupervisorFuncionario(funcionario.supervisor?.fun_id);
                funcionarioObjeto.SetFun_DataAdmissaoFuncionario(funcionario.fun_dataadmissao);
                funcionarioObjeto.SetFun_AtivoInativoFuncionario(funcionarioAtivo);
                funcionarioObjeto.SetFun_DataDemissaoFuncionario(funcionario.fun_datademissao);
                // Links the employee to codigoPessoa. If the person lookup above missed and a new
                // Pessoa was created, the existing employee moves to that new person.
                funcionarioObjeto.SetFun_PessoaId(codigoPessoa);
                funcionarioObjeto.SetFun_ValorCustoHoraFuncionario(funcionario.fun_valorcustohora);
                funcionarioObjeto.SetFun_ValorCustomesFuncionario(funcionario.fun_valorcustomes);
                // The employee row is committed before the extra fields are saved, so a failure in
                // SalvarDadosCamposAdicionaisFuncionario leaves this update in place.
                funcionarioRepository.Editar(funcionarioObjeto);
                funcionarioRepository.Commit();
                //salvar os campos adicionais de funcionário
                SalvarDadosCamposAdicionaisFuncionario(codigoEmpresa, funcionarioObjeto.fun_id, funcionario);
                return funcionarioObjeto;
            }
            else
            {
                // In the insert branch, fun_ativo is passed exactly as the DTO gives it, without
                // the dismissal-date rule used in the edit branch. The supervisor comes from
                // supervisor?.fun_id, so a null supervisor object stores a null supervisor.
                MelbeTro.Domain.Entities.Funcionario funcionarioObjeto2 = new MelbeTro.Domain.Entities.Funcionario(codigoPessoa, funcionario.fun_dataadmissao, funcionario.fun_datademissao, funcionario.fun_valorcustohora, funcionario.fun_valorcustomes, funcionario.fun_ativo, funcionario.fun_codigonafolha, funcionario.supervisor?.fun_id);
                funcionarioRepository.Inserir(funcionarioObjeto2);
                funcionarioRepository.Commit();
                //salvar os campos adicionais de funcionário
                SalvarDadosCamposAdicionaisFuncionario(codigoEmpresa, funcionarioObjeto2.fun_id, funcionario);
                return funcionarioObjeto2;
            }
        }
        /// <summary>
        /// Deletes only the Funcionario row. The linked Pessoa, PessoaFisica and their contact rows
        /// are not touched here.
        /// </summary>
        public void Excluir(long codigoFuncionario)
        {
            FuncionarioRepository funcionarioRepository = new FuncionarioRepository(new MelbeTroContext());
            MelbeTro.Domain.Entities.Funcionario funcionario = funcionarioRepository.BuscarPorId(codigoFuncionario);
            funcionarioRepository.Deletar(funcionario);
            funcionarioRepository.Commit();
        }
        /// <summary>
        /// Deactivates an employee by setting it inactive with today's dismissal date, and clears
        /// it as supervisor on every employee it supervises. Each subordinate is committed one by
        /// one, and the employee's own change is committed last. If a subordinate update fails, the
        /// employee stays active while the subordinates already cleared stay cleared.
        /// </summary>
        public void Inativar(long codigoFuncionario)
        {
            FuncionarioRepository funcionarioRepository = new FuncionarioRepository(new MelbeTroContext());
            FuncionarioRepository funcionarioRepositorySupervisor = new FuncionarioRepository(new MelbeTroContext());
            MelbeTro.Domain.Entities.Funcionario funcionario = funcionarioRepository.BuscarPorId(codigoFuncionario);
            funcionario.SetFun_AtivoInativoFuncionario(false);
            funcionario.SetFun_DataDemissaoFuncionario(DateTime.Today);
            //inativa o funcionario como supervisor dos funcionarios que ele é supervisor ou seja inativa o funcionario como supervisor dos funcionarios que ele é supervisor.
            foreach (MelbeTro.Domain.Entities.Funcionario fun in funcionarioRepository.Consultar(f => f.fun_supervisor == codigoFuncionario))
            {
                // Each subordinate is reloaded through a second repository with its own context
                // and committed there. This keeps those commits separate from the first context,
                // which still holds the pending change to the employee being deactivated.
                MelbeTro.Domain.Entities.Funcionario objeto = funcionarioRepositorySupervisor.BuscarPorId(fun.fun_id);
                objeto.SetFun_CodigoSupervisorFuncionario(null);
                funcionarioRepositorySupervisor.Editar(objeto);
                funcionarioRepositorySupervisor.Commit();

            }
            // The deactivated employee is saved only after all subordinates have been cleared.
            funcionarioRepository.Editar(funcionario);
            funcionarioRepository.Commit();
        }
        /// <summary>
        /// Turns an existing seller into an employee. It loads the Vendedor, edits its Pessoa and
        /// inserts a bare Funcionario for that person. The person is looked up by pes_id alone.
        /// codigoEmpresa is only passed to PessoaAppService.Editar and is not used to filter
        /// anything here.
        /// </summary>
        public MelbeTro.Domain.Entities.Funcionario Incluir(int codigoEmpresa, long codigoVendedor)
        {
            FuncionarioRepository funcionarioRepository = new FuncionarioRepository(new MelbeTroContext());
            VendedorRepository vendedorRepository = new VendedorRepository(new MelbeTroContext());
            Vendedor vendedor = vendedorRepository.BuscarPorId(codigoVendedor);

            //PessoaRepository
            PessoaRepository pessoaRepository = new PessoaRepository(new MelbeTroContext());
            // Vendedor and Pessoa are loaded without null checks, so an unknown codigoVendedor
            // surfaces as an exception when their fields are read.
            Pessoa pessoa = pessoaRepository.Buscar(p => p.pes_id == vendedor.pes_id);

            //update na tabela de pessoa
            PessoaAppService pessoaAppService = new PessoaAppService();
            // Unlike the DTO-based paths, this keeps the person's existing name and FisicaJuridica
            // value and only sets the two true flags and today's date. All role flags are carried
            // through from the loaded row.
            pessoaAppService.Editar(vendedor.pes_id, codigoEmpresa, pessoa.pes_nome, (FisicaJuridica)pessoa.pes_fisicajuridica, true, DateTime.Today, pessoa.pes_cliente, pessoa.pes_fornecedor, pessoa.pes_vendedor, pessoa.pes_transportador, true, pessoa.pes_motorista, pessoa.pes_idestrangeiro, pessoa.pes_orgaopublico);

            //Inserir na tabela de Funcionarios
            MelbeTro.Domain.Entities.Funcionario funcionario = new MelbeTro.Domain.Entities.Funcionario(vendedor.pes_id, null, null, null, null, true, null, null);
            // The new employee has only pes_id and an active flag. The dates, costs, payroll code
            // and supervisor are all null, ready to be filled in later through Editar.
            funcionarioRepository.Inserir(funcionario);
            funcionarioRepository.Commit();
            return funcionario;
        }
        /// <summary>
        /// Creates an employee from the API DTO. Like Editar, this method also creates the
        /// PessoaFisica row when the person has none.
        /// </summary>
        public MelbeTro.Domain.Entities.Funcionario Incluir(int codigoEmpresa, MelbeTro.Domain.DTO.API.Funcionario funcionario)
        {
            //inserir pessoa física, dados do funcionário, qualificações, históricos e custos.
            FuncionarioRepository funcionarioRepository = new FuncionarioRepository(new MelbeTroContext());
            // A missing pes_id becomes 0. Unless a Pessoa with id 0 exists in the company, the
            // lookup below misses and a new person is created.
            long codigoPessoa = funcionario.pes_id == null ? 0 : (long)funcionario.pes_id;
            //se não existir a Pessoa então inseri uma nova pessoa e caso existe uma pessoa então atualiza os dados
            PessoaRepository pessoaRepository = new PessoaRepository(new MelbeTroContext());
            Pessoa pessoa = pessoaRepository.Buscar(p => p.emp_id == codigoEmpresa && p.pes_id == codigoPessoa);
            PessoaAppService pessoaAppService = new PessoaAppService();
            // Same person upsert as in Editar: an existing row in the company is rewritten with
            // the DTO name and type Fisica, keeping its role flags. Otherwise a new person is
            // created and its generated id replaces codigoPessoa.
            if (pessoa != null)
            {
                pessoaAppService.Editar(codigoPessoa, codigoEmpresa, funcionario.pes_nome, FisicaJuridica.Fisica, true, DateTime.Today, pessoa.pes_cliente, pessoa.pes_fornecedor, pessoa.pes_vendedor, pessoa.pes_transportador, true, pessoa.pes_motorista, pessoa.pes_idestrangeiro, pessoa.pes_orgaopublico);
                codigoPessoa = pessoa.pes_id;
            }
            else
            {
                pessoa = pessoaAppService.Incluir(codigoEmpresa, funcionario.pes_nome, FisicaJuridica.Fisica, DateTime.Today, true, DateTime.Today, false, false, false, false, true, false, "", false);
                codigoPessoa = pessoa.pes_id;
            }
            MelbeTro.Domain.ValueObjects.CPF cpf = new MelbeTro.Domain.ValueObjects.CPF(funcionario.pef_cpf);
            PessoaFisicaRepository pessoaFisicaRepository = new PessoaFisicaRepository(new MelbeTroContext());
            PessoaFisicaAppService pessoaFisicaAppService = new PessoaFisicaAppService();
            long codigoPessoaFisica = 0;
            //verificar se já existe a pessoa física, se já existir, atualiza, se não, insere
            MelbeTro.Domain.Entities.PessoaFisica pessoaFisicaObjeto = pessoaFisicaRepository.Buscar(pf => pf.pes_id == codigoPessoa);
            // Unlike Editar, exactly one PessoaFisica call is made here: Editar when a row exists
            // for the person, Incluir otherwise. Either way, codigoPessoaFisica ends up as that
            // row's pef_id.
            if (pessoaFisicaObjeto != null)
            {
                pessoaFisicaObjeto = pessoaFisicaAppService.Editar(
                    pessoaFisicaObjeto.pef_id,
                    codigoPessoa,
                    funcionario.ecv_id,
                    funcionario.pef_datanascimento,
                    funcionario.pef_codigocidadenascimento,
                    funcionario.pef_dataalteracao,
                    funcionario.pef_sexo,
                    cpf,
                    funcionario.pef_rg,
                    funcionario.pef_rgorgaoexpedidor,
                    funcionario.pef_rgdataexpedicao,
                    funcionario.pef_rguf,
                    funcionario.pef_apelido,
                    funcionario.pef_nomepai,
                    funcionario.pef_nomemae,
                    funcionario.pef_renda,
                    false
                );
                codigoPessoaFisica = pessoaFisicaObjeto.pef_id;
            }
            else
            {
                pessoaFisicaObjeto = pessoaFisicaAppService.Incluir(
                    codigoPessoa,
                    funcionario.ecv_id,
                    funcionario.pef_datanascimento,
                    funcionario.pef_codigocidadenascimento,
                    funcionario.pef_dataalteracao,
                    funcionario.pef_sexo,
                    cpf,
                    funcionario.pef_rgorgaoexpedidor,
                    funcionario.pef_rgdataexpedicao,
                    funcionario.pef_rguf,
                    funcionario.pef_apelido,
                    funcionario.pef_nomepai,
                    funcionario.pef_nomemae,
                    funcionario.pef_renda,
                    false,
                    funcionario.pef_rg
                );
                codigoPessoaFisica = pessoaFisicaObjeto.pef_id;
            }
            // Same contact and address steps as in Editar. Occupations and nationalities use the
            // PessoaFisica id; phones, e-mails, other contacts and addresses use the Pessoa id.
            PessoaOcupacaoAppService pessoaOcupacaoAppService = new PessoaOcupacaoAppService();
            pessoaOcupacaoAppService.IncluirOcupacao(codigoPessoaFisica, funcionario.listaOcupacao);
            PessoaNacionalidadeAppService pessoaNacionalidadeAppService = new PessoaNacionalidadeAppService();
            pessoaNacionalidadeAppService.IncluirNacionalidade(codigoPessoaFisica, funcionario.listaNacionalidade);
            PessoaTelefoneAppService pessoaTelefoneAppService = new PessoaTelefoneAppService();
            pessoaTelefoneAppService.IncluirTelefone(codigoPessoa, funcionario.listaTelefones);
            PessoaEmailAppService pessoaEmailAppService = new PessoaEmailAppService();
            pessoaEmailAppService.IncluirEmail(codigoPessoa, funcionario.emails);
            PessoaOutroContatoAppService pessoaOutroContatoAppService = new PessoaOutroContatoAppService();
            pessoaOutroContatoAppService.IncluirOutroContato(codigoPessoa, funcionario.listaOutrosContatos);
            PessoaEnderecoAppService pessoaEnderecoAppService = new PessoaEnderecoAppService(null);
            pessoaEnderecoAppService.Incluir(codigoPessoa, funcionario.listaEnderecos, false, codigoPessoaFisica);
            // A new Funcionario is always created here, and always active regardless of fun_ativo
            // or fun_datademissao. The supervisor comes from codigoSupervisor, while Editar reads
            // it from supervisor?.fun_id.
            MelbeTro.Domain.Entities.Funcionario funcionarioObjeto = new MelbeTro.Domain.Entities.Funcionario(codigoPessoa, funcionario.fun_dataadmissao, funcionario.fun_datademissao, funcionario.fun_valorcustohora, funcionario.fun_valorcustomes, true, funcionario.fun_codigonafolha, funcionario.codigoSupervisor);
            funcionarioRepository.Inserir(funcionarioObjeto);
            funcionarioRepository.Commit();
            //salvar os campos adicionais de funcionário
            SalvarDadosCamposAdicionaisFuncionario(codigoEmpresa, funcionarioObjeto.fun_id, funcionario);
            return funcionarioObjeto;
        }
        #region Interfaces
        /// <summary>
        /// Stores two kinds of extra employee data. The first is the typed list
        /// funcionarioCampoPersonalizado, which is passed to its own service. The second is the
        /// JSON text camposAdicionais, an object whose keys name additional fields and whose values
        /// are written to FuncionarioCampoAdicional rows for idFuncionario. Any exception is
        /// rethrown to the caller.
        /// </summary>
        private void SalvarDadosCamposAdicionaisFuncionario(int codigoEmpresa, long idFuncionario, MelbeTro.Domain.DTO.API.Funcionario dadosFuncionario)
        {
            try
            {
                //inclui campos personalizados
                if (dadosFuncionario.funcionarioCampoPersonalizado != null && dadosFuncionario.funcionarioCampoPersonalizado.Count() > 0)
                {
                    // The list is saved only when it has at least one item. It is passed
                    // unchanged, and idFuncionario is not given to this service.
                    FuncionarioCampoPersonalizadoAppService funcionarioCampoPersonalizadoAppService = new FuncionarioCampoPersonalizadoAppService(null);
                    funcionarioCampoPersonalizadoAppService.Salvar(dadosFuncionario.funcionarioCampoPersonalizado);
                }
                //inclui campos adicionais
                if (!string.IsNullOrEmpty(dadosFuncionario.camposAdicionais))
                {
                    FuncionarioCampoAdicionalRepository funcionarioCampoAdicionalRepository = new FuncionarioCampoAdicionalRepository(new MelbeTroContext());
                    CampoAdicionalRepository campoAdicionalRepository = new CampoAdicionalRepository(new MelbeTroContext());
                    // camposAdicionais must be a JSON object. Each property is handled in turn,
                    // and a JSON null value becomes a null object in the dictionary.
                    foreach (var campo in Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, object>>(dadosFuncionario.camposAdicionais))
                    {
                        // Keys are matched to the company's cac_model case-insensitively. Only
                        // fields with at least one CampoAdicionalFuncionario link qualify. A key
                        // with no matching field is skipped, so unknown keys never reach the
                        // database.
                        CampoAdicional campoAdicional = campoAdicionalRepository.Buscar(c => c.emp_id == codigoEmpresa && c.cac_model.ToLower() == campo.Key.ToLower() && c.CampoAdicionalFuncionario.Where(ca => ca.cac_id == c.cac_id).FirstOrDefault() != null);
                        if (campoAdicional != null)
                        {
                            string valorCampo = null;
                            if (campo.Value != null)
                            {
                                // Date fields are parsed with DateTime.Parse, which uses the
                                // current culture, and re-formatted by DataHelpers.RetornaData. An
                                // unparsable date throws and stops the remaining keys. Every other
                                // type is stored as the value's ToString text, and a null value
                                // stores null.
                                if (campoAdicional.cac_tipocampo == (byte)TipoCampoAdicional.Data)
                                {
                                    valorCampo = DataHelpers.RetornaData(DateTime.Parse(campo.Value.ToString()));
                                }
                                else
                                {
                                    valorCampo = campo.Value.ToString();
                                }
                            }
                            // Upsert on the pair (fun_id, cac_id). An existing row just gets its
                            // value replaced, so repeating a key updates rather than duplicates.
                            FuncionarioCampoAdicional funcionarioCampoAdicional = funcionarioCampoAdicionalRepository.Buscar(cc => cc.fun_id == idFuncionario && cc.cac_id == campoAdicional.cac_id);
                            if (funcionarioCampoAdicional != null)
                            {
                                funcionarioCampoAdicional.SetFca_valor(valorCampo);
                                funcionarioCampoAdicionalRepository.Editar(funcionarioCampoAdicional);
                            }
                            else
                            {
                                funcionarioCampoAdicional = new FuncionarioCampoAdicional(idFuncionario, campoAdicional.cac_id, valorCampo);
                                funcionarioCampoAdicionalRepository.Inserir(funcionarioCampoAdicional);
                            }

                            // The commit happens once per field. If a later key fails, the fields
                            // already committed stay saved.
                            funcionarioCampoAdicionalRepository.Commit();
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }

        }
        /// <summary>
        /// Returns every active employee of the company as a small DTO with pes_id, fun_id and
        /// name, for use as a supervisor list. It first loads all persons flagged pes_funcionario
        /// and then runs one Funcionario query per person. Persons without an active Funcionario
        /// row are left out.
        /// </summary>
        public List<FuncionarioDTO> buscaSupervisor(int codigoEmpresa)
        {
            PessoaRepository pessoaRepository = new PessoaRepository(new MelbeTroContext());
            FuncionarioRepository funcionarioRepository = new FuncionarioRepository(new MelbeTroContext());
            var pessoas = pessoaRepository.Consultar(p => p.emp_id == codigoEmpresa && p.pes_funcionario == true).ToList();
            List<FuncionarioDTO> listSupervisor = new List<FuncionarioDTO>();
            foreach (var item in pessoas)
            {
                MelbeTro.Domain.Entities.Funcionario funcionario = funcionarioRepository.Buscar(f => f.pes_id == item.pes_id && f.fun_ativo == true);
                if (funcionario != null)
                {
                    FuncionarioDTO funcionarioDTO = new FuncionarioDTO();
                    funcionarioDTO.pes_id = item.pes_id;
                    funcionarioDTO.fun_id = funcionario.fun_id;
                    funcionarioDTO.pes_nome = item.pes_nome;
                    listSupervisor.Add(funcionarioDTO);
                }
            }
            return listSupervisor;
        }
        /// <summary>
        /// Builds the employee grid query and returns it unexecuted as an IQueryable. The
        /// parameters are {0} the company, {1} the filter's digits with a trailing %, and {2} the
        /// filter wrapped in %. Other values such as the fun_id match, the active flag, ordering
        /// and paging are concatenated into the SQL text.
        /// </summary>
        public IQueryable<FuncionarioDTO> Listar(int codigoEmpresa, string filtro = null, string filtroAdicional = null, string ordem = null, int? pagina = null, int? nroRegistros = null, bool gestorWeb = false, int? funcionarioAtivo = null)
        {
            RepositoryBase<FuncionarioDTO> repositoryBase = new RepositoryBase<FuncionarioDTO>(new MelbeTroContext());
            List<object> listParam = new List<object>();
            listParam.Add(codigoEmpresa);
            // The doubled braces in this interpolated string produce a literal {0}, the
            // placeholder for the first parameter. Only principal phone, e-mail and address rows
            // are joined, which keeps each employee to one row in the usual case.
            string sql = $@"select distinct Funcionario.fun_id, Funcionario.fun_ativo, Funcionario.fun_valorcustohora, Funcionario.fun_valorcustomes, Funcionario.fun_dataadmissao,
                           Funcionario.fun_datademissao, Funcionario.fun_codigonafolha, Funcionario.fun_supervisor, Pessoa.pes_id, Pessoa.pes_nome, pessoafisica.pef_id, pessoafisica.pef_cpf, estadocivil.ecv_id, 
                           pessoafisica.pef_datanascimento, pessoafisica.pef_rg, pessoafisica.pef_rgorgaoexpedidor, pessoafisica.pef_rgdataexpedicao, pessoafisica.pef_rguf, pessoafisica.pef_datanascimento, pessoafisica.pef_datanascimento, pessoafisica.pef_sexo, 
                           pessoafisica.pef_apelido, pessoafisica.pef_nomepai, pessoafisica.pef_nomemae,  PessoaTelefone.psc_numero, PessoaEmail.pem_email, 
                           logradouro.log_logradouro, PessoaEndereco.pee_numero, bairro.bai_nome, cep.cep_cep, cidade.cid_id, cidade.cid_descricao, estado.est_id, estado.est_sigla 
                           from Funcionario 
                           inner join Pessoa on (Funcionario.pes_id = Pessoa.pes_id)
                           left join pessoafisica on(pessoafisica.pes_id = Funcionario.pes_id) 
                           left join estadocivil on(pessoafisica.ecv_id = estadocivil.ecv_id) 
                           left join PessoaTelefone on(PessoaTelefone.pes_id = Funcionario.pes_id and PessoaTelefone.psc_principal = true) 
                           left join PessoaEmail on(PessoaEmail.pes_id = Funcionario.pes_id and PessoaEmail.pem_emailprincipal = true) 
                           left join PessoaEndereco on(PessoaEndereco.pes_id = Funcionario.pes_id and PessoaEndereco.pee_enderecoprincipal = true) 
                           left join logradourocidade on(logradourocidade.lcd_id = PessoaEndereco.lcd_id) 
                           left join bairro on(bairro.bai_id = logradourocidade.bai_id)
                           left join cep on(cep.cep_id = logradourocidade.cep_id)
                           left join cidade on(cidade.cid_id = Cep.cid_id)
                           left join logradouro on(logradouro.log_id = logradourocidade.log_id)
                           left join estado on(estado.est_id = cidade.est_id)
                           where Pessoa.emp_id = {{0}}";

            //Filtrar somente quando houver valor no campo filtro
            if (!string.IsNullOrEmpty(filtro))
            {
                // The parameter is added even when the filter has no digits, in which case it is
                // an empty string. This keeps {2} at index 2, because {1} and {2} are positional.
                listParam.Add(!string.IsNullOrEmpty(TextoHelper.RetornaNumeros(filtro)) ? TextoHelper.RetornaNumeros(filtro) + "%" : "");
                listParam.Add("%" + filtro + "%");
                // The fun_id comparison is not a parameter. It inserts Convert.ToInt64 of
                // TextoHelper.RetornaNumeros(filtro) directly into the SQL text.
                sql += " and (pessoa.pes_nome ilike {2} or pessoafisica.pef_apelido ilike {2} or funcionario.fun_id = " + Convert.ToInt64(TextoHelper.RetornaNumeros(filtro)).ToString();
                // CPF and RG are searched only when RetornaNumeros yields more than six
                // characters. For example, filtro "123.456.78" gives "12345678%" as a prefix match
                // on both columns, while "12345" does not search them.
                if (!string.IsNullOrEmpty(TextoHelper.RetornaNumeros(filtro)) && TextoHelper.RetornaNumeros(filtro).Length > 6)
                {
                    sql += " or pessoafisica.pef_cpf ilike {1} or pessoafisica.pef_rg ilike {1}";
                }
                sql += ")";
            }
            //se o filtro adicional não estiver em branco faz a tratativa 
            if (!string.IsNullOrEmpty(filtroAdicional))
            {
                FuncoesFiltrosAdicionaisAppService funcoesFiltrosAppService = new FuncoesFiltrosAdicionaisAppService();
                // The condition text from MontarCondicaoFiltrosAdicionais is appended as is, so it
                // must begin with its own connector such as " and".
                sql += funcoesFiltrosAppService.MontarCondicaoFiltrosAdicionais(filtroAdicional);
            }
            // null or 2 means no status filter; 1 means active only; any other value means
            // inactive only. bool.ToString produces True or False in the SQL.
            if (funcionarioAtivo.HasValue && funcionarioAtivo != 2) //SE FOR IGUAL A 2, CONSIDERA TODOS OS FUNCIONARIOS
            {
                bool statusFuncionario = funcionarioAtivo == 1 ? true : false;
                sql += " and funcionario.fun_ativo = " + statusFuncionario.ToString();
            }

            //ordenação
            if (!string.IsNullOrEmpty(ordem) && System.Text.RegularExpressions.Regex.IsMatch(ordem.Substring(1, ordem.Length - 1), @"^[A-Za-z0-9_.]+$"))
            {
                // The first character of ordem is the direction and the rest is the column.
                // "-pes_nome" gives ORDER BY pes_nome DESC, and any other first character gives
                // ASC. The regex allows only letters, digits, underscore and dot in the column. A
                // one-character ordem leaves an empty column, which fails the regex, so no
                // ordering is added.
                sql += " ORDER BY " + ordem.Substring(1, ordem.Length - 1) + " " + (ordem[0] == '-' ? "DESC" : "ASC");
                if (pagina != null && nroRegistros != null)
                {
                    // Paging is added only together with ordering, and only when both values are
                    // present. For pagina 3 and nroRegistros 20, this gives OFFSET 40 ROWS FETCH
                    // NEXT 20 ROWS ONLY, which means page numbers start at 1.
                    sql += " OFFSET " + ((pagina - 1) * nroRegistros) + " ROWS FETCH NEXT " + nroRegistros + " ROWS ONLY";
                }
            }
            return repositoryBase.ComandoSql(sql, listParam);
        }
        /// <summary>
        /// Turns a JSON filter into SQL conditions on additional fields. With gestorWeb set, it
        /// delegates to RetornaSql for the personalized field table instead. Each JSON property's
        /// value must carry cac_tipocampo, filtro, condicao and cac_id. Each filter becomes an "
        /// and" condition, so an employee must match all of them.
        /// </summary>
        public string retornaSQLCampoAdicionalFuncionario(string filtroAdicional, bool gestorWeb = false)
        {
            if (!gestorWeb)
            {
                dynamic objFiltroAdicional = Newtonsoft.Json.JsonConvert.DeserializeObject(filtroAdicional);
                string SqlWhere = string.Empty;
                foreach (var variavel in objFiltroAdicional)
                {
                    // variavel is a property of the parsed object. First is its value, which holds
                    // the filter fields, so the property names themselves are ignored.
                    dynamic objFiltro = variavel.First;
                    //TRATAR OS CAMPOS QUE PODEM CONVERTER PARA NULL (quando o valor esta vazio)
                    string valorCondicao = string.Empty;
                    // Text, date and identification values are quoted, with any single quote
                    // doubled. For example, O'Neil becomes 'O''Neil'. An empty filter leaves
                    // valorCondicao empty.
                    switch ((TipoCampoAdicional)objFiltro["cac_tipocampo"])
                    {
                        case TipoCampoAdicional.Texto:
                        case TipoCampoAdicional.Data:
                        case TipoCampoAdicional.Identificacao: valorCondicao = (string.IsNullOrEmpty((string)objFiltro["filtro"]) ? "" : "'" + ((string)objFiltro["filtro"]).Replace("'", "''") + "'"); break;
                        case TipoCampoAdicional.ValorMonetario:
                        case TipoCampoAdicional.Numero:
                            decimal valorNumerico;
                            // A numeric filter is kept as raw text only when it parses as a
                            // decimal in the invariant culture, with a dot as the decimal
                            // separator. Otherwise valorCondicao is null.
                            valorCondicao = (string.IsNullOrEmpty((string)objFiltro["filtro"]) || !decimal.TryParse((string)objFiltro["filtro"], System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out valorNumerico) ? null : (string)objFiltro["filtro"]); break;
                        case TipoCampoAdicional.Marcador:
                            if (!string.IsNullOrEmpty((string)objFiltro["filtro"]))
                            {
                                // A checkbox filter keeps only the letters after accents are
                                // stripped, then upper-cases them. "Sim" or "sim!" gives 'true',
                                // and any other non-empty text gives 'false'.
                                var condicao = TextoHelper.RetornaLetras(TextoHelper.RemoverAcentos((string)objFiltro["filtro"])).ToUpper();
                                if (condicao == "SIM")
                                {
                                    valorCondicao = "'true'";
                                }
                                else
                                {
                                    valorCondicao = "'false'";
                                }
                            }
                            break;
                    }
                    //Define a forma de condição para efetuar a busca
                    string condicaoSQL = string.Empty;
                    // condicao picks the comparison operator. Igual is the only case that checks
                    // for an empty filter, which turns it into an is null test.
                    switch ((CondicaoFiltroCampoAdicional)objFiltro["condicao"])
                    {
                        case CondicaoFiltroCampoAdicional.Igual:
                            if (string.IsNullOrEmpty((string)objFiltro["filtro"]))
                            {
                                // The empty value is still placed after "is null", so the
                                // condition reads "fca_valor is null" with nothing after it.
                                condicaoSQL = "is null";
                            }
                            else
                            {
                                condicaoSQL = " = ";
                            }
                            break;
                        case CondicaoFiltroCampoAdicional.MaiorQue: condicaoSQL = " > "; break;
                        case CondicaoFiltroCampoAdicional.MenorQue: condicaoSQL = " < "; break;
                        case CondicaoFiltroCampoAdicional.MaiorQueOuIgualA: condicaoSQL = " >= "; break;
                        case CondicaoFiltroCampoAdicional.MenorQueOuIgualA: condicaoSQL = " <= "; break;
                        case CondicaoFiltroCampoAdicional.DiferenteDe: condicaoSQL = " <> "; break;
                        case CondicaoFiltroCampoAdicional.IniciaCom:
                            condicaoSQL = " ilike ";
                            // The like patterns remove every quote from the already-quoted value
                            // and then wrap it again. For example, 'O''Neil' with IniciaCom
                            // becomes 'ONeil%', so a name containing a quote is matched with the
                            // quote dropped.
                            valorCondicao = "'" + valorCondicao.Replace("'", "") + "%'";
                            break;
                        case CondicaoFiltroCampoAdicional.TerminaCom:
                            condicaoSQL = " ilike ";
                            valorCondicao = "'%" + valorCondicao.Replace("'", "") + "'";
                            break;
                        case CondicaoFiltroCampoAdicional.ContemEmAlgumaParte:
                            condicaoSQL = " ilike ";
                            valorCondicao = "'%" + valorCondicao.Replace("'", "") + "%'";
                            break;
                    }
                    // This is the default condition, used for text, identification and checkbox
                    // values. The two branches below replace it for dates and numbers.
                    string wherePart = $@" and campoadicional.cac_id = {(long)objFiltro["cac_id"]}  and funcionariocampoadicional.fca_valor {condicaoSQL} {valorCondicao} {(condicaoSQL == "is null" ? "" : "")} ";
                    if ((TipoCampoAdicional)objFiltro["cac_tipocampo"] == TipoCampoAdicional.Data)
                    {
                        // Dates are compared as YYYY-MM-DD text after both sides are cast to date,
                        // so the stored value and the filter must both be castable to a date.
                        wherePart = $@" and campoadicional.cac_id = {(long)objFiltro["cac_id"]} and to_char(cast(funcionariocampoadicional.fca_valor as date), 'YYYY-MM-DD') {condicaoSQL} to_char(cast({valorCondicao} as date), 'YYYY-MM-DD') ";
                    }
                    if (((TipoCampoAdicional)objFiltro["cac_tipocampo"] == TipoCampoAdicional.ValorMonetario || (TipoCampoAdicional)objFiltro["cac_tipocampo"] == TipoCampoAdicional.Numero))
                    {
                        // Numbers are compared by casting the stored text to float against the raw
                        // filter number.
                        wherePart = $@" and campoadicional.cac_id = {(long)objFiltro["cac_id"]}  and cast(funcionariocampoadicional.fca_valor as float) {condicaoSQL} {valorCondicao} ";
                    }
                    // The nested correlated subquery returns this employee's fun_id only when a
                    // row for the field meets the condition. Otherwise it returns null and the
                    // equality drops the employee.
                    SqlWhere += string.Format(@" and funcionario.fun_id = (select 
                                                             (select funcionariocampoadicional.fun_id
                                                                from campoadicional 
                                                                left join funcionariocampoadicional on (funcionariocampoadicional.cac_id = campoadicional.cac_id)
                                                                where funcionariocampoadicional.fun_id = funcionario.fun_id 
                                                                {0}
                                                              )
                                                            )", wherePart);
                }
                return SqlWhere;
            }

            return RetornaSql.RetornaSQLCampoPersonalizado(filtroAdicional, "funcionariocampopersonalizado.fcp_valor", "funcionario.fun_id");
        }
        /// <summary>
        /// Looks up a person in the company by CPF and builds a full FuncionarioDTO. It returns
        /// null when no PessoaFisica matches. If the person has no Funcionario row, the DTO still
        /// carries the person, document and contact data with the employee fields left unset.
        /// </summary>
        public FuncionarioDTO ListarFuncionarioCpf(int codigoEmpresa, string cpf)
        {
            FuncionarioRepository funcionarioRepository = new FuncionarioRepository(new MelbeTroContext());
            RepositoryBase<PessoaFisicaDTO> repositoryBase = new RepositoryBase<PessoaFisicaDTO>(new MelbeTroContext());
            PessoaRepository pessoaRepository = new PessoaRepository(new MelbeTroContext());
            FuncionarioDTO retorno = new FuncionarioDTO();
            //carregar dados da pessoa física
            List<object> listParam = new List<object>();
            listParam.Add(codigoEmpresa);
            listParam.Add(cpf);
            CPF objCPF = new CPF(cpf);
            long codigoPessoa = 0;
            // The CPF is passed as the raw cpf text, so the stored format must match it exactly.
            // Rows are ordered newest pef_dataalteracao first, so when several persons share the
            // CPF, the most recently changed one wins.
            string sql = $@"select pessoafisica.*, pessoa.* from pessoafisica inner join pessoa on (pessoa.pes_id = pessoafisica.pes_id) where pessoa.emp_id = {{0}} and pessoafisica.pef_cpf = {{1}} order by pessoafisica.pef_dataalteracao desc";
            IEnumerable<PessoaFisicaDTO> pessoasFisicas = repositoryBase.ComandoSql(sql, listParam);
            if (pessoasFisicas.Count() == 0)
            {
                return null;
            }
            PessoaFisicaDTO pessoaFisica = pessoasFisicas.First();
            codigoPessoa = pessoaFisica.pes_id;
            retorno.pef_id = pessoaFisica.pef_id;
            retorno.pef_datanascimento = pessoaFisica.pef_datanascimento;
            retorno.pef_codigocidadenascimento = pessoaFisica.pef_codigocidadenascimento;
            retorno.pef_dataalteracao = pessoaFisica.pef_dataalteracao;
            retorno.pef_sexo = pessoaFisica.pef_sexo;
            // The CPF is taken from the CPF object built from the cpf argument, not from the
            // stored column.
            retorno.pef_cpf = objCPF.Numero;
            retorno.pef_rg = pessoaFisica.pef_rg;
            retorno.pef_rgorgaoexpedidor = pessoaFisica.pef_rgorgaoexpedidor;
            retorno.pef_rgdataexpedicao = pessoaFisica.pef_rgdataexpedicao;
            retorno.pef_rguf = pessoaFisica.pef_rguf;
            retorno.pef_apelido = pessoaFisica.pef_apelido;
            retorno.pef_nomepai = pessoaFisica.pef_nomepai;
            retorno.pef_nomemae = pessoaFisica.pef_nomemae;
            retorno.ecv_id = pessoaFisica.ecv_id;
            //Carregar os dados do funcionario
            MelbeTro.Domain.Entities.Funcionario funcionario = funcionarioRepository.Buscar(f => f.pes_id == codigoPessoa);
            if (funcionario != null)
            {
                // The Funcionario is found by pes_id alone. fun_id is copied only when the
                // person's emp_id equals codigoEmpresa, and is set to 0 otherwise.
                retorno.fun_id = pessoaFisica.emp_id == codigoEmpresa ? funcionario.fun_id : 0;
                retorno.emp_id = pessoaFisica.emp_id;
                retorno.fun_supervisor = funcionario.fun_supervisor;
                retorno.fun_dataadmissao = funcionario.fun_dataadmissao;
                retorno.fun_datademissao = funcionario.fun_datademissao;
                retorno.fun_valorcustohora = funcionario.fun_valorcustohora;
                retorno.fun_valorcustomes = funcionario.fun_valorcustomes;
                retorno.fun_ativo = funcionario.fun_ativo;
                retorno.fun_codigonafolha = funcionario.fun_codigonafolha;
            }

            //Carregar os dados da pessoa
            Pessoa pessoa = pessoaRepository.Buscar(pes => pes.pes_id == codigoPessoa);
            // The person is read again through the repository, with no null check. Name, active
            // flag and dates come from this row.
            retorno.pes_id = pessoa.pes_id;
            retorno.pes_nome = pessoa.pes_nome;
            retorno.pes_ativa = pessoa.pes_ativo;
            retorno.pes_dataalteracao = pessoa.pes_dataalteracao;
            retorno.pes_datainclusao = pessoa.pes_datainclusao;

            //Carregar as ocupações da pessoa física
            PessoaOcupacaoRepository pessoaOcupacaoRepository = new PessoaOcupacaoRepository(new MelbeTroContext());
            // Each related row costs an extra lookup for its description: CBO for occupations,
            // country for nationalities, type for phones, addresses and other contacts.
            var pessoaOcupacoes = pessoaOcupacaoRepository.Consultar(o => o.pef_id == pessoaFisica.pef_id);
            CboRepository cboRepository = new CboRepository(new MelbeTroContext());
            foreach (var ocupacao in pessoaOcupacoes)
            {
                PessoaOcupacaoDTO ocupacaoDTO = new PessoaOcupacaoDTO();
                ocupacaoDTO.pef_id = ocupacao.pef_id;
                ocupacaoDTO.poc_id = ocupacao.poc_id;
                ocupacaoDTO.poc_principal = ocupacao.poc_principal;
                ocupacaoDTO.cbo_id = ocupacao.cbo_id;
                MelbeTro.Domain.Entities.Cbo cbo = cboRepository.BuscarPorId(ocupacao.cbo_id);
                ocupacaoDTO.cbo_descricao = cbo.cbo_descricao;
                retorno.Ocupacoes.Add(ocupacaoDTO);
            }
            PessoaNacionalidadeRepository pessoaNacionalidadeRepository = new PessoaNacionalidadeRepository(new MelbeTroContext());
            var pessoaNacionalidades = pessoaNacionalidadeRepository.Consultar(n => n.pef_id == pessoaFisica.pef_id);
            PaisRepository paisRepository = new PaisRepository(new MelbeTroContext());
            foreach (var nacionalidade in pessoaNacionalidades)
            {
                PessoaNacionalidadeDTO nacionalidadeDTO = new PessoaNacionalidadeDTO();
                nacionalidadeDTO.pef_id = nacionalidade.pef_id;
                nacionalidadeDTO.pen_dataentradapais = nacionalidade.pen_dataentradapais;
                nacionalidadeDTO.pen_id = nacionalidade.pen_id;
                nacionalidadeDTO.pen_naturalizadobrasil = nacionalidade.pen_naturalizadobrasil;
                nacionalidadeDTO.pen_observacao = nacionalidade.pen_observacao;
                nacionalidadeDTO.pse_id = nacionalidade.pse_id;
                MelbeTro.Domain.Entities.Pais pais = paisRepository.BuscarPorId(nacionalidade.pse_id);
                nacionalidadeDTO.pse_nome = pais.pse_nome;
                retorno.Nacionalidades.Add(nacionalidadeDTO);
            }
            PessoaTelefoneRepository pessoaTelefoneRepository = new PessoaTelefoneRepository(new MelbeTroContext());
            var pessoaTelefones = pessoaTelefoneRepository.Consultar(t => t.pes_id == codigoPessoa);
            TipoTelefoneRepository tipoTelefoneRepository = new TipoTelefoneRepository(new MelbeTroContext());
            foreach (var telefone in pessoaTelefones)
            {
                PessoaTelefoneDTO telefoneDTO = new PessoaTelefoneDTO();
                telefoneDTO.psc_ativo = telefone.psc_ativo;
                telefoneDTO.psc_id = telefone.psc_id;
                telefoneDTO.psc_numero = telefone.psc_numero;
                telefoneDTO.psc_observacao = telefone.psc_observacao;
                telefoneDTO.psc_principal = telefone.psc_principal;
                telefoneDTO.psc_ramal = telefone.psc_ramal;
                telefoneDTO.tpt_id = telefone.tpt_id;
                MelbeTro.Domain.Entities.TipoTelefone objTipoTelefone = tipoTelefoneRepository.BuscarPorId(telefone.tpt_id);
                telefoneDTO.tpt_descricao = objTipoTelefone.tpt_descricao;
                telefoneDTO.tpt_icone = objTipoTelefone.tpt_icone;
                retorno.Telefones.Add(telefoneDTO);
            }
            PessoaEmailRepository pessoaEmailRepository = new PessoaEmailRepository(new MelbeTroContext());
            var pessoaEmails = pessoaEmailRepository.Consultar(e => e.pes_id == codigoPessoa);
            foreach (var email in pessoaEmails)
            {
                PessoaEmailDTO emailDTO = new PessoaEmailDTO();
                emailDTO.pem_ativo = email.pem_ativo;
                emailDTO.pem_email = email.pem_email.Endereco;
                emailDTO.pem_emailprincipal = email.pem_emailprincipal;
                emailDTO.pem_enviarboleto = email.pem_enviarboleto;
                emailDTO.pem_enviarcartacobranca = email.pem_enviarcobranca;
                emailDTO.pem_enviarnfe = email.pem_enviarnfe;
                emailDTO.pem_enviarpromocao = email.pem_enviarpromocao;
                emailDTO.pem_enviarvencparcela = email.pem_enviarvencparcela;
                emailDTO.pem_id = email.pem_id;
                retorno.Emails.Add(emailDTO);
            }
            PessoaEnderecoRepository pessoaEnderecoRepository = new PessoaEnderecoRepository(new MelbeTroContext());
            var pessoaEnderecos = pessoaEnderecoRepository.Consultar(n => n.pes_id == codigoPessoa);
            TipoEnderecoRepository tipoEnderecoRepository = new TipoEnderecoRepository(new MelbeTroContext());
            LogradouroCidadeRepository logradouroCidadeRepository = new LogradouroCidadeRepository(new MelbeTroContext());
            LogradouroRepository logradouroRepository = new LogradouroRepository(new MelbeTroContext());
            CepRepository cepRepository = new CepRepository(new MelbeTroContext());
            BairroRepository bairroRepository = new BairroRepository(new MelbeTroContext());
            CidadeRepository cidadeRepository = new CidadeRepository(new MelbeTroContext());
            EstadoRepository estadoRepository = new EstadoRepository(new MelbeTroContext());
            PaisRepository paisRepository2 = new PaisRepository(new MelbeTroContext());
            PessoaFisicaInscEstadualRepository pessoaFisicaInscEstadualRepository = new PessoaFisicaInscEstadualRepository(new MelbeTroContext());
            // Each address resolves its street through LogradouroCidade. When that row has a
            // cep_id, the city and state come through the CEP. Otherwise, when it has a cid_id,
            // they come from that city directly, and only that path fills est_nome and the country
            // fields. The neighbourhood and the state registration are filled when present.
            foreach (var endereco in pessoaEnderecos)
            {
                PessoaEnderecoDTO enderecoDTO = new PessoaEnderecoDTO();
                enderecoDTO.lcd_id = endereco.lcd_id;
                enderecoDTO.pee_ativo = endereco.pee_ativo;
                enderecoDTO.pee_complemento = endereco.pee_complemento;
                enderecoDTO.pee_enderecoprincipal = endereco.pee_enderecoprincipal;
                enderecoDTO.pee_id = endereco.pee_id;
                enderecoDTO.pee_latitude = endereco.pee_latitude;
                enderecoDTO.pee_localreferencia = endereco.pee_localreferencia;
                enderecoDTO.pee_longitude = endereco.pee_longitude;
                enderecoDTO.pee_numero = endereco.pee_numero;
                enderecoDTO.tpe_id = endereco.tpe_id;
                MelbeTro.Domain.Entities.TipoEndereco tipoEndereco = tipoEnderecoRepository.BuscarPorId(endereco.tpe_id);
                enderecoDTO.tpe_descricao = tipoEndereco.tpe_descricao;
                enderecoDTO.tpe_icone = tipoEndereco.tpe_icone;
                MelbeTro.Domain.Entities.LogradouroCidade objLogradouroCidade = logradouroCidadeRepository.BuscarPorId(endereco.lcd_id);
                MelbeTro.Domain.Entities.Logradouro objLogradouro = logradouroRepository.BuscarPorId(objLogradouroCidade.log_id);
                enderecoDTO.log_id = objLogradouro.log_id;
                enderecoDTO.log_logradouro = objLogradouro.log_logradouro;
                enderecoDTO.logradouro = objLogradouro.log_logradouro;
                // In the CEP branch, bai_id is copied here even when it is null. The neighbourhood
                // block below then overwrites it and adds the name when bai_id has a value.
                if (objLogradouroCidade.cep_id != null)
                {
                    MelbeTro.Domain.Entities.Cep objCep = cepRepository.BuscarPorId((long)objLogradouroCidade.cep_id);
                    enderecoDTO.bai_id = objLogradouroCidade.bai_id;
                    enderecoDTO.cep_cep = objCep.cep_cep.CodigoCep;
                    enderecoDTO.cep = objCep.cep_cep.CodigoCep;
                    MelbeTro.Domain.Entities.Cidade objCidade = cidadeRepository.BuscarPorId(objCep.cid_id);
                    enderecoDTO.cid_id = objCidade.cid_id;
                    enderecoDTO.cid_nome = objCidade.cid_descricao;
                    MelbeTro.Domain.Entities.Estado objEstado = estadoRepository.BuscarPorId(objCidade.est_id);
                    enderecoDTO.est_sigla = objEstado.est_sigla;
                    enderecoDTO.cep_cep = objCep.cep_cep.CodigoCep;
                    enderecoDTO.cep = objCep.cep_cep.CodigoCep;
                }
                else if (objLogradouroCidade.cid_id != null)
                {
                    enderecoDTO.cid_id = objLogradouroCidade.cid_id;
                    MelbeTro.Domain.Entities.Cidade objCidade = cidadeRepository.BuscarPorId((int)enderecoDTO.cid_id);
                    enderecoDTO.cid_nome = objCidade.cid_descricao;
                    MelbeTro.Domain.Entities.Estado objEstado = estadoRepository.BuscarPorId(objCidade.est_id);
                    enderecoDTO.est_sigla = objEstado.est_sigla;
                    enderecoDTO.est_nome = objEstado.est_descricao;
                    MelbeTro.Domain.Entities.Pais objPais = paisRepository2.BuscarPorId(objEstado.pse_id);
                    enderecoDTO.pse_id = objEstado.pse_id;
                    enderecoDTO.pse_nome = objPais.pse_nome;
                    enderecoDTO.pse_codigobacen = objPais.pse_codigobacen;
                }
                if (objLogradouroCidade.bai_id != null)
                {
                    MelbeTro.Domain.Entities.Bairro objBairro = bairroRepository.BuscarPorId((int)objLogradouroCidade.bai_id);
                    enderecoDTO.bai_id = objLogradouroCidade.bai_id;
                    enderecoDTO.bai_nome = objBairro.bai_nome;
                    enderecoDTO.bairro = objBairro.bai_nome;
                }
                // An address has at most one state registration as read here: Buscar returns the
                // registration matched by pee_id, and the fields stay unset when there is none.
                PessoaFisicaInscEstadual pessoaFisicaInscEstadual = pessoaFisicaInscEstadualRepository.Buscar(ie => ie.pee_id == endereco.pee_id);
                if (pessoaFisicaInscEstadual != null)
                {
                    enderecoDTO.pie_inscricaoestadual = pessoaFisicaInscEstadual.pie_inscricaoestadual.NumeroInscricaoEstadual;
                    enderecoDTO.pie_ativa = pessoaFisicaInscEstadual.pie_ativo;
                }
                retorno.Enderecos.Add(enderecoDTO);
            }
            PessoaOutroContatoRepository pessoaOutroContatoRepository = new PessoaOutroContatoRepository(new MelbeTroContext());
            var pessoaOutroContatos = pessoaOutroContatoRepository.Consultar(o => o.pes_id == codigoPessoa);
            TipoOutroContatoRepository tipoOutroContatoRepository = new TipoOutroContatoRepository(new MelbeTroContext());

            foreach (var outroContato in pessoaOutroContatos)
            {
                PessoaOutroContatoDTO outroContatoDTO = new PessoaOutroContatoDTO();
                outroContatoDTO.out_ativo = outroContato.out_ativo;
                outroContatoDTO.out_descricao = outroContato.out_descricao;
                outroContatoDTO.out_id = outroContato.out_id;
                outroContatoDTO.toc_id = outroContato.toc_id;
                MelbeTro.Domain.Entities.TipoOutroContato objTipoOutroContato = tipoOutroContatoRepository.BuscarPorId(outroContato.toc_id);
                outroContatoDTO.toc_descricao = objTipoOutroContato.toc_descricao;
                outroContatoDTO.toc_iconecor = objTipoOutroContato.toc_iconecor;
                outroContatoDTO.toc_icone = objTipoOutroContato.toc_icone;
                retorno.outrosContatos.Add(outroContatoDTO);
            }
            return retorno;
        }
        /// <summary>
        /// Builds the full FuncionarioDTO for one employee of the company. Unlike
        /// ListarFuncionarioCpf, it never returns null: an unknown fun_id, or one from another
        /// company, yields an empty FuncionarioDTO.
        /// </summary>
        public FuncionarioDTO ListarFuncionarioCodigo(int codigoEmpresa, long codigoFuncionario)
        {
            long codigoPessoa = 0;
            FuncionarioRepository funcionarioRepository = new FuncionarioRepository(new MelbeTroContext());
            FuncionarioDTO retorno = new FuncionarioDTO();
            // The company filter goes through the Pessoa navigation, so an employee of another
            // company is treated as not found.
            MelbeTro.Domain.Entities.Funcionario funcionario = funcionarioRepository.Buscar(f => f.fun_id == codigoFuncionario && f.Pessoa.emp_id == codigoEmpresa);
            if (funcionario != null)
            {
                codigoPessoa = funcionario.pes_id;
                retorno.fun_id = funcionario.fun_id;
                retorno.pes_id = funcionario.pes_id;
                retorno.fun_supervisor = funcionario.fun_supervisor;
                retorno.fun_dataadmissao = funcionario.fun_dataadmissao;
                retorno.fun_datademissao = funcionario.fun_datademissao;
                retorno.fun_valorcustohora = funcionario.fun_valorcustohora;
                retorno.fun_valorcustomes = funcionario.fun_valorcustomes;
                retorno.fun_ativo = funcionario.fun_ativo;
                retorno.fun_codigonafolha = funcionario.fun_codigonafolha;
                //carregar dados da pessoa
                PessoaRepository pessoaRepository = new PessoaRepository(new MelbeTroContext());
                // The person's company was already checked against codigoEmpresa above.
                MelbeTro.Domain.Entities.Pessoa pessoa = pessoaRepository.Buscar(pes => pes.pes_id == codigoPessoa);
                retorno.emp_id = pessoa.emp_id;
                retorno.pes_nome = pessoa.pes_nome;
                retorno.pes_ativa = pessoa.pes_ativo;
                retorno.pes_dataalteracao = pessoa.pes_dataalteracao;
                retorno.pes_datainclusao = pessoa.pes_datainclusao;
                //carregar os dados da pessoa física
                PessoaFisicaRepository pessoaFisicaRepository = new PessoaFisicaRepository(new MelbeTroContext());
                MelbeTro.Domain.Entities.PessoaFisica pessoaFisica = pessoaFisicaRepository.Buscar(pef => pef.pes_id == codigoPessoa);
                // Document data, occupations and nationalities are filled only when the person has
                // a PessoaFisica row. Phones, e-mails, addresses and other contacts are loaded
                // either way, because they hang off pes_id.
                if (pessoaFisica != null)
                {
                    retorno.pef_id = pessoaFisica.pef_id;
                    retorno.pef_datanascimento = pessoaFisica.pef_datanascimento;
                    retorno.pef_codigocidadenascimento = pessoaFisica.pef_codigocidadenascimento;
                    retorno.pef_dataalteracao = pessoaFisica.pef_dataalteracao;
                    retorno.pef_sexo = pessoaFisica.pef_sexo;
                    // Here the CPF comes from the stored CPF value object, which is read without a
                    // null check.
                    retorno.pef_cpf = pessoaFisica.pef_cpf.Numero;
                    retorno.pef_rg = pessoaFisica.pef_rg;
                    retorno.pef_rgorgaoexpedidor = pessoaFisica.pef_rgorgaoexpedidor;
                    retorno.pef_rgdataexpedicao = pessoaFisica.pef_rgdataexpedicao;
                    retorno.pef_rguf = pessoaFisica.pef_rguf;
                    retorno.pef_apelido = pessoaFisica.pef_apelido;
                    retorno.pef_nomepai = pessoaFisica.pef_nomepai;
                    retorno.pef_nomemae = pessoaFisica.pef_nomemae;
                    retorno.ecv_id = pessoaFisica.ecv_id;
                    //Carregar as ocupações da pessoa física
                    PessoaOcupacaoRepository pessoaOcupacaoRepository = new PessoaOcupacaoRepository(new MelbeTroContext());
                    var pessoaOcupacoes = pessoaOcupacaoRepository.Consultar(o => o.pef_id == pessoaFisica.pef_id);
                    CboRepository cboRepository = new CboRepository(new MelbeTroContext());
                    foreach (var ocupacao in pessoaOcupacoes)
                    {
                        PessoaOcupacaoDTO ocupacaoDTO = new PessoaOcupacaoDTO();
                        ocupacaoDTO.pef_id = ocupacao.pef_id;
                        ocupacaoDTO.poc_id = ocupacao.poc_id;
                        ocupacaoDTO.poc_principal = ocupacao.poc_principal;
                        ocupacaoDTO.cbo_id = ocupacao.cbo_id;
                        MelbeTro.Domain.Entities.Cbo cbo = cboRepository.BuscarPorId(ocupacao.cbo_id);
                        ocupacaoDTO.cbo_descricao = cbo.cbo_descricao;
                        retorno.Ocupacoes.Add(ocupacaoDTO);
                    }
                    PessoaNacionalidadeRepository pessoaNacionalidadeRepository = new PessoaNacionalidadeRepository(new MelbeTroContext());
                    var pessoaNacionalidades = pessoaNacionalidadeRepository.Consultar(n => n.pef_id == pessoaFisica.pef_id);
                    PaisRepository paisRepository = new PaisRepository(new MelbeTroContext());
                    foreach (var nacionalidade in pessoaNacionalidades)
                    {
                        PessoaNacionalidadeDTO nacionalidadeDTO = new PessoaNacionalidadeDTO();
                        nacionalidadeDTO.pef_id = nacionalidade.pef_id;
                        nacionalidadeDTO.pen_dataentradapais = nacionalidade.pen_dataentradapais;
                        nacionalidadeDTO.pen_id = nacionalidade.pen_id;
                        nacionalidadeDTO.pen_naturalizadobrasil = nacionalidade.pen_naturalizadobrasil;
                        nacionalidadeDTO.pen_observacao = nacionalidade.pen_observacao;
                        nacionalidadeDTO.pse_id = nacionalidade.pse_id;
                        MelbeTro.Domain.Entities.Pais pais = paisRepository.BuscarPorId(nacionalidade.pse_id);
                        nacionalidadeDTO.pse_nome = pais.pse_nome;
                        retorno.Nacionalidades.Add(nacionalidadeDTO);
                    }
                }
                PessoaTelefoneRepository pessoaTelefoneRepository = new PessoaTelefoneRepository(new MelbeTroContext());
                var pessoaTelefones = pessoaTelefoneRepository.Consultar(t => t.pes_id == codigoPessoa);
                TipoTelefoneRepository tipoTelefoneRepository = new TipoTelefoneRepository(new MelbeTroContext());
                foreach (var telefone in pessoaTelefones)
                {
                    PessoaTelefoneDTO telefoneDTO = new PessoaTelefoneDTO();
                    telefoneDTO.psc_ativo = telefone.psc_ativo;
                    telefoneDTO.psc_id = telefone.psc_id;
                    telefoneDTO.psc_numero = telefone.psc_numero;
                    telefoneDTO.psc_observacao = telefone.psc_observacao;
                    telefoneDTO.psc_principal = telefone.psc_principal;
                    telefoneDTO.psc_ramal = telefone.psc_ramal;
                    telefoneDTO.tpt_id = telefone.tpt_id;
                    MelbeTro.Domain.Entities.TipoTelefone objTipoTelefone = tipoTelefoneRepository.BuscarPorId(telefone.tpt_id);
                    telefoneDTO.tpt_descricao = objTipoTelefone.tpt_descricao;
                    telefoneDTO.tpt_icone = objTipoTelefone.tpt_icone;
                    retorno.Telefones.Add(telefoneDTO);
                }
                PessoaEmailRepository pessoaEmailRepository = new PessoaEmailRepository(new MelbeTroContext());
                var pessoaEmails = pessoaEmailRepository.Consultar(e => e.pes_id == codigoPessoa);
                foreach (var email in pessoaEmails)
                {
                    PessoaEmailDTO emailDTO = new PessoaEmailDTO();
                    emailDTO.pem_ativo = email.pem_ativo;
                    emailDTO.pem_email = email.pem_email.Endereco;
                    emailDTO.pem_emailprincipal = email.pem_emailprincipal;
                    emailDTO.pem_enviarboleto = email.pem_enviarboleto;
                    emailDTO.pem_enviarcartacobranca = email.pem_enviarcobranca;
                    emailDTO.pem_enviarnfe = email.pem_enviarnfe;
                    emailDTO.pem_enviarpromocao = email.pem_enviarpromocao;
                    emailDTO.pem_enviarvencparcela = email.pem_enviarvencparcela;
                    emailDTO.pem_id = email.pem_id;
                    retorno.Emails.Add(emailDTO);
                }
                PessoaEnderecoRepository pessoaEnderecoRepository = new PessoaEnderecoRepository(new MelbeTroContext());
                var pessoaEnderecos = pessoaEnderecoRepository.Consultar(n => n.pes_id == codigoPessoa);
                TipoEnderecoRepository tipoEnderecoRepository = new TipoEnderecoRepository(new MelbeTroContext());
                LogradouroCidadeRepository logradouroCidadeRepository = new LogradouroCidadeRepository(new MelbeTroContext());
                LogradouroRepository logradouroRepository = new LogradouroRepository(new MelbeTroContext());
                CepRepository cepRepository = new CepRepository(new MelbeTroContext());
                BairroRepository bairroRepository = new BairroRepository(new MelbeTroContext());
                CidadeRepository cidadeRepository = new CidadeRepository(new MelbeTroContext());
                EstadoRepository estadoRepository = new EstadoRepository(new MelbeTroContext());
                PaisRepository paisRepository2 = new PaisRepository(new MelbeTroContext());
                PessoaFisicaInscEstadualRepository pessoaFisicaInscEstadualRepository = new PessoaFisicaInscEstadualRepository(new MelbeTroContext());

                // Same address resolution as in ListarFuncionarioCpf: the city and state come
                // through the CEP when there is one, otherwise from the city itself with the state
                // name and country, plus the neighbourhood and state registration when present.
                foreach (var endereco in pessoaEnderecos)
                {
                    PessoaEnderecoDTO enderecoDTO = new PessoaEnderecoDTO();
                    enderecoDTO.lcd_id = endereco.lcd_id;
                    enderecoDTO.pee_ativo = endereco.pee_ativo;
                    enderecoDTO.pee_complemento = endereco.pee_complemento;
                    enderecoDTO.pee_enderecoprincipal = endereco.pee_enderecoprincipal;
                    enderecoDTO.pee_id = endereco.pee_id;
                    enderecoDTO.pee_latitude = endereco.pee_latitude;
                    enderecoDTO.pee_localreferencia = endereco.pee_localreferencia;
                    enderecoDTO.pee_longitude = endereco.pee_longitude;
                    enderecoDTO.pee_numero = endereco.pee_numero;
                    enderecoDTO.tpe_id = endereco.tpe_id;
                    MelbeTro.Domain.Entities.TipoEndereco tipoEndereco = tipoEnderecoRepository.BuscarPorId(endereco.tpe_id);
                    enderecoDTO.tpe_descricao = tipoEndereco.tpe_descricao;
                    enderecoDTO.tpe_icone = tipoEndereco.tpe_icone;
                    MelbeTro.Domain.Entities.LogradouroCidade objLogradouroCidade = logradouroCidadeRepository.BuscarPorId(endereco.lcd_id);
                    MelbeTro.Domain.Entities.Logradouro objLogradouro = logradouroRepository.BuscarPorId(objLogradouroCidade.log_id);
                    enderecoDTO.log_id = objLogradouro.log_id;
                    enderecoDTO.log_logradouro = objLogradouro.log_logradouro;
                    enderecoDTO.logradouro = objLogradouro.log_logradouro;
                    if (objLogradouroCidade.cep_id != null)
                    {
                        MelbeTro.Domain.Entities.Cep objCep = cepRepository.BuscarPorId((long)objLogradouroCidade.cep_id);
                        enderecoDTO.bai_id = objLogradouroCidade.bai_id;
                        enderecoDTO.cep_cep = objCep.cep_cep.CodigoCep;
                        enderecoDTO.cep = objCep.cep_cep.CodigoCep;
                        MelbeTro.Domain.Entities.Cidade objCidade = cidadeRepository.BuscarPorId(objCep.cid_id);
                        enderecoDTO.cid_id = objCidade.cid_id;
                        enderecoDTO.cid_nome = objCidade.cid_descricao;
                        MelbeTro.Domain.Entities.Estado objEstado = estadoRepository.BuscarPorId(objCidade.est_id);
                        enderecoDTO.est_sigla = objEstado.est_sigla;
                        enderecoDTO.cep_cep = objCep.cep_cep.CodigoCep;
                        enderecoDTO.cep = objCep.cep_cep.CodigoCep;
                    }
                    else if (objLogradouroCidade.cid_id != null)
                    {
                        enderecoDTO.cid_id = objLogradouroCidade.cid_id;
                        MelbeTro.Domain.Entities.Cidade objCidade = cidadeRepository.BuscarPorId((int)enderecoDTO.cid_id);
                        enderecoDTO.cid_nome = objCidade.cid_descricao;
                        MelbeTro.Domain.Entities.Estado objEstado = estadoRepository.BuscarPorId(objCidade.est_id);
                        enderecoDTO.est_sigla = objEstado.est_sigla;
                        enderecoDTO.est_nome = objEstado.est_descricao;
                        MelbeTro.Domain.Entities.Pais objPais = paisRepository2.BuscarPorId(objEstado.pse_id);
                        enderecoDTO.pse_id = objEstado.pse_id;
                        enderecoDTO.pse_nome = objPais.pse_nome;
                        enderecoDTO.pse_codigobacen = objPais.pse_codigobacen;
                    }
                    if (objLogradouroCidade.bai_id != null)
                    {
                        MelbeTro.Domain.Entities.Bairro objBairro = bairroRepository.BuscarPorId((int)objLogradouroCidade.bai_id);
                        enderecoDTO.bai_id = objLogradouroCidade.bai_id;
                        enderecoDTO.bai_nome = objBairro.bai_nome;
                        enderecoDTO.bairro = objBairro.bai_nome;
                    }
                    PessoaFisicaInscEstadual pessoaFisicaInscEstadual = pessoaFisicaInscEstadualRepository.Buscar(ie => ie.pee_id == endereco.pee_id);
                    if (pessoaFisicaInscEstadual != null)
                    {
                        enderecoDTO.pie_inscricaoestadual = pessoaFisicaInscEstadual.pie_inscricaoestadual.NumeroInscricaoEstadual;
                        enderecoDTO.pie_ativa = pessoaFisicaInscEstadual.pie_ativo;
                    }
                    retorno.Enderecos.Add(enderecoDTO);
                }
                PessoaOutroContatoRepository pessoaOutroContatoRepository = new PessoaOutroContatoRepository(new MelbeTroContext());
                var pessoaOutroContatos = pessoaOutroContatoRepository.Consultar(o => o.pes_id == codigoPessoa);
                TipoOutroContatoRepository tipoOutroContatoRepository = new TipoOutroContatoRepository(new MelbeTroContext());

                foreach (var outroContato in pessoaOutroContatos)
                {
                    PessoaOutroContatoDTO outroContatoDTO = new PessoaOutroContatoDTO();
                    outroContatoDTO.out_ativo = outroContato.out_ativo;
                    outroContatoDTO.out_descricao = outroContato.out_descricao;
                    outroContatoDTO.out_id = outroContato.out_id;
                    outroContatoDTO.toc_id = outroContato.toc_id;
                    MelbeTro.Domain.Entities.TipoOutroContato objTipoOutroContato = tipoOutroContatoRepository.BuscarPorId(outroContato.toc_id);
                    outroContatoDTO.toc_descricao = objTipoOutroContato.toc_descricao;
                    outroContatoDTO.toc_iconecor = objTipoOutroContato.toc_iconecor;
                    outroContatoDTO.toc_icone = objTipoOutroContato.toc_icone;
                    retorno.outrosContatos.Add(outroContatoDTO);
                }

            }
            return retorno;
        }
        /// <summary>
        /// Counts the employees matching the same company, text filter and additional filter as
        /// Listar, for paging. It has no funcionarioAtivo argument, so the count includes active
        /// and inactive employees alike.
        /// </summary>
        public int TotalRegistros(int codigoEmpresa, string filtro = null, string filtroAdicional = null, bool gestorWeb = false)
        {
            RepositoryBase<NroRegistrosDTO> repositoryBase = new RepositoryBase<NroRegistrosDTO>(new MelbeTroContext());
            List<object> listParam = new List<object>();
            listParam.Add(codigoEmpresa);
            // The joins and the filtro clauses repeat Listar's, with the same parameter positions
            // {0}, {1} and {2}. A change to the filter in one method needs the same change in the
            // other to keep counts and pages consistent.
            string sql = $@"select count(funcionario.fun_id) as TotalRegistros
                           from Funcionario
                           inner join Pessoa on (Funcionario.pes_id = Pessoa.pes_id)
                           left join pessoafisica on (pessoafisica.pes_id = Funcionario.pes_id)
                           left join estadocivil on (pessoafisica.ecv_id = estadocivil.ecv_id)
                           left join PessoaTelefone on (PessoaTelefone.pes_id = Funcionario.pes_id and PessoaTelefone.psc_principal = true) 
                           left join PessoaEmail on(PessoaEmail.pes_id = Funcionario.pes_id and PessoaEmail.pem_emailprincipal = true)
                           left join PessoaEndereco on(PessoaEndereco.pes_id = Funcionario.pes_id and PessoaEndereco.pee_enderecoprincipal = true)
                           left join logradourocidade on(logradourocidade.lcd_id = PessoaEndereco.lcd_id)
                           left join bairro on(bairro.bai_id = logradourocidade.bai_id)
                           left join cep on(cep.cep_id = logradourocidade.cep_id)
                           left join cidade on(cidade.cid_id = Cep.cid_id)
                           left join logradouro on(logradouro.log_id = logradourocidade.log_id)
                           left join estado on(estado.est_id = cidade.est_id)
                           where Pessoa.emp_id = {{0}}";
            //Filtrar somente quando houver valor no campo filtro
            if (!string.IsNullOrEmpty(filtro))
            {
                listParam.Add(!string.IsNullOrEmpty(TextoHelper.RetornaNumeros(filtro)) ? TextoHelper.RetornaNumeros(filtro) + "%" : "");
                listParam.Add("%" + filtro + "%");
                sql += " and (pessoa.pes_nome ilike {2} or pessoafisica.pef_apelido ilike {2} or funcionario.fun_id = " + Convert.ToInt64(TextoHelper.RetornaNumeros(filtro)).ToString();
                if (!string.IsNullOrEmpty(TextoHelper.RetornaNumeros(filtro)) && TextoHelper.RetornaNumeros(filtro).Length > 6)
                {
                    sql += " or pessoafisica.pef_cpf ilike {1} or pessoafisica.pef_rg ilike {1}";
                }
                sql += ")";
            }
            //se o filtro adicional nã está em branco faz a tratativa 
            if (!string.IsNullOrEmpty(filtroAdicional))
            {
                FuncoesFiltrosAdicionaisAppService funcoesFiltrosAppService = new FuncoesFiltrosAdicionaisAppService();
                sql += funcoesFiltrosAppService.MontarCondicaoFiltrosAdicionais(filtroAdicional);
            }
            // The count query returns exactly one row, so First always has a row to read, and an
            // empty match reads as 0.
            return repositoryBase.ComandoSql(sql, listParam).First().TotalRegistros;
        }
        #endregion
    }
}
