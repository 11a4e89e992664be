/*
 * Manages the salespeople of a store (local). Incluir and Editar take an API payload and work
 * through the user link, the company's Pessoa, its PessoaFisica, the contact and address services,
 * the Vendedor row, and then its regions and extra fields. That order matters because later steps
 * need the pes_id, pef_id and ven_id produced by earlier commits. ListarVendedorCodigo and
 * ListarVendedorCpf rebuild a full VendedorDTO from many repositories. Listar, ListarVendedor,
 * ListarVendedoresAtivos and TotalRegistros build SQL text with positional placeholders, and
 * Listar and TotalRegistros share the same WHERE so counts match pages. Methods create their own
 * MelbeTroContext instances rather than sharing one across calls, and most writes are committed
 * step by step.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.DTO.PdvSincro;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Enuns;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Domain.Services;
using MelbeTro.Domain.ValueObjects;
using MelbeTro.Helpers;
using PessoaEnderecoDTO = MelbeTro.Domain.DTO.PessoaEnderecoDTO;
using Cep = MelbeTro.Domain.Entities.Cep;

namespace MelbeTro.Application
{
    /// <summary>
    /// Holds no fields, so nothing carries over between calls. DownloadDados overrides the base
    /// download for the salesperson table, and the rest implement IVendedorAppService.
    /// </summary>
    public class VendedorAppService : EntidadeDownloadAppService, IVendedorAppService
    {
        /// <summary>
        /// Both codigoLocal and vendedorId must match, so a ven_id that belongs to another local is
        /// not returned here. Editar, by contrast, looks salespeople up by ven_id alone.
        /// </summary>
        public Vendedor RetornaVendedor(long codigoLocal, long vendedorId)
        {
            return new VendedorRepository(new MelbeTroContext()).Buscar(v => v.loc_id == codigoLocal && v.ven_id == vendedorId);
        }

        /// <summary>
        /// Edits a salesperson that already exists. The person and PessoaFisica reached through its
        /// stored pes_id are updated, or created when missing, before the contact data and the
        /// Vendedor row itself. Regions and extra fields are saved last, once the Vendedor commit
        /// is done.
        /// </summary>
        public Vendedor Editar(int codigoEmpresa, long codigoLocal, Domain.DTO.API.Vendedor vendedor)
        {
            // One context is shared by the Vendedor, Pessoa and PessoaFisica repositories of this
            // method. The app services called below are separate objects.
            MelbeTroContext contexto = new MelbeTroContext();
            VendedorRepository repVendedor = new VendedorRepository(contexto);
            Vendedor vendedorSelecionado = null;

            // ven_id must be set and must already exist in the database. A null ven_id fails the
            // cast, and if no salesperson is found, reading pes_id throws.
            long codigoVendedor = (long)vendedor.ven_id;
            // The search is by ven_id alone, without codigoLocal.
            vendedorSelecionado = repVendedor.Buscar(v => v.ven_id == codigoVendedor);
            // The stored salesperson's pes_id decides which person is edited. The payload carries
            // no person id that is used on this path.
            long codigoPessoa = vendedorSelecionado.pes_id;

            //Pessoa
            Pessoa pessoaSincronizada = new PessoaRepository(contexto).Buscar(p => p.emp_id == codigoEmpresa && p.pes_id == codigoPessoa);
            // The Pessoa search behind this line requires both codigoEmpresa and the stored
            // pes_id. A person belonging to another company is therefore not found, and the else
            // branch creates a new one.
            PessoaAppService appPessoa = new PessoaAppService();
            // An existing Pessoa of the company is updated and keeps its other role flags.
            // Otherwise a new physical person is created, marked as a salesperson.
            if (pessoaSincronizada != null)
            {
                // The name comes from the payload, and the literal values set the physical type,
                // two true flags and today as the change date. The remaining role flags,
                // pes_idestrangeiro and the last flag are copied from the stored person, so the
                // edit leaves them as they were.
                appPessoa.Editar(pessoaSincronizada.pes_id, codigoEmpresa, vendedor.pes_nome, FisicaJuridica.Fisica, true, DateTime.Today, pessoaSincronizada.pes_cliente,
                            pessoaSincronizada.pes_fornecedor, true, pessoaSincronizada.pes_transportador, pessoaSincronizada.pes_funcionario, pessoaSincronizada.pes_motorista,
                            pessoaSincronizada.pes_idestrangeiro, pessoaSincronizada.pes_orgaopublico);
                // codigoPessoa is reassigned in both branches, so whichever path runs, the
                // PessoaFisica lookup, the contacts and the addresses below all use the person
                // just saved.
                codigoPessoa = pessoaSincronizada.pes_id;
            }
            else
            {
                // The new person gets today for both date arguments and the foreign-id value sent
                // in the payload. The returned entity supplies the pes_id that is read next.
                pessoaSincronizada = appPessoa.Incluir(codigoEmpresa, vendedor.pes_nome, FisicaJuridica.Fisica, DateTime.Today, true, DateTime.Today, false, false, true, false, false,
                            false, vendedor.pes_idestrangeiro);
                codigoPessoa = pessoaSincronizada.pes_id;
            }

            //pessoafisica
            CPF cpf = new CPF(vendedor.pef_cpf);
            // The CPF value object is built from the raw payload text before the branch. The same
            // object is then set on an existing PessoaFisica or passed to the constructor of a new
            // one.
            PessoaFisicaRepository repPessoaFisica = new PessoaFisicaRepository(contexto);
            // The lookup uses pes_id alone, with no company filter. The person itself was already
            // limited to codigoEmpresa above.
            PessoaFisica fisicaSincronizada = repPessoaFisica.Buscar(pf => pf.pes_id == codigoPessoa);
            long codigoPessoaFisica;
            bool produtorRural;
            // The PessoaFisica is found by pes_id. Its pef_id and rural-producer flag feed the
            // occupation, nationality and address calls below.
            if (fisicaSincronizada != null)
            {
                // Each personal field is taken from the payload and the change date is set to
                // today. pef_renda is not set here, so it changes only when a new PessoaFisica is
                // built.
                fisicaSincronizada.SetPef_EstadoCivilId(vendedor.ecv_id);
                fisicaSincronizada.SetPef_PfApelido(vendedor.pef_apelido);
                fisicaSincronizada.SetPef_PfCodigoCidadeNascimento(vendedor.pef_codigocidadenascimento);
                fisicaSincronizada.SetPef_PfCPF(cpf);
                fisicaSincronizada.SetPef_PfDataAlteracao(DateTime.Today);
                fisicaSincronizada.SetPef_PfSexo(vendedor.pef_sexo);
                fisicaSincronizada.SetPef_PfDataNascimento(vendedor.pef_datanascimento);
                fisicaSincronizada.SetPef_PfRg(vendedor.pef_rg);
                fisicaSincronizada.SetPef_PfOrgaoExpedidor(vendedor.pef_rgorgaoexpedidor);
                fisicaSincronizada.SetPef_PfRgDataExpedicao(vendedor.pef_rgdataexpedicao);
                fisicaSincronizada.SetPef_PfRgUf(vendedor.pef_rguf);
                fisicaSincronizada.SetPef_PfNomeMae(vendedor.pef_nomemae);
                fisicaSincronizada.SetPef_PfNomePai(vendedor.pef_nomepai);

                // The PessoaFisica is saved with its own commit before any contact or address
                // service runs.
                repPessoaFisica.Editar(fisicaSincronizada);
                repPessoaFisica.Commit();

                // pef_id keys the occupations and nationalities below. The phones, e-mails, other
                // contacts and addresses are keyed by pes_id instead.
                codigoPessoaFisica = fisicaSincronizada.pef_id;
                produtorRural = fisicaSincronizada.pef_produtorrural;
            }
            else
            {
                // A new PessoaFisica always starts with the rural-producer flag false, matching
                // produtorRural below.
                fisicaSincronizada = new PessoaFisica(codigoPessoa, vendedor.ecv_id, vendedor.pef_datanascimento, vendedor.pef_codigocidadenascimento, null, vendedor.pef_sexo,
                            cpf, vendedor.pef_rg, vendedor.pef_rgorgaoexpedidor, vendedor.pef_rgdataexpedicao, vendedor.pef_rguf, vendedor.pef_apelido, vendedor.pef_nomepai,
                            vendedor.pef_nomemae, vendedor.pef_renda, false);

                // pef_id is read only after Commit, once the new record has been saved.
                repPessoaFisica.Inserir(fisicaSincronizada);
                repPessoaFisica.Commit();
                codigoPessoaFisica = fisicaSincronizada.pef_id;
                produtorRural = false;
            }

            // In Editar these collections are handed on without a null check. Incluir skips each
            // one that is null.
            PessoaOcupacaoAppService appOcupacao = new PessoaOcupacaoAppService();
            // Occupations and nationalities receive pef_id, so they depend on the PessoaFisica
            // branch above having produced it.
            appOcupacao.IncluirOcupacao(codigoPessoaFisica, vendedor.ocupacoes);

            PessoaNacionalidadeAppService appNacionalidade = new PessoaNacionalidadeAppService();
            appNacionalidade.IncluirNacionalidade(codigoPessoaFisica, vendedor.nacionalidades);

            PessoaTelefoneAppService appTelefone = new PessoaTelefoneAppService();
            // Phones, e-mails and other contacts are keyed by codigoPessoa, the person settled in
            // the Pessoa step.
            appTelefone.IncluirTelefone(codigoPessoa, vendedor.telefones);

            PessoaEmailAppService appEmail = new PessoaEmailAppService();
            appEmail.IncluirEmail(codigoPessoa, vendedor.emails);

            PessoaOutroContatoAppService appOutros = new PessoaOutroContatoAppService();
            appOutros.IncluirOutroContato(codigoPessoa, vendedor.outrosContatos);

            PessoaEnderecoAppService appEndereco = new PessoaEnderecoAppService();
            // Addresses also need produtorRural and pef_id from the PessoaFisica branch, which is
            // why that branch must finish first.
            appEndereco.Incluir(codigoPessoa, vendedor.enderecos, produtorRural, codigoPessoaFisica);

            long? codigoUsuarioLogado = null;

            // operacao is read as OperacaoUsuarioVendedor. Any operation other than the two
            // handled leaves codigoUsuarioLogado null, and that null is what is stored on the
            // salesperson.
            if ((OperacaoUsuarioVendedor)vendedor.usuario.operacao == OperacaoUsuarioVendedor.UsuarioSelecionado)
            {
                // The selected user's id is used as sent. No access to codigoLocal is checked or
                // added on this path.
                codigoUsuarioLogado = vendedor.usuario.selecionado.usu_id;
            }
            else if ((OperacaoUsuarioVendedor)vendedor.usuario.operacao == OperacaoUsuarioVendedor.UsuarioNovoSincronizado)
            {
                // The e-mail is the key for finding an existing user or creating a new one.
                string email = vendedor.usuario.email;

                UsuarioAppService appUsuario = new UsuarioAppService();
                // An existing user with this e-mail is reused and given access to the local if it
                // lacks it. Otherwise a new user is created for the local.
                Usuario usuarioLogadoVendedor = appUsuario.RetornaUsuario(email);

                if (usuarioLogadoVendedor == null)
                {
                    // A new user is created with the salesperson's name and tied to codigoLocal in
                    // the same call.
                    usuarioLogadoVendedor = appUsuario.Incluir(email, vendedor.pes_nome, codigoLocal);
                }
                else if (!appUsuario.VerificarAcessoLocal(codigoLocal, usuarioLogadoVendedor.usu_id))
                {
                    // Access is added only when VerificarAcessoLocal reports it missing, so
                    // repeated syncs of the same salesperson do not add the link twice.
                    appUsuario.IncluirAcessoUsuarioLocal(usuarioLogadoVendedor.usu_id, codigoLocal);
                }

                codigoUsuarioLogado = usuarioLogadoVendedor.usu_id;
            }

            long codigoVendedorSincronizado;
            // The update branch needs a non-zero ven_id together with a loaded salesperson.
            // Example: a payload with ven_id 15 whose row was found above updates row 15.
            if (vendedor.ven_id != null && vendedor.ven_id != 0 && vendedorSelecionado != null)
            {
                // alterar o vendedor já existente na base.
                vendedorSelecionado.SetLoc_Id((long)vendedor.loc_id);
                // loc_id is read from the payload through a cast from a nullable value, so it must
                // be set. This is the line that can move a salesperson to another local.
                vendedorSelecionado.SetVen_Ativo(vendedor.ven_ativo);
                vendedorSelecionado.SetVen_Externo(vendedor.ven_externo);
                // Commission percentages, the discount limit and the consider-discount flag are
                // copied straight from the payload, with no range check in this method.
                vendedorSelecionado.SetVen_PercComissaoAVista(vendedor.ven_perccomissaoavista);
                vendedorSelecionado.SetVen_PercComissaoAPrazo(vendedor.ven_perccomissaoaprazo);
                // The commission calculation form is set from the stored value, so this method
                // never changes it.
                vendedorSelecionado.SetVen_FormaCalculoComissao(vendedorSelecionado.ven_formacalculocomissao);
                vendedorSelecionado.SetVen_MaximoDesconto(vendedor.ven_maximodesconto);
                vendedorSelecionado.SetVen_ConsiderarDesconto(vendedor.ven_consideradesconto);
                // The result of the user step replaces the stored user id. It includes the null
                // left by an operation that is neither of the two handled.
                vendedorSelecionado.SetUsu_Id(codigoUsuarioLogado);
                // The salesperson is committed before regions and extra fields because both work
                // with the saved ven_id.
                repVendedor.Editar(vendedorSelecionado);
                repVendedor.Commit();

                // Regions are replaced only when a list is sent. A null list keeps the current
                // links, while an empty list removes them all.
                if (vendedor.regioesVenda != null)
                {
                    relacionaRegiaoVenda(vendedor, vendedorSelecionado.ven_id);
                }
                // Extra fields are processed on every edit, whether or not a region list was sent.
                // SalvarDadosCamposAdicionaisVendedor itself skips empty data.
                SalvarDadosCamposAdicionaisVendedor(codigoEmpresa, vendedorSelecionado.ven_id, vendedor);

                return vendedorSelecionado;
            }
            else
            {
                // Inserir novo vendefor na base.
                long? codigoUsuarioVendedor = (vendedor.ven_id != null && vendedor.ven_id != 0) ? codigoUsuarioLogado : null;
                // The resolved user id is passed only when the payload carried a non-zero ven_id.
                // loc_id comes from the payload, and the trailing empty string and null fill the
                // last two constructor arguments.
                Vendedor sincronizacaoVendedor = new Vendedor(codigoPessoa, (long)vendedor.loc_id, codigoUsuarioVendedor, vendedor.ven_externo, vendedor.ven_perccomissaoavista, vendedor.ven_perccomissaoaprazo, vendedor.ven_consideradesconto, vendedor.ven_maximodesconto, vendedor.ven_ativo, "", null);
                repVendedor.Inserir(sincronizacaoVendedor);
                repVendedor.Commit();
                if (vendedor.regioesVenda != null)
                {
                    relacionaRegiaoVenda(vendedor, sincronizacaoVendedor.ven_id);
                }
                // Extra fields follow the insert commit, so the new ven_id is available to key
                // their rows.
                SalvarDadosCamposAdicionaisVendedor(codigoEmpresa, sincronizacaoVendedor.ven_id, vendedor);

                return sincronizacaoVendedor;
            }
        }

        /// <summary>
        /// This replaces the salesperson's whole set of sales regions. It works on a fresh context,
        /// so the links are read from the database and not from the caller's tracked entities.
        /// </summary>
        private void relacionaRegiaoVenda(Domain.DTO.API.Vendedor dados, long codigoVendedor)
        {
            MelbeTroContext contexto = new MelbeTroContext();
            VendedorRepository repVendedor = new VendedorRepository(contexto);
            // BuscarPorId uses the primary key, and the result is used without a null check. The
            // caller has just committed this salesperson.
            Vendedor vendedor = repVendedor.BuscarPorId(codigoVendedor);
            // The relation must be loaded before the removal loop. Otherwise the collection holds
            // nothing to remove and the old links remain next to the new ones.
            repVendedor.carregarDadosRelacionados(vendedor, "RegioesVendas");
            // The loop only runs when the loaded collection is not null. An empty collection
            // simply removes nothing.
            if (vendedor.RegioesVendas != null)
            {
                // ToList copies the links first, so removing from the live collection does not
                // disturb the loop. Each change is committed as it is made.
                foreach (RegiaoVenda regVenda in vendedor.RegioesVendas.ToList())
                {
                    vendedor.RegioesVendas.Remove(regVenda);
                    repVendedor.Commit();
                }
            }
            // The region repository shares this method's context with repVendedor, so the regions
            // it loads and the salesperson they are added to come from the same context.
            RegiaoVendaRepository repRegVenda = new RegiaoVendaRepository(contexto);
            // Each reg_id is loaded by id and added, and each addition is committed on its own.
            foreach (Domain.DTO.API.VendedorRegiaoVenda regVend in dados.regioesVenda)
            {
                // Example: a salesperson linked to regions 3 and 5 who is sent 3 and 7 first loses
                // 3 and 5, then gains 3 and 7. That makes four separate commits, and the links end
                // as 3 and 7.
                RegiaoVenda regiaoVenda = repRegVenda.BuscarPorId(regVend.reg_id);
                vendedor.RegioesVendas.Add(regiaoVenda);
                repVendedor.Commit();
            }
        }

        /// <summary>
        /// The region links are loaded and removed before the salesperson is deleted, so no link
        /// row is left pointing at the deleted record.
        /// </summary>
        public void Excluir(long codigoVendedor)
        {
            // Lookup, unlinking and deletion all go through this one repository and its context.
            VendedorRepository repVendedor = new VendedorRepository(new MelbeTroContext());
            // The result is used directly, so codigoVendedor must refer to an existing
            // salesperson.
            Vendedor vendedor = repVendedor.BuscarPorId(codigoVendedor);
            repVendedor.carregarDadosRelacionados(vendedor, "RegioesVendas");
            if (vendedor.RegioesVendas != null)
            {
                foreach (RegiaoVenda regVenda in vendedor.RegioesVendas.ToList())
                {
                    vendedor.RegioesVendas.Remove(regVenda);
                    repVendedor.Commit();
                }
            }
            // The delete gets its own commit after the unlink commits. If it fails, the region
            // links are already gone.
            repVendedor.Deletar(vendedor);
            repVendedor.Commit();
        }

        /// <summary>
        /// Only the active flag changes. The person, user and regions are kept.
        /// </summary>
        public void Inativar(long codigoVendedor)
        {
            VendedorRepository repVendedor = new VendedorRepository(new MelbeTroContext());
            Vendedor vendedor = repVendedor.BuscarPorId(codigoVendedor);
            // The row stays in the database, so it still appears in ListarVendedor and in Listar
            // when no active filter is given. It drops out of ListarVendedoresAtivos.
            vendedor.SetVen_Ativo(false);
            repVendedor.Editar(vendedor);
            repVendedor.Commit();
        }

        /// <summary>
        /// The user link is settled first, because its id goes into the constructor of the new
        /// salesperson.
        /// </summary>
        public Vendedor Incluir(int codigoEmpresa, long codigoLocal, Domain.DTO.API.Vendedor vendedor)
        {
            // Each collection is skipped here when it is null, unlike in Editar, and the Vendedor
            // is always inserted, never looked up first. This context is shared by the Vendedor,
            // Pessoa and PessoaFisica repositories.
            MelbeTroContext contexto = new MelbeTroContext();
            VendedorRepository repVendedor = new VendedorRepository(contexto);

            long? codigoUsuarioLogado = null;

            // This user block mirrors the one in Editar, so a change to how users are linked has
            // to be made in both methods.
            if ((OperacaoUsuarioVendedor)vendedor.usuario.operacao == OperacaoUsuarioVendedor.UsuarioSelecionado)
            {
                codigoUsuarioLogado = vendedor.usuario.selecionado.usu_id;
            }
            else if ((OperacaoUsuarioVendedor)vendedor.usuario.operacao == OperacaoUsuarioVendedor.UsuarioNovoSincronizado)
            {
                string email = vendedor.usuario.email;

                UsuarioAppService appUsuario = new UsuarioAppService();
                Usuario usuarioLogadoVendedor = appUsuario.RetornaUsuario(email);

                if (usuarioLogadoVendedor == null)
                {
                    usuarioLogadoVendedor = appUsuario.Incluir(email, vendedor.pes_nome, codigoLocal);
                }
                else if (!appUsuario.VerificarAcessoLocal(codigoLocal, usuarioLogadoVendedor.usu_id))
                {
                    appUsuario.IncluirAcessoUsuarioLocal(usuarioLogadoVendedor.usu_id, codigoLocal);
                }

                codigoUsuarioLogado = usuarioLogadoVendedor.usu_id;
            }

            // A Pessoa lookup by payload pes_id decides between reusing a person and creating one.
            // This differs from Editar, which reaches the person through the stored salesperson.
            PessoaRepository repPessoa = new PessoaRepository(contexto);
            long codigoPessoa = 0;
            // When pes_id is null, 0 is searched, which finds no Pessoa and so leads to creating a
            // new one.
            if (vendedor.pes_id != null)
            {
                codigoPessoa = (long)vendedor.pes_id;
            }
            else
            {
                codigoPessoa = 0;
            }
            // Requiring codigoEmpresa stops a pes_id of another company from being reused. Such a
            // payload leads to a new person for this company.
            Pessoa pessoaSincronizada = repPessoa.Buscar(p => p.emp_id == codigoEmpresa && p.pes_id == codigoPessoa);
            PessoaAppService appPessoa = new PessoaAppService();

            if (pessoaSincronizada != null)
            {
                // The last argument is false here, while Editar passes the stored pes_orgaopublico
                // value. The other role flags are copied from the stored person.
                appPessoa.Editar(pessoaSincronizada.pes_id, codigoEmpresa, vendedor.pes_nome, FisicaJuridica.Fisica, true, DateTime.Today, pessoaSincronizada.pes_cliente,
                            pessoaSincronizada.pes_fornecedor, true, pessoaSincronizada.pes_transportador, pessoaSincronizada.pes_funcionario, pessoaSincronizada.pes_motorista,
                            pessoaSincronizada.pes_idestrangeiro, false);
                codigoPessoa = pessoaSincronizada.pes_id;
            }
            else
            {
                // appPessoa.Incluir returns the saved person, whose pes_id is read on the next
                // line.
                pessoaSincronizada = appPessoa.Incluir(codigoEmpresa, vendedor.pes_nome, FisicaJuridica.Fisica, DateTime.Today, true, DateTime.Today, false, false, true, false, false,
                            false, vendedor.pes_idestrangeiro);
                codigoPessoa = pessoaSincronizada.pes_id;
            }

            //pessoafisica

            CPF cpf = new CPF(vendedor.pef_cpf);
            // This PessoaFisica upsert repeats the one in Editar, including leaving pef_renda
            // unchanged on an existing record.
            PessoaFisicaRepository repPessoaFisica = new PessoaFisicaRepository(contexto);
            PessoaFisica fisicaSincronizada = repPessoaFisica.Buscar(pf => pf.pes_id == codigoPessoa);
            long codigoPessoaFisica;
            bool produtorRural;
            if (fisicaSincronizada != null)
            {
                fisicaSincronizada.SetPef_EstadoCivilId(vendedor.ecv_id);
                fisicaSincronizada.SetPef_PfApelido(vendedor.pef_apelido);
                fisicaSincronizada.SetPef_PfCodigoCidadeNascimento(vendedor.pef_codigocidadenascimento);
                fisicaSincronizada.SetPef_PfCPF(cpf);
                fisicaSincronizada.SetPef_PfDataAlteracao(DateTime.Today);
                fisicaSincronizada.SetPef_PfSexo(vendedor.pef_sexo);
                fisicaSincronizada.SetPef_PfDataNascimento(vendedor.pef_datanascimento);
                fisicaSincronizada.SetPef_PfRg(vendedor.pef_rg);
                fisicaSincronizada.SetPef_PfOrgaoExpedidor(vendedor.pef_rgorgaoexpedidor);
                fisicaSincronizada.SetPef_PfRgDataExpedicao(vendedor.pef_rgdataexpedicao);
                fisicaSincronizada.SetPef_PfRgUf(vendedor.pef_rguf);
                fisicaSincronizada.SetPef_PfNomeMae(vendedor.pef_nomemae);
                fisicaSincronizada.SetPef_PfNomePai(vendedor.pef_nomepai);

                repPessoaFisica.Editar(fisicaSincronizada);
                repPessoaFisica.Commit();

                codigoPessoaFisica = fisicaSincronizada.pef_id;
                // produtorRural comes from the stored record. The payload has no field that
                // changes it.
                produtorRural = fisicaSincronizada.pef_produtorrural;
            }
            else
            {
                // A new record takes pef_renda from the payload and starts with the rural-producer
                // flag false.
                fisicaSincronizada = new PessoaFisica(codigoPessoa, vendedor.ecv_id, vendedor.pef_datanascimento, vendedor.pef_codigocidadenascimento, null, vendedor.pef_sexo,
                            cpf, vendedor.pef_rg, vendedor.pef_rgorgaoexpedidor, vendedor.pef_rgdataexpedicao, vendedor.pef_rguf, vendedor.pef_apelido, vendedor.pef_nomepai,
                            vendedor.pef_nomemae, vendedor.pef_renda, false);

                repPessoaFisica.Inserir(fisicaSincronizada);
                repPessoaFisica.Commit();
                codigoPessoaFisica = fisicaSincronizada.pef_id;
                produtorRural = false;
            }

            // Each collection is saved only when sent. A null collection leaves that data of the
            // person untouched.
            if (vendedor.ocupacoes != null)
            {
                PessoaOcupacaoAppService appOcupacao = new PessoaOcupacaoAppService();
                appOcupacao.IncluirOcupacao(codigoPessoaFisica, vendedor.ocupacoes);
            }

            if (vendedor.nacionalidades != null)
            {
                PessoaNacionalidadeAppService appNacionalidade = new PessoaNacionalidadeAppService();
                appNacionalidade.IncluirNacionalidade(codigoPessoaFisica, vendedor.nacionalidades);
            }

            if (vendedor.telefones != null)
            {
                PessoaTelefoneAppService appTelefone = new PessoaTelefoneAppService();
                appTelefone.IncluirTelefone(codigoPessoa, vendedor.telefones);
            }

            if (vendedor.emails != null)
            {
                PessoaEmailAppService appEmail = new PessoaEmailAppService();
                appEmail.IncluirEmail(codigoPessoa, vendedor.emails);
            }

            if (vendedor.outrosContatos != null)
            {
                PessoaOutroContatoAppService appOutros = new PessoaOutroContatoAppService();
                appOutros.IncluirOutroContato(codigoPessoa, vendedor.outrosContatos);
            }

            if (vendedor.enderecos != null)
            {
                PessoaEnderecoAppService appEndereco = new PessoaEnderecoAppService();
                // Addresses come last among the person data because they need both ids and
                // produtorRural from the PessoaFisica step.
                appEndereco.Incluir(codigoPessoa, vendedor.enderecos, produtorRural, codigoPessoaFisica);
            }

            // The new salesperson is tied to codigoLocal from the arguments, not to loc_id from
            // the payload.
            Vendedor sincronizacaoVendedor = new Vendedor(codigoPessoa, codigoLocal, codigoUsuarioLogado, vendedor.ven_externo, vendedor.ven_perccomissaoavista, vendedor.ven_perccomissaoaprazo, vendedor.ven_consideradesconto, vendedor.ven_maximodesconto, vendedor.ven_ativo, "", null);
            repVendedor.Inserir(sincronizacaoVendedor);
            repVendedor.Commit();
            // With a null region list the new salesperson has no region links.
            // relacionaRegiaoVenda also handles an empty list, leaving no links.
            if (vendedor.regioesVenda != null)
            {
                relacionaRegiaoVenda(vendedor, sincronizacaoVendedor.ven_id);
            }
            SalvarDadosCamposAdicionaisVendedor(codigoEmpresa, sincronizacaoVendedor.ven_id, vendedor);
            // Returns the inserted entity, whose ven_id was filled by the commit above.
            return sincronizacaoVendedor;

        }

        /// <summary>
        /// This first saves the custom fields, then upserts the extra fields described by the JSON
        /// in camposAdicionais.
        /// </summary>
        private void SalvarDadosCamposAdicionaisVendedor(int codigoEmpresa, long idVendedor, Domain.DTO.API.Vendedor dadosVendedor)
        {
            // This context is shared by the two repositories created below for the extra fields.
            MelbeTroContext contexto = new MelbeTroContext();
            try
            {
                //SINC PERSONALIZADOS 
                if (dadosVendedor.vendedorCampoPersonalizado != null && dadosVendedor.vendedorCampoPersonalizado.Count() > 0)
                {
                    VendedorCampoPersonalizadoAppService appVendCamp = new VendedorCampoPersonalizadoAppService();
                    // idVendedor is not passed to Salvar. The service receives the payload list
                    // exactly as sent.
                    appVendCamp.Salvar(dadosVendedor.vendedorCampoPersonalizado);
                }

                if (!string.IsNullOrEmpty(dadosVendedor.camposAdicionais))
                {
                    // camposAdicionais must be a JSON object whose keys are field models. An array
                    // or any other JSON shape makes the deserialization throw.
                    Dictionary<String, Object> dict = JsonConvert.DeserializeObject<Dictionary<string, object>>(dadosVendedor.camposAdicionais);

                    // The value rows and the field definitions are read through the same context,
                    // which is used for the whole loop.
                    VendedorCampoAdicionalRepository repVendedorCampoAdicional = new VendedorCampoAdicionalRepository(contexto);

                    CampoAdicionalRepository repCampoAdicional = new CampoAdicionalRepository(contexto);
                    // Example: the JSON object with keys cor (value 5) and setor (value norte)
                    // triggers two lookups. If both match text fields bound to salespeople, they
                    // store "5" and "norte".
                    foreach (KeyValuePair<string, object> campo in dict)
                    {
                        // Keys are matched to cac_model ignoring case, within the company, and
                        // only among fields bound to salespeople. Keys with no match are ignored.
                        CampoAdicional campoAdicional = repCampoAdicional.Buscar(c => c.emp_id == codigoEmpresa && c.cac_model.ToLower() == campo.Key.ToLower()
                                                                                    && c.CampoAdicionalVendedor.Where(ca => ca.cac_id == c.cac_id).FirstOrDefault() != null);

                        if (campoAdicional != null)
                        {
                            string valorCampo = null;

                            // A null value stores a null in the field.
                            if (campo.Value != null)
                            {
                                if (campoAdicional.cac_tipocampo == (int)TipoCampoAdicional.Data)
                                {
                                    // Date values are parsed with DateTime.Parse under the current
                                    // culture and then stored in the format from
                                    // DataHelpers.RetornaData.
                                    valorCampo = DataHelpers.RetornaData(DateTime.Parse(campo.Value.ToString()));
                                }
                                else
                                {
                                    // Non-date values keep the ToString of the parsed JSON value,
                                    // so the number 5 becomes "5" and the boolean true becomes
                                    // "True".
                                    valorCampo = campo.Value.ToString();
                                }
                            }

                            // There is at most one value row per salesperson and field. An
                            // existing row is updated, otherwise one is inserted, and each is
                            // committed on its own.
                            VendedorCampoAdicional campoAdicionalVendedor = repVendedorCampoAdicional.Buscar(cc => cc.ven_id == idVendedor && cc.cac_id == campoAdicional.cac_id);

                            if (campoAdicionalVendedor != null)
                            {
                                campoAdicionalVendedor.SetVca_valor(valorCampo);
                                repVendedorCampoAdicional.Editar(campoAdicionalVendedor);
                            }
                            else
                            {
                                campoAdicionalVendedor = new VendedorCampoAdicional(idVendedor, campoAdicional.cac_id, valorCampo);
                                repVendedorCampoAdicional.Inserir(campoAdicionalVendedor);
                            }
                            repVendedorCampoAdicional.Commit();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is rethrown, so callers see failures from the custom-field save,
                // the JSON parse and the date parse alike.
                throw ex;
            }
        }

        /// <summary>
        /// Guard used by the three listing methods that put ordem into ORDER BY. Each caller checks
        /// IsNullOrEmpty first, so a null ordem never reaches it. An ordem that fails the check
        /// drops both the ordering and the paging.
        /// </summary>
        private static bool OrdemValida(string ordem)
        {
            // The first character of ordem only picks the direction and the rest becomes the ORDER
            // BY column, so it must be longer than one character and, after the first, hold only
            // letters, digits, '_' or '.'. Example: "-pes_nome" passes, while "-pes_nome desc" is
            // rejected for its spaces.
            return ordem.Length > 1 && ordem.Substring(1).All(ch => char.IsLetterOrDigit(ch) || ch == '_' || ch == '.');
        }

        /// <summary>
        /// Returns one row per salesperson of the company and local, joined to the principal phone,
        /// e-mail and address. distinct drops rows that come out identical across the joins.
        /// Optional text, active-flag and extra-field filters are added, then ordering and paging.
        /// </summary>
        public IQueryable<VendedorDTO> Listar(int codigoEmpresa, long codigoLocal, string filtro = null, string filtroAdicional = null, string ordem = null,
            int? pagina = null, int? nroRegistros = null, bool gestorWeb = false, int? vendedorAtivo = null)
        {
            // {0} and {1} are the first two entries. Values added later for the text filter become
            // {2} and {3}, so the order of the Add calls must match the numbers written in the
            // SQL.
            List<object> obj = new List<object>();

            obj.Add(codigoEmpresa);
            obj.Add(codigoLocal);

            RepositoryBase<VendedorDTO> repBase = new RepositoryBase<VendedorDTO>(new MelbeTroContext());
            string sql = @"select distinct Vendedor.ven_id,Vendedor.usu_id, Vendedor.ven_ativo, Vendedor.ven_externo,
                                  coalesce(Vendedor.ven_perccomissaoavista,0) AS ven_perccomissaoavista, 
                                  coalesce(Vendedor.ven_perccomissaoaprazo, 0) AS ven_perccomissaoaprazo, 
							      Vendedor.ven_consideradesconto, 
                                  coalesce(Vendedor.ven_maximodesconto, 0) AS ven_maximodesconto,
                                  Pessoa.pes_id, 
								  Pessoa.pes_nome, 
                                  Usuario.usu_nome, 
								  PessoaFisica.pef_id, 
								  PessoaFisica.pef_cpf, 
								  Estadocivil.ecv_id, 
                                  PessoaFisica.pef_datanascimento, 
								  PessoaFisica.pef_rg, 
								  PessoaFisica.pef_rgorgaoexpedidor, 
								  PessoaFisica.pef_rgdataexpedicao, 
								  PessoaFisica.pef_rguf,
                                  PessoaFisica.pef_codigocidadenascimento,
								  PessoaFisica.pef_sexo,
                                  PessoaFisica.pef_apelido, 
								  PessoaTelefone.psc_numero, 
								  PessoaEmail.pem_email,
                                  Logradouro.log_Logradouro, 
								  PessoaEndereco.pee_numero, 
								  Bairro.bai_nome, 
								  Cep.cep_cep, 
								  Cidade.cid_id, 
								  Cidade.cid_descricao, 
								  Estado.est_id, 
								  Estado.est_sigla 
                          from Vendedor 
                          inner join Pessoa on Vendedor.pes_id = Pessoa.pes_id
                          left join PessoaFisica on(PessoaFisica.pes_id = Vendedor.pes_id)
                          left join EstadoCivil on(PessoaFisica.ecv_id = Estadocivil.ecv_id)
                          left join PessoaTelefone on(PessoaTelefone.pes_id = Vendedor.pes_id and PessoaTelefone.psc_principal = true)
                          left join PessoaEmail on(PessoaEmail.pes_id = Vendedor.pes_id and PessoaEmail.pem_emailprincipal = true)
                          left join PessoaEndereco on(PessoaEndereco.pes_id = Vendedor.pes_id and PessoaEndereco.pee_enderecoprincipal = true)
                          left join LogradouroCidade on(LogradouroCidade.lcd_id = PessoaEndereco.lcd_id)
                          left join Bairro on(Bairro.bai_id = LogradouroCidade.bai_id)
                          left join Cep on(Cep.cep_id = LogradouroCidade.cep_id)
                          left join Cidade on(Cidade.cid_id = LogradouroCidade.cid_id)
                          left join Logradouro on(Logradouro.log_id = LogradouroCidade.log_id)
                          left join Estado on(Estado.est_id = Cidade.est_id)
                          left join Usuario on(Usuario.usu_id = Vendedor.usu_id)
                          where Pessoa.emp_id = {0} and Vendedor.loc_id = {1}";

            if (!string.IsNullOrEmpty(filtro))
            {
                // The order of these two Add calls fixes the placeholders. {2} is the digits of
                // the filter plus "%" (or an empty string), and {3} is the whole filter wrapped in
                // "%". Both are always added, even when {2} goes unused.
                obj.Add(!string.IsNullOrEmpty(TextoHelper.RetornaNumeros(filtro)) ? TextoHelper.RetornaNumeros(filtro) + "%" : "");
                obj.Add("%" + filtro + "%");
                // The digits of the filter are also compared to ven_id as a number.
                // Convert.ToInt64 throws OverflowException when that digit run is beyond the range
                // of long.
                sql += @" and (pessoa.pes_nome ilike {3} or pessoafisica.pef_apelido ilike {3} or vendedor.ven_id = " + Convert.ToInt64(TextoHelper.RetornaNumeros(filtro)).ToString();
                // CPF and RG are matched by prefix only when the filter holds more than 6 digits.
                // Example: "123.456.7" has 7 digits and matches pef_cpf ilike "1234567%".
                if (!string.IsNullOrEmpty(TextoHelper.RetornaNumeros(filtro)) && TextoHelper.RetornaNumeros(filtro).Length > 6)
                {
                    sql += " or pessoafisica.pef_cpf ilike {2} or pessoafisica.pef_rg ilike {2}";
                }
                // This closes the parenthesis opened before pes_nome. The OR alternatives stay
                // grouped and cannot escape the company and local conditions.
                sql += ")";
            }

            // A value of 1 keeps only active salespeople, 2 or null applies no filter, and any
            // other value keeps only inactive ones.
            if (vendedorAtivo.HasValue && vendedorAtivo != 2)
            {
                bool vendedorAtivoA = vendedorAtivo == 1 ? true : false;
                // The bool is concatenated as its .NET text, True or False, which the database
                // reads as a boolean keyword.
                sql += " and vendedor.ven_ativo = " + vendedorAtivoA;
            }

            // The returned text is appended as is after the conditions above, so it must carry its
            // own leading connective.
            if (!string.IsNullOrEmpty(filtroAdicional))
            {
                FuncoesFiltrosAdicionaisAppService appFiltrosAdicionais = new FuncoesFiltrosAdicionaisAppService();
                sql += appFiltrosAdicionais.MontarCondicaoFiltrosAdicionais(filtroAdicional);
            }

            // Ordering and paging run last because ORDER BY and OFFSET must follow every WHERE
            // condition.
            if (!string.IsNullOrEmpty(ordem) && OrdemValida(ordem))
            {
                // A leading '-' sorts descending and any other first character sorts ascending.
                // Example: "-pes_nome" gives "ORDER BY pes_nome DESC" and "+ven_id" gives "ORDER
                // BY ven_id ASC".
                sql += " ORDER BY " + ordem.Substring(1, ordem.Length - 1) + " " + (ordem[0] == '-' ? "DESC" : "ASC");

                // Paging is applied only when a valid ordem was given, and pagina counts from 1.
                // Example: pagina 3 with nroRegistros 20 gives OFFSET 40 ROWS FETCH NEXT 20 ROWS
                // ONLY.
                if (pagina != null && nroRegistros != null)
                    sql += " OFFSET " + (((pagina - 1) * nroRegistros)).ToString() + " ROWS FETCH NEXT " + nroRegistros + " ROWS ONLY";
            }

            // obj supplies the positional values for the {n} placeholders, in the order they were
            // added.
            return repBase.ComandoSql(sql, obj);
        }
        /// <summary>
        /// Each entry of the JSON adds one "and" condition, so a salesperson must satisfy all of
        /// them. When gestorWeb is set, the condition is built by RetornaSql.
        /// </summary>
        public string retornaSQLCampoAdicionalVendedor(string filtroAdicional, bool gestorWeb = false)
        {
            if (!gestorWeb)
            {
                string retorno = string.Empty;

                // The parse is dynamic, so a missing key or a value of the wrong type only fails
                // when the loop reads it.
                dynamic campos = JsonConvert.DeserializeObject(filtroAdicional);
                foreach (var item in campos)
                {
                    // The field object is the first child of each JSON item. It must carry
                    // cac_tipocampo, condicao, cac_id and filtro.
                    var campo = item.First;

                    // filtro holds the quoted SQL literal for the value, built per field type.
                    // Example: a Texto value it's becomes 'it''s'.
                    var filtro = string.Empty;
                    switch ((TipoCampoAdicional)campo["cac_tipocampo"])
                    {
                        case TipoCampoAdicional.Texto:
                        case TipoCampoAdicional.Data:
                        case TipoCampoAdicional.Email:
                            // Single quotes are doubled and the value is quoted. An empty filter
                            // becomes an empty string here, but becomes null for list and number
                            // fields.
                            filtro = string.IsNullOrEmpty((string)campo["filtro"]) ? string.Empty : "'" + ((string)campo["filtro"]).Replace("'", "''") + "'";
                            break;
                        case TipoCampoAdicional.Selecionar:
                        case TipoCampoAdicional.Numero:
                            // Number and list values are quoted as well. The database compares the
                            // quoted literal with vca_valor cast to float further below.
                            filtro = string.IsNullOrEmpty((string)campo["filtro"]) ? null : "'" + ((string)campo["filtro"]).Replace("'", "''") + "'";
                            break;
                        case TipoCampoAdicional.Marcador:
                            if (!string.IsNullOrEmpty((string)campo["filtro"]))
                            {
                                // After removing accents and keeping only letters, "Sim" in any
                                // case becomes 'true' and every other text becomes 'false'.
                                if (TextoHelper.RetornaLetras(TextoHelper.RemoverAcentos((string)campo["filtro"])).ToUpper() == "SIM")
                                    filtro = "'true'";
                                else
                                    filtro = "'false'";
                            }
                            break;
                    };

                    // condicao holds the SQL operator. A condicao value that no case matches
                    // leaves it empty.
                    var condicao = string.Empty;

                    switch ((CondicaoFiltroCampoAdicional)campo["condicao"])
                    {
                        case CondicaoFiltroCampoAdicional.Igual:
                            // An equality test on an empty filter becomes "is null", and a blank
                            // value is also accepted below.
                            condicao = string.IsNullOrEmpty((string)campo["filtro"]) ? "is null" : " = ";
                            break;
                        case CondicaoFiltroCampoAdicional.MaiorQue:
                            condicao = " > ";
                            break;
                        case CondicaoFiltroCampoAdicional.MenorQue:
                            condicao = " < ";
                            break;
                        case CondicaoFiltroCampoAdicional.MaiorQueOuIgualA:
                            condicao = " >= ";
                            break;
                        case CondicaoFiltroCampoAdicional.MenorQueOuIgualA:
                            condicao = " <= ";
                            break;
                        case CondicaoFiltroCampoAdicional.DiferenteDe:
                            condicao = " <> ";
                            break;
                        case CondicaoFiltroCampoAdicional.IniciaCom:
                            condicao = " ilike ";
                            // The filter is already quoted at this point, so its quotes are
                            // stripped and it is rewrapped for ilike. Example: abc becomes 'abc',
                            // which becomes 'abc%'.
                            filtro = "'" + filtro.Replace("'", "") + "%'";
                            break;
                        case CondicaoFiltroCampoAdicional.TerminaCom:
                            condicao = " ilike ";
                            // Ends-with puts the wildcard in front only. Example: 'abc' becomes
                            // '%abc'.
                            filtro = "'%" + filtro.Replace("'", "") + "'";
                            break;
                        case CondicaoFiltroCampoAdicional.ContemEmAlgumaParte:
                            condicao = " ilike ";
                            filtro = "'%" + filtro.Replace("'", "") + "%'";
                            break;
                    }

                    // Example: cac_id 9 with Igual and filtro x gives cac_id = 9 and vca_valor =
                    // 'x'. With an empty filtro on a text field it gives vca_valor is null or
                    // vca_valor = ''.
                    string condicaoCampo = string.Format(@" and campoadicional.cac_id = {0}  and vendedorcampoadicional.vca_valor {1} {2} {3} ", (long)campo["cac_id"], condicao, filtro, (condicao == "is null" ? " or vendedorcampoadicional.vca_valor = ''" : ""));

                    // This replaces the text form built above, so for dates the is-null-or-blank
                    // tail is not kept.
                    if ((TipoCampoAdicional)campo["cac_tipocampo"] == TipoCampoAdicional.Data)
                    {
                        // Date fields are compared as YYYY-MM-DD text of both sides cast to date,
                        // so the time of day is ignored.
                        condicaoCampo = string.Format(@" and campoadicional.cac_id = {0} and to_char(cast(vendedorcampoadicional.vca_valor as date), 'YYYY-MM-DD') {1} to_char(cast({2} as date), 'YYYY-MM-DD') ", (long)campo["cac_id"], condicao, filtro);
                    }

                    if ((TipoCampoAdicional)campo["cac_tipocampo"] == TipoCampoAdicional.Numero || (TipoCampoAdicional)campo["cac_tipocampo"] == TipoCampoAdicional.Selecionar)
                    {
                        // Number and list fields are compared after casting the stored text to
                        // float.
                        condicaoCampo = string.Format(@" and campoadicional.cac_id = {0}  and cast(vendedorcampoadicional.vca_valor as float) {1} {2} ", (long)campo["cac_id"], condicao, filtro);
                    }

                    // The inner subquery yields this salesperson's ven_id only when the field
                    // condition holds. Otherwise it yields null, the equality fails and the row is
                    // dropped.
                    retorno += string.Format(@" and Vendedor.ven_id = (select 
                                                             (select vendedorcampoadicional.ven_id
                                                                from campoadicional 
                                                                left join vendedorcampoadicional on (vendedorcampoadicional.cac_id = campoadicional.cac_id)
                                                                where vendedorcampoadicional.ven_id = Vendedor.ven_id
                                                                {0}
                                                              )
                                                            )", condicaoCampo);
                }

                // An input with no items returns an empty string, which adds no condition at all.
                return retorno;
            }

            // With gestorWeb set, the helper builds the condition on
            // vendedorcampopersonalizado.vcp_valor, tied to vendedor.ven_id.
            return RetornaSql.RetornaSQLCampoPersonalizado(filtroAdicional, "vendedorcampopersonalizado.vcp_valor", "vendedor.ven_id");
        }

        /// <summary>
        /// The DTO is built from ids alone: ven_id, then the salesperson's pes_id, then pef_id.
        /// codigoEmpresa takes part in none of these lookups.
        /// </summary>
        public VendedorDTO ListarVendedorCodigo(int codigoEmpresa, long codigoVendedor)
        {
            // Most repositories below share this context. Users, CBOs and the countries of
            // nationalities are read through separate contexts.
            MelbeTroContext contexto = new MelbeTroContext();

            long codigoPessoa = 0;

            VendedorRepository repVendedor = new VendedorRepository(contexto);
            UsuarioRepository repUsuario = new UsuarioRepository(new MelbeTroContext());
            VendedorDTO visao = new VendedorDTO { };

            // The salesperson is found by ven_id alone. When none is found, an empty VendedorDTO
            // is returned.
            Vendedor vendedor = repVendedor.Buscar(v => v.ven_id == codigoVendedor);

            if (vendedor != null)
            {
                // usu_nome is filled only when a user is linked, and that user is looked up by
                // primary key.
                if (vendedor.usu_id != null)
                {
                    Usuario usuario = repUsuario.BuscarPorId((long)vendedor.usu_id);
                    visao.usu_nome = usuario.usu_nome;
                }

                // codigoPessoa is copied into a local, so the filters below compare against the
                // person's id.
                codigoPessoa = vendedor.pes_id;

                visao.pes_id = vendedor.pes_id;
                visao.ven_id = vendedor.ven_id;
                visao.loc_id = vendedor.loc_id;
                visao.usu_id = vendedor.usu_id;
                visao.ven_ativo = vendedor.ven_ativo;
                visao.ven_externo = vendedor.ven_externo;
                visao.ven_perccomissaoavista = vendedor.ven_perccomissaoavista;
                visao.ven_perccomissaoaprazo = vendedor.ven_perccomissaoaprazo;
                visao.ven_maximodesconto = vendedor.ven_maximodesconto;
                visao.ven_consideradesconto = vendedor.ven_consideradesconto;

                // Regions are loaded explicitly before the loop. Each one becomes a RegiaoVendaDTO
                // carrying its local, id, name and active flag.
                repVendedor.carregarDadosRelacionados(vendedor, "RegioesVendas");
                foreach (var item in vendedor.RegioesVendas)
                {
                    RegiaoVendaDTO rv = new RegiaoVendaDTO();
                    rv.loc_id = item.loc_id;
                    rv.reg_id = item.reg_id;
                    rv.reg_nome = item.reg_nome;
                    rv.reg_ativo = item.reg_ativo;
                    visao.Regioes.Add(rv);
                }

                // The Pessoa is assumed to exist, since every salesperson has a pes_id.
                Pessoa pessoa = new PessoaRepository(contexto).Buscar(pes => pes.pes_id == codigoPessoa);
                visao.pes_nome = pessoa.pes_nome;
                visao.pes_ativa = pessoa.pes_ativo;
                visao.pes_dataalteracao = pessoa.pes_dataalteracao;
                visao.pes_datainclusao = pessoa.pes_datainclusao;

                //Pessoa Fisica
                PessoaFisicaRepository repPessoaFisica = new PessoaFisicaRepository(contexto);
                // Lookup by pes_id. When no PessoaFisica exists, the personal fields, occupations
                // and nationalities stay at their defaults.
                PessoaFisica pessoaFisica = repPessoaFisica.Buscar(pef => pef.pes_id == codigoPessoa);
                // Occupations and nationalities hang off the PessoaFisica, so they are loaded only
                // when one exists.
                if (pessoaFisica != null)
                {
                    //Dados pessoa Fisica
                    visao.pef_id = pessoaFisica.pef_id;
                    visao.pef_datanascimento = pessoaFisica.pef_datanascimento;
                    visao.pef_codigocidadenascimento = pessoaFisica.pef_codigocidadenascimento;
                    visao.pef_dataalteracao = pessoaFisica.pef_dataalteracao;
                    visao.pef_sexo = pessoaFisica.pef_sexo;
                    // pef_cpf is held as a CPF value object, and its Numero is what goes into the
                    // DTO.
                    visao.pef_cpf = pessoaFisica.pef_cpf.Numero;
                    visao.pef_rg = pessoaFisica.pef_rg;
                    visao.pef_rgorgaoexpedidor = pessoaFisica.pef_rgorgaoexpedidor;
                    visao.pef_rgdataexpedicao = pessoaFisica.pef_rgdataexpedicao;
                    visao.pef_rguf = pessoaFisica.pef_rguf;
                    visao.pef_apelido = pessoaFisica.pef_apelido;
                    visao.ecv_id = pessoaFisica.ecv_id;

                    //Ocupacoes
                    PessoaOcupacaoRepository repOcupacoes = new PessoaOcupacaoRepository(contexto);
                    // The occupation query is enumerated in the loop, and each occupation triggers
                    // its own CBO lookup for the description.
                    IQueryable<PessoaOcupacao> ocupacoes = repOcupacoes.Consultar(o => o.pef_id == pessoaFisica.pef_id);
                    CboRepository repCbo = new CboRepository(new MelbeTroContext());
                    foreach (PessoaOcupacao ocupacao in ocupacoes)
                    {
                        PessoaOcupacaoDTO p = new PessoaOcupacaoDTO();
                        p.pef_id = ocupacao.pef_id;
                        p.poc_id = ocupacao.poc_id;
                        p.poc_principal = ocupacao.poc_principal;
                        p.cbo_id = ocupacao.cbo_id;
                        Cbo cbo = repCbo.BuscarPorId(ocupacao.cbo_id);
                        p.cbo_descricao = cbo.cbo_descricao;
                        visao.Ocupacoes.Add(p);
                    }

                    //Nacionalidades
                    PessoaNacionalidadeRepository repNacionalidades = new PessoaNacionalidadeRepository(contexto);
                    IQueryable<PessoaNacionalidade> nacionalidades = repNacionalidades.Consultar(n => n.pef_id == pessoaFisica.pef_id);
                    PaisRepository repPais = new PaisRepository(new MelbeTroContext());
                    foreach (PessoaNacionalidade nacionalidade in nacionalidades)
                    {
                        PessoaNacionalidadeDTO n = new PessoaNacionalidadeDTO();
                        n.pef_id = nacionalidade.pef_id;
                        n.pen_dataentradapais = nacionalidade.pen_dataentradapais;
                        n.pen_id = nacionalidade.pen_id;
                        n.pen_naturalizadobrasil = nacionalidade.pen_naturalizadobrasil;
                        n.pen_observacao = nacionalidade.pen_observacao;
                        n.pse_id = nacionalidade.pse_id;
                        // Each nationality triggers a country lookup by pse_id to get the name.
                        Pais pais = repPais.BuscarPorId(nacionalidade.pse_id);
                        n.pse_nome = pais.pse_nome;

                        visao.Nacionalidades.Add(n);
                    }
                }

                //Telefones
                PessoaTelefoneRepository repTelefones = new PessoaTelefoneRepository(contexto);
                // ToList runs the phone query once, before the per-phone type lookups.
                List<PessoaTelefone> telefones = repTelefones.Consultar(t => t.pes_id == codigoPessoa).ToList();
                TipoTelefoneRepository repTipoTelefone = new TipoTelefoneRepository(contexto);
                foreach (PessoaTelefone telefone in telefones)
                {
                    PessoaTelefoneDTO p = new PessoaTelefoneDTO();
                    p.psc_ativo = telefone.psc_ativo;
                    p.psc_id = telefone.psc_id;
                    p.psc_numero = telefone.psc_numero;
                    p.psc_observacao = telefone.psc_observacao;
                    p.psc_principal = telefone.psc_principal;
                    p.psc_ramal = telefone.psc_ramal;
                    p.tpt_id = telefone.tpt_id;
                    TipoTelefone tpTelefone = repTipoTelefone.BuscarPorId(telefone.tpt_id);
                    p.tpt_descricao = tpTelefone.tpt_descricao;
                    p.tpt_icone = tpTelefone.tpt_icone;
                    visao.Telefones.Add(p);
                }

                //Emails
                PessoaEmailRepository repEmails = new PessoaEmailRepository(contexto);
                // pem_email is a value object whose Endereco is copied. The entity's
                // pem_enviarcobranca feeds the DTO's pem_enviarcartacobranca.
                foreach (PessoaEmail email in repEmails.Consultar(e => e.pes_id == codigoPessoa).ToList())
                {
                    PessoaEmailDTO p = new PessoaEmailDTO();
                    p.pem_ativo = email.pem_ativo;
                    p.pem_email = email.pem_email.Endereco;
                    p.pem_emailprincipal = email.pem_emailprincipal;
                    p.pem_enviarboleto = email.pem_enviarboleto;
                    p.pem_enviarcartacobranca = email.pem_enviarcobranca;
                    p.pem_enviarnfe = email.pem_enviarnfe;
                    p.pem_enviarpromocao = email.pem_enviarpromocao;
                    p.pem_enviarvencparcela = email.pem_enviarvencparcela;
                    p.pem_id = email.pem_id;
                    visao.Emails.Add(p);
                }

                //Enderecos
                PessoaEnderecoRepository repEnderecos = new PessoaEnderecoRepository(contexto);
                // Addresses are read with no ordering here. ListarVendedorCpf sorts the principal
                // address first.
                List<PessoaEndereco> enderecos = repEnderecos.Consultar(n => n.pes_id == codigoPessoa).ToList();
                TipoEnderecoRepository repTipoEndereco = new TipoEnderecoRepository(contexto);
                LogradouroCidadeRepository repLogradouroCidade = new LogradouroCidadeRepository(contexto);
                LogradouroRepository repLogradouro = new LogradouroRepository(contexto);
                CepRepository repCep = new CepRepository(contexto);
                BairroRepository repBairro = new BairroRepository(contexto);
                CidadeRepository repCidade = new CidadeRepository(contexto);
                EstadoRepository repEstado = new EstadoRepository(contexto);
                PaisRepository repPaisP = new PaisRepository(contexto);
                // All these repositories share contexto and are created once, outside the address
                // loop, not once per address.
                PessoaFisicaInscEstadualRepository repPessoaFisicaInscEstadual = new PessoaFisicaInscEstadualRepository(contexto);

                foreach (var endereco in enderecos)
                {
                    PessoaEnderecoDTO p = new PessoaEnderecoDTO();
                    p.lcd_id = endereco.lcd_id;
                    p.pee_ativo = endereco.pee_ativo;
                    p.pee_complemento = endereco.pee_complemento;
                    p.pee_enderecoprincipal = endereco.pee_enderecoprincipal;
                    p.pee_id = endereco.pee_id;
                    p.pee_latitude = endereco.pee_latitude;
                    p.pee_localreferencia = endereco.pee_localreferencia;
                    p.pee_longitude = endereco.pee_longitude;
                    p.pee_numero = endereco.pee_numero;
                    p.tpe_id = endereco.tpe_id;
                    TipoEndereco tpEndereco = repTipoEndereco.BuscarPorId(endereco.tpe_id);
                    p.tpe_descricao = tpEndereco.tpe_descricao;
                    p.tpe_icone = tpEndereco.tpe_icone;
                    // Each address reaches its street through LogradouroCidade, which also holds
                    // the neighbourhood, CEP and city ids used below.
                    LogradouroCidade logradouroCidade = repLogradouroCidade.BuscarPorId(endereco.lcd_id);
                    Logradouro logradouro = repLogradouro.BuscarPorId(logradouroCidade.log_id);
                    p.log_id = logradouro.log_id;
                    p.log_logradouro = logradouro.log_logradouro;

                    p.bai_id = logradouroCidade.bai_id;

                    // With a CEP, city and state come from the CEP and the country fields stay
                    // empty. Without a CEP, they come from the street's city along with the
                    // country, and the CEP fields stay empty.
                    if (logradouroCidade.cep_id != null)
                    {
                        // On this branch the CEP's own cid_id picks the city, not
                        // LogradouroCidade.cid_id.
                        Cep cep = repCep.BuscarPorId((long)logradouroCidade.cep_id);
                        p.cep_cep = cep.cep_cep.CodigoCep;
                        Cidade cidade = repCidade.BuscarPorId(cep.cid_id);
                        p.cid_id = cidade.cid_id;
                        p.cid_nome = cidade.cid_descricao;
                        Estado estado = repEstado.BuscarPorId(cidade.est_id);
                        p.est_sigla = estado.est_sigla;
                        // Both cep_cep and cep receive the same CEP code.
                        p.cep = cep.cep_cep.CodigoCep;
                    }
                    else if (logradouroCidade.cid_id != null)
                    {
                        p.cid_id = logradouroCidade.cid_id;
                        Cidade cidade = repCidade.BuscarPorId((int)p.cid_id);
                        p.cid_nome = cidade.cid_descricao;
                        Estado estado = repEstado.BuscarPorId(cidade.est_id);
                        p.est_sigla = estado.est_sigla;
                        // Only this branch fills the state name and the country with its BACEN
                        // code.
                        p.est_nome = estado.est_descricao;
                        Pais pais = repPaisP.BuscarPorId(estado.pse_id);
                        p.pse_id = estado.pse_id;
                        p.pse_nome = pais.pse_nome;
                        p.pse_codigobacen = pais.pse_codigobacen;
                    }
                    // The neighbourhood does not depend on which branch ran above. It is looked up
                    // whenever bai_id is set.
                    if (logradouroCidade.bai_id != null)
                    {
                        Bairro bairro = repBairro.BuscarPorId((int)logradouroCidade.bai_id);
                        p.bai_nome = bairro.bai_nome;
                    }

                    // The state registration, when present, is tied to the address through pee_id.
                    PessoaFisicaInscEstadual inscEstadual = repPessoaFisicaInscEstadual.Buscar(ie => ie.pee_id == endereco.pee_id);

                    if (inscEstadual != null)
                    {
                        // The registration number is read from its value object.
                        p.pie_inscricaoestadual = inscEstadual.pie_inscricaoestadual.NumeroInscricaoEstadual;
                        p.pie_ativa = inscEstadual.pie_ativo;
                    }

                    visao.Enderecos.Add(p);
                }

                //Outros contatos
                PessoaOutroContatoRepository repOutrosContatos = new PessoaOutroContatoRepository(contexto);
                List<PessoaOutroContato> outrosContatos = repOutrosContatos.Consultar(o => o.pes_id == codigoPessoa).ToList();
                TipoOutroContatoRepository repTipoOutroContato = new TipoOutroContatoRepository(contexto);
                foreach (PessoaOutroContato outroContato in outrosContatos)
                {
                    PessoaOutroContatoDTO p = new PessoaOutroContatoDTO();
                    p.out_ativo = outroContato.out_ativo;
                    p.out_descricao = outroContato.out_descricao;
                    p.out_id = outroContato.out_id;
                    p.toc_id = outroContato.toc_id;
                    // The type description and both icon fields come from the TipoOutroContato
                    // row.
                    TipoOutroContato tpOutroContato = repTipoOutroContato.BuscarPorId(outroContato.toc_id);
                    p.toc_descricao = tpOutroContato.toc_descricao;
                    p.toc_iconecor = tpOutroContato.toc_iconecor;
                    p.toc_icone = tpOutroContato.toc_icone;
                    visao.outrosContatos.Add(p);
                }
            }

            // When no salesperson matched, this is still the empty DTO created at the start.
            return visao;
        }

        /// <summary>
        /// The raw cpf text is the query parameter, while the DTO returns the number as held by the
        /// CPF value object.
        /// </summary>
        public VendedorDTO ListarVendedorCpf(int codigoEmpresa, string cpf)
        {
            // The CPF text is the only positional value, {0}, while codigoEmpresa is concatenated
            // into the SQL as a number.
            List<object> obj = new List<object>();

            obj.Add(cpf);

            // Each repository in this method gets its own context, unlike ListarVendedorCodigo,
            // where most share one.
            VendedorRepository repVendedor = new VendedorRepository(new MelbeTroContext());
            UsuarioRepository repUsuario = new UsuarioRepository(new MelbeTroContext());
            RepositoryBase<PessoaFisicaDTO> repBase = new RepositoryBase<PessoaFisicaDTO>(new MelbeTroContext());
            PessoaRepository repPessoa = new PessoaRepository(new MelbeTroContext());
            VendedorDTO visao = new VendedorDTO { };
            PessoaFisicaDTO pessoaFisica = new PessoaFisicaDTO { };
            CPF _CPF = new CPF(cpf);

            // codigoPessoa stays 0 when no PessoaFisica matches. That skips the second block, so
            // an empty DTO is returned.
            long codigoPessoa = 0;

            //Pessoa
            string sql = @"select pessoafisica.*, pessoa.* from pessoafisica inner join pessoa on (pessoa.pes_id = pessoafisica.pes_id) where pessoa.emp_id = " + codigoEmpresa + " and pessoafisica.pef_cpf = {0} order by pessoafisica.pef_dataalteracao desc";
            // Newest pef_dataalteracao comes first, so when several people of the company share
            // the CPF, the most recently changed one is used.
            IEnumerable<PessoaFisicaDTO> consulta = repBase.ComandoSql(sql, obj);
            if (consulta.Count() > 0)
            {
                pessoaFisica = consulta.First();

                codigoPessoa = pessoaFisica.pes_id;

                visao.pef_id = pessoaFisica.pef_id;
                visao.pef_datanascimento = pessoaFisica.pef_datanascimento;
                visao.pef_codigocidadenascimento = pessoaFisica.pef_codigocidadenascimento;
                visao.pef_dataalteracao = pessoaFisica.pef_dataalteracao;
                visao.pef_sexo = pessoaFisica.pef_sexo;
                visao.pef_cpf = _CPF.Numero;
                visao.pef_rg = pessoaFisica.pef_rg;
                visao.pef_rgorgaoexpedidor = pessoaFisica.pef_rgorgaoexpedidor;
                visao.pef_rgdataexpedicao = pessoaFisica.pef_rgdataexpedicao;
                visao.pef_rguf = pessoaFisica.pef_rguf;
                visao.pef_apelido = pessoaFisica.pef_apelido;
                visao.ecv_id = pessoaFisica.ecv_id;

                // The salesperson is found by pes_id without a local filter. When none exists,
                // only the person data is filled and ven_id keeps its default.
                Vendedor vendedor = repVendedor.Buscar(v => v.pes_id == codigoPessoa);

                if (vendedor != null)
                {
                    if (vendedor.usu_id != null)
                    {
                        Usuario usuario = repUsuario.BuscarPorId((long)vendedor.usu_id);
                        visao.usu_nome = usuario.usu_nome;
                    }

                    visao.emp_id = pessoaFisica.emp_id;
                    // ven_id is set to 0 unless the row's emp_id equals codigoEmpresa. The other
                    // salesperson fields are copied either way.
                    visao.ven_id = pessoaFisica.emp_id == codigoEmpresa ? vendedor.ven_id : (long)0;
                    visao.loc_id = vendedor.loc_id;
                    visao.usu_id = vendedor.usu_id;
                    visao.ven_ativo = vendedor.ven_ativo;
                    visao.ven_externo = vendedor.ven_externo;
                    visao.ven_perccomissaoavista = vendedor.ven_perccomissaoavista;
                    visao.ven_perccomissaoaprazo = vendedor.ven_perccomissaoaprazo;
                    visao.ven_maximodesconto = vendedor.ven_maximodesconto;
                    visao.ven_consideradesconto = vendedor.ven_consideradesconto;

                    repVendedor.carregarDadosRelacionados(vendedor, "RegioesVendas");
                    foreach (var item in vendedor.RegioesVendas)
                    {
                        RegiaoVendaDTO rv = new RegiaoVendaDTO();
                        rv.loc_id = item.loc_id;
                        rv.reg_id = item.reg_id;
                        rv.reg_nome = item.reg_nome;
                        rv.reg_ativo = item.reg_ativo;
                        visao.Regioes.Add(rv);
                    }
                }
            }

            // Person, contact and address data are filled only when a PessoaFisica with this CPF
            // was found.
            if (codigoPessoa > 0)
            {
                // The inner join in the query guarantees a Pessoa row for this pes_id.
                Pessoa pessoa = repPessoa.Buscar(pes => pes.pes_id == codigoPessoa);
                visao.pes_id = pessoa.pes_id;
                visao.pes_nome = pessoa.pes_nome;
                visao.pes_ativa = pessoa.pes_ativo;
                visao.pes_dataalteracao = pessoa.pes_dataalteracao;
                visao.pes_datainclusao = pessoa.pes_datainclusao;

                //Ocupacoes
                PessoaOcupacaoRepository repOcupacoes = new PessoaOcupacaoRepository(new MelbeTroContext());
                // pessoaFisica here is the DTO read by the SQL query, and its pef_id keys the
                // occupations and nationalities.
                IQueryable<PessoaOcupacao> ocupacoes = repOcupacoes.Consultar(o => o.pef_id == pessoaFisica.pef_id);
                CboRepository repCbo = new CboRepository(new MelbeTroContext());
                foreach (PessoaOcupacao ocupacao in ocupacoes)
                {
                    PessoaOcupacaoDTO p = new PessoaOcupacaoDTO();
                    p.pef_id = ocupacao.pef_id;
                    p.poc_id = ocupacao.poc_id;
                    p.poc_principal = ocupacao.poc_principal;
                    p.cbo_id = ocupacao.cbo_id;
                    Cbo cbo = repCbo.BuscarPorId(ocupacao.cbo_id);
                    p.cbo_descricao = cbo.cbo_descricao;
                    visao.Ocupacoes.Add(p);
                }

                //Nacionalidades
                PessoaNacionalidadeRepository repNacionalidades = new PessoaNacionalidadeRepository(new MelbeTroContext());
                IQueryable<PessoaNacionalidade> nacionalidades = repNacionalidades.Consultar(n => n.pef_id == pessoaFisica.pef_id);
                PaisRepository repPais = new PaisRepository(new MelbeTroContext());
                foreach (PessoaNacionalidade nacionalidade in nacionalidades)
                {
                    PessoaNacionalidadeDTO n = new PessoaNacionalidadeDTO();
                    n.pef_id = nacionalidade.pef_id;
                    n.pen_dataentradapais = nacionalidade.pen_dataentradapais;
                    n.pen_id = nacionalidade.pen_id;
                    n.pen_naturalizadobrasil = nacionalidade.pen_naturalizadobrasil;
                    n.pen_observacao = nacionalidade.pen_observacao;
                    n.pse_id = nacionalidade.pse_id;
                    Pais pais = repPais.BuscarPorId(nacionalidade.pse_id);
                    n.pse_nome = pais.pse_nome;

                    visao.Nacionalidades.Add(n);
                }

                //Telefones
                PessoaTelefoneRepository repTelefones = new PessoaTelefoneRepository(new MelbeTroContext());
                // Phones are enumerated straight from the query, with one type lookup per phone
                // through another context.
                IQueryable<PessoaTelefone> telefones = repTelefones.Consultar(t => t.pes_id == codigoPessoa);
                TipoTelefoneRepository repTipoTelefone = new TipoTelefoneRepository(new MelbeTroContext());
                foreach (PessoaTelefone telefone in telefones)
                {
                    PessoaTelefoneDTO p = new PessoaTelefoneDTO();
                    p.psc_ativo = telefone.psc_ativo;
                    p.psc_id = telefone.psc_id;
                    p.psc_numero = telefone.psc_numero;
                    p.psc_observacao = telefone.psc_observacao;
                    p.psc_principal = telefone.psc_principal;
                    p.psc_ramal = telefone.psc_ramal;
                    p.tpt_id = telefone.tpt_id;
                    TipoTelefone tpTelefone = repTipoTelefone.BuscarPorId(telefone.tpt_id);
                    p.tpt_descricao = tpTelefone.tpt_descricao;
                    p.tpt_icone = tpTelefone.tpt_icone;
                    visao.Telefones.Add(p);
                }

                //Emails
                PessoaEmailRepository repEmails = new PessoaEmailRepository(new MelbeTroContext());
                foreach (PessoaEmail email in repEmails.Consultar(e => e.pes_id == codigoPessoa))
                {
                    PessoaEmailDTO p = new PessoaEmailDTO();
                    p.pem_ativo = email.pem_ativo;
                    p.pem_email = email.pem_email.Endereco;
                    p.pem_emailprincipal = email.pem_emailprincipal;
                    p.pem_enviarboleto = email.pem_enviarboleto;
                    p.pem_enviarcartacobranca = email.pem_enviarcobranca;
                    p.pem_enviarnfe = email.pem_enviarnfe;
                    p.pem_enviarpromocao = email.pem_enviarpromocao;
                    p.pem_enviarvencparcela = email.pem_enviarvencparcela;
                    p.pem_id = email.pem_id;
                    visao.Emails.Add(p);
                }

                //Enderecos
                PessoaEnderecoRepository repEnderecos = new PessoaEnderecoRepository(new MelbeTroContext());
                IQueryable<PessoaEndereco> enderecos = repEnderecos.Consultar(n => n.pes_id == codigoPessoa);
                TipoEnderecoRepository repTipoEndereco = new TipoEnderecoRepository(new MelbeTroContext());
                LogradouroCidadeRepository repLogradouroCidade = new LogradouroCidadeRepository(new MelbeTroContext());
                LogradouroRepository repLogradouro = new LogradouroRepository(new MelbeTroContext());
                CepRepository repCep = new CepRepository(new MelbeTroContext());
                BairroRepository repBairro = new BairroRepository(new MelbeTroContext());
                CidadeRepository repCidade = new CidadeRepository(new MelbeTroContext());
                EstadoRepository repEstado = new EstadoRepository(new MelbeTroContext());
                PaisRepository repPaisD = new PaisRepository(new MelbeTroContext());
                PessoaFisicaInscEstadualRepository repPessoaFisicaInscEstadual = new PessoaFisicaInscEstadualRepository(new MelbeTroContext());

                // Ordering descending by the boolean puts the principal address first.
                foreach (var endereco in enderecos.OrderByDescending(p => p.pee_enderecoprincipal))
                {
                    PessoaEnderecoDTO p = new PessoaEnderecoDTO();
                    p.lcd_id = endereco.lcd_id;
                    p.pee_ativo = endereco.pee_ativo;
                    p.pee_complemento = endereco.pee_complemento;
                    p.pee_enderecoprincipal = endereco.pee_enderecoprincipal;
                    p.pee_id = endereco.pee_id;
                    p.pee_latitude = endereco.pee_latitude;
                    p.pee_localreferencia = endereco.pee_localreferencia;
                    p.pee_longitude = endereco.pee_longitude;
                    p.pee_numero = endereco.pee_numero;
                    p.tpe_id = endereco.tpe_id;
                    TipoEndereco tpEndereco = repTipoEndereco.BuscarPorId(endereco.tpe_id);
                    p.tpe_descricao = tpEndereco.tpe_descricao;
                    p.tpe_icone = tpEndereco.tpe_icone;
                    LogradouroCidade logradouroCidade = repLogradouroCidade.BuscarPorId(endereco.lcd_id);
                    Logradouro logradouro = repLogradouro.BuscarPorId(logradouroCidade.log_id);
                    p.log_id = logradouro.log_id;
                    p.log_logradouro = logradouro.log_logradouro;

                    p.bai_id = logradouroCidade.bai_id;

                    if (logradouroCidade.cep_id != null)
                    {
                        Cep cep = repCep.BuscarPorId((long)logradouroCidade.cep_id);
                        p.cep_cep = cep.cep_cep.CodigoCep;
                        Cidade cidade = repCidade.BuscarPorId(cep.cid_id);
                        p.cid_id = cidade.cid_id;
                        p.cid_nome = cidade.cid_descricao;
                        Estado estado = repEstado.BuscarPorId(cidade.est_id);
                        p.est_sigla = estado.est_sigla;
                        p.cep = cep.cep_cep.CodigoCep;
                    }
                    else if (logradouroCidade.cid_id != null)
                    {
                        p.cid_id = logradouroCidade.cid_id;
                        Cidade cidade = repCidade.BuscarPorId((int)p.cid_id);
                        p.cid_nome = cidade.cid_descricao;
                        Estado estado = repEstado.BuscarPorId(cidade.est_id);
                        p.est_sigla = estado.est_sigla;
                        p.est_nome = estado.est_descricao;
                        Pais pais = repPaisD.BuscarPorId(estado.pse_id);
                        p.pse_id = estado.pse_id;
                        p.pse_nome = pais.pse_nome;
                        p.pse_codigobacen = pais.pse_codigobacen;
                    }
                    if (logradouroCidade.bai_id != null)
                    {
                        Bairro bairro = repBairro.BuscarPorId((int)logradouroCidade.bai_id);
                        p.bai_nome = bairro.bai_nome;
                        // Here the neighbourhood name also goes into the bairro field, which
                        // ListarVendedorCodigo leaves unset.
                        p.bairro = bairro.bai_nome;
                    }

                    PessoaFisicaInscEstadual inscEstadual = repPessoaFisicaInscEstadual.Buscar(ie => ie.pee_id == endereco.pee_id);

                    if (inscEstadual != null)
                    {
                        p.pie_inscricaoestadual = inscEstadual.pie_inscricaoestadual.NumeroInscricaoEstadual;
                        p.pie_ativa = inscEstadual.pie_ativo;
                    }

                    visao.Enderecos.Add(p);
                }

                //Outros contatos
                PessoaOutroContatoRepository repOutrosContatos = new PessoaOutroContatoRepository(new MelbeTroContext());
                IQueryable<PessoaOutroContato> outrosContatos = repOutrosContatos.Consultar(o => o.pes_id == codigoPessoa);
                TipoOutroContatoRepository repTipoOutroContato = new TipoOutroContatoRepository(new MelbeTroContext());
                foreach (PessoaOutroContato outroContato in outrosContatos)
                {
                    PessoaOutroContatoDTO p = new PessoaOutroContatoDTO();
                    p.out_ativo = outroContato.out_ativo;
                    p.out_descricao = outroContato.out_descricao;
                    p.out_id = outroContato.out_id;
                    p.toc_id = outroContato.toc_id;
                    TipoOutroContato tpOutroContato = repTipoOutroContato.BuscarPorId(outroContato.toc_id);
                    p.toc_descricao = tpOutroContato.toc_descricao;
                    p.toc_iconecor = tpOutroContato.toc_iconecor;
                    p.toc_icone = tpOutroContato.toc_icone;
                    visao.outrosContatos.Add(p);
                }
            }

            // Returns an empty DTO when the CPF matched no person of the company.
            return visao;
        }

        /// <summary>
        /// A lighter listing that returns every Vendedor column plus the person's name, filtered by
        /// name only. It uses the same ordering and paging rules as Listar.
        /// </summary>
        public IQueryable<VendedorResumidoDTO> ListarVendedor(int codigoEmpresa, long codigoLocal, string filtro = null, string ordem = null, int? pagina = null, int? nroRegistros = null)
        {
            List<object> obj = new List<object>();

            obj.Add(codigoEmpresa);
            obj.Add(codigoLocal);

            RepositoryBase<VendedorResumidoDTO> repBase = new RepositoryBase<VendedorResumidoDTO>(new MelbeTroContext());
            string sql = @"select distinct Vendedor.*, Pessoa.pes_nome 
                           from Vendedor 
                           inner join Pessoa on (Vendedor.pes_id = Pessoa.pes_id)
                           where Pessoa.emp_id = {0} and Vendedor.loc_id = {1}";

            if (!string.IsNullOrEmpty(filtro))
            {
                // The filter becomes {2} and is matched anywhere in the name, ignoring case.
                // Example: ana matches names containing Ana, ANA or ana.
                obj.Add("%" + filtro + "%");
                sql += " and pessoa.pes_nome ilike {2}";
            }

            if (!string.IsNullOrEmpty(ordem) && OrdemValida(ordem))
            {
                sql += " ORDER BY " + ordem.Substring(1, ordem.Length - 1) + " " + (ordem[0] == '-' ? "DESC" : "ASC");

                // Example: pagina 1 with nroRegistros 10 gives OFFSET 0 ROWS FETCH NEXT 10 ROWS
                // ONLY.
                if (pagina != null && nroRegistros != null)
                    sql += " OFFSET " + (((pagina - 1) * nroRegistros)).ToString() + " ROWS FETCH NEXT " + nroRegistros + " ROWS ONLY";
            }

            return repBase.ComandoSql(sql, obj);
        }

        /// <summary>
        /// data_sincro is compared strictly, so rows stamped exactly at dataSincro are not sent
        /// again. Pages are ordered by VEN_ID ascending, which keeps them stable between calls.
        /// </summary>
        public override RetornoSincroDTO DownloadDados(int codigoEmpresa, long codigoLocal, DateTime? dataSincro = null, int pagina = 0, int nroRegistros = 0)
        {
            // Rows map to VendedorPdvDTO, with the person's name returned under the alias
            // ven_nome.
            RepositoryBase<VendedorPdvDTO> repBase = new RepositoryBase<VendedorPdvDTO>(new MelbeTroContext());
            List<object> obj = new List<object>();
            obj.Add(codigoLocal);

            string sql;
            sql = @"SELECT Vendedor.ven_id, Vendedor.loc_id, Pessoa.pes_nome as ven_nome, Vendedor.ven_externo, Vendedor.ven_consideradesconto, Vendedor.ven_maximodesconto, Vendedor.ven_ativo, Vendedor.usu_id FROM Vendedor INNER JOIN Pessoa ON (Pessoa.pes_id = Vendedor.pes_id) WHERE Vendedor.loc_id = {0}";

            // Without dataSincro every salesperson of the local is eligible, active or not,
            // subject only to paging.
            if (dataSincro != null)
            {
                obj.Add(dataSincro);
                sql += " AND Vendedor.data_sincro > {1}";
            }

            // pagina and nroRegistros are handed to ComandoSqlPaginacao, whose result provides
            // both the page rows and the total.
            var result = repBase.ComandoSqlPaginacao(sql, obj, pagina, nroRegistros, "+VEN_ID");

            return new RetornoSincroDTO() { dados = result.dados, total = result.total };
        }

        /// <summary>
        /// Same as ListarVendedor, except the base query keeps only salespeople with ven_ativo
        /// true.
        /// </summary>
        public IQueryable<VendedorResumidoDTO> ListarVendedoresAtivos(int codigoEmpresa, long codigoLocal, string filtro = null, string ordem = null, int? pagina = null, int? nroRegistros = null)
        {
            List<object> obj = new List<object>();

            obj.Add(codigoEmpresa);
            obj.Add(codigoLocal);

            RepositoryBase<VendedorResumidoDTO> repBase = new RepositoryBase<VendedorResumidoDTO>(new MelbeTroContext());
            string sql = @"select distinct Vendedor.*, Pessoa.pes_nome 
                           from Vendedor 
                           inner join Pessoa on (Vendedor.pes_id = Pessoa.pes_id)
                           where Pessoa.emp_id = {0} and Vendedor.loc_id = {1} and Vendedor.ven_ativo = true";

            if (!string.IsNullOrEmpty(filtro))
            {
                obj.Add("%" + filtro + "%");
                sql += " and pessoa.pes_nome ilike {2}";
            }

            if (!string.IsNullOrEmpty(ordem) && OrdemValida(ordem))
            {
                sql += " ORDER BY " + ordem.Substring(1, ordem.Length - 1) + " " + (ordem[0] == '-' ? "DESC" : "ASC");

                if (pagina != null && nroRegistros != null)
                    sql += " OFFSET " + (((pagina - 1) * nroRegistros)).ToString() + " ROWS FETCH NEXT " + nroRegistros + " ROWS ONLY";
            }

            return repBase.ComandoSql(sql, obj);
        }

        /// <summary>
        /// Users of the local that are already linked to another salesperson of the local are
        /// removed. The user of codigoVendedor stays available, so editing can keep the current
        /// choice. With a null codigoVendedor, every linked user is removed.
        /// </summary>
        public IQueryable<Usuario> ListarUsuariosNaoVinculadosVendedor(long codigoLocal, long? codigoVendedor = null)
        {
            // The local is loaded with its Usuarios, so the candidate list starts from users who
            // have access to this local.
            LocalRepository repLocal = new LocalRepository(new MelbeTroContext());
            Local local = repLocal.Buscar(l => l.loc_id == codigoLocal);
            repLocal.carregarDadosRelacionados(local, "Usuarios");

            VendedorRepository repVendedor = new VendedorRepository(new MelbeTroContext());
            // Every salesperson of the local, active or inactive, counts as holding its user.
            IQueryable<Vendedor> consultaVendedores = repVendedor.Consultar(v => v.loc_id == codigoLocal);


            List<Usuario> usuariosDispVendedor = local.Usuarios.ToList();

            foreach (Vendedor vendedor in consultaVendedores)
            {
                if (vendedor.usu_id != null)
                {
                    // Example: the local has users 1, 2 and 3, salesperson A holds user 2 and B
                    // holds user 3. For codigoVendedor A the result is users 1 and 2.
                    Usuario usuarioJaSelecionado = usuariosDispVendedor.Where(u => u.usu_id == vendedor.usu_id).FirstOrDefault();
                    if (usuarioJaSelecionado != null)
                    {
                        if (vendedor.ven_id != codigoVendedor)
                        {
                            usuariosDispVendedor.Remove(usuarioJaSelecionado);
                        }
                    }
                }
            }


            // The list lives in memory, so AsQueryable only wraps it and runs no further query.
            return usuariosDispVendedor.AsQueryable();
        }

        /// <summary>
        /// Looks up the salesperson of the local linked to usuarioId, returning the FirstOrDefault
        /// of the query.
        /// </summary>
        public VendedorUsuarioDTO RetornaVendedorUsuarioLogado(long codigoLocal, long usuarioId)
        {
            List<object> obj = new List<object>();

            obj.Add(codigoLocal);
            obj.Add(usuarioId);

            RepositoryBase<VendedorUsuarioDTO> repBase = new RepositoryBase<VendedorUsuarioDTO>(new MelbeTroContext());
            string sql = @"Select *, Pessoa.pes_nome from Vendedor
                           Inner Join Pessoa on(Pessoa.pes_id = Vendedor.Pes_id)
                           Where Vendedor.loc_id = {0} and Vendedor.usu_id = {1}";

            // If several salespeople of the local share this user, only the first row returned is
            // used.
            return repBase.ComandoSql(sql, obj).FirstOrDefault();
        }


        public string ListarVendasPorVendedor(long codigoLocal, DateTime? dataInicial = null, DateTime? dataFinal = null, long? idVendedor = null)
        {
            List<object> obj = new List<object>();
            // Placeholder order is {0} the local, {1} the start date and {2} the end date,
            // matching the Add calls below.
            obj.Add(codigoLocal);

            // A missing start date defaults to the start of year 1 and a missing end date to the last
            // day. Both dates are compared against the date part of ntf_dataemissao, inclusive.
            if (dataInicial == null) dataInicial = new DateTime().ToLocalTime();
            obj.Add(dataInicial);

            if (dataFinal == null) dataFinal = DateTime.MaxValue;
            obj.Add(dataFinal);

            // Rows are grouped by pes_nome. Invoices with no salesperson fall into one group with
            // a null name, and salespeople who share a name are summed together. Example: invoices
            // of 100 and 50 give quantidadeVendas 2 and ticketMedio 75.
            RepositoryBase<VendedorVendasDTO> repBase = new RepositoryBase<VendedorVendasDTO>(new MelbeTroContext());
            string sql;

            // The CTE produces one row per invoice. Sales totals come from a correlated subquery
            // so that several payment rows of one invoice do not multiply them, while the cash and
            // credit sums add each payment row.
            sql = @"with vendedorVendaLiquida as ( select NotaFiscal.ntf_id, NotaFiscal.loc_id, NotaFiscal.ven_id, Pessoa.pes_nome,
                                coalesce((select sum(F_ValorTotalNota(nf.ntf_id)) from NotaFiscal as nf
                                where NotaFiscal.ntf_id = nf.ntf_id and nf.ntf_tiponota = 0
                                and NotaFiscal.ntf_status = 1
                                and cast(nf.ntf_dataemissao as date) between {1} AND {2}),0) as totalVendas,
                                count(distinct NotaFiscal.ntf_id) as quantidadeVendas ,
                               
                                coalesce((select sum(F_ValorTotalNota(nf.ntf_id)) from NotaFiscal as nf
                                where NotaFiscal.ntf_id = nf.ntf_id and nf.ntf_tiponota = 4
                                and NotaFiscal.ntf_status = 1
                                and cast(nf.ntf_dataemissao as date) between {1} AND {2}),0) as totalDevolucao
                                
                                , sum(case when ( FormaPagamento.fpg_tipoavistaaprazo = 0 AND FormaPagamento.fpg_tipopagamento in (1,2) ) then (coalesce(nfp_valor, 0)) else 0 end ) as totalAVista
                                , sum(case when ( FormaPagamento.fpg_tipoavistaaprazo = 1) then (coalesce(nfp_valor, 0)) else 0 end ) as totalAPrazo
                                from notafiscal

                                inner join NotaFiscalFormaPgto on (NotaFiscalFormaPgto.ntf_id = NotaFiscal.ntf_id)
                                left join FormaPagamento ON (FormaPagamento.fpg_id = NotaFiscalFormaPgto.fpg_id)
                                left join Vendedor on(NotaFiscal.ven_id = Vendedor.ven_id)
                                left join Pessoa on(Pessoa.pes_id = Vendedor.pes_id)
                                where NotaFiscal.loc_id = {0}
                                and NotaFiscal.ntf_tipooperacao = 1 and NotaFiscal.ntf_tiponota = 0
                                and NotaFiscal.ntf_status = 1 and NotaFiscal.ntf_finalidade = 1
                                and cast(NotaFiscal.ntf_dataemissao as date) between {1} AND {2}
                                
                                group by NotaFiscal.ntf_id ,NotaFiscal.loc_id, NotaFiscal.ven_id, Pessoa.pes_nome, NotaFiscal.ntf_status 
                                )
                                select pes_nome, (sum(totalVendas) - sum(totalDevolucao)) as valorVendaLiquida,
	                                sum(quantidadeVendas) as quantidadeVendas, sum(totalAVista) as totalAVista, sum(totalAPrazo) as totalAPrazo, 
                                (sum(totalVendas) / sum(quantidadeVendas) ) as ticketMedio
                                from vendedorVendaLiquida
                                group by pes_nome";

            // The rows are returned as a JSON string, not as objects.
            return JsonConvert.SerializeObject(repBase.ComandoSql(sql, obj));
        }

        /// <summary>
        /// Counts salespeople matching the same company, local, text filter and extra filters as
        /// Listar, without ordering or paging, so callers can work out how many pages there are.
        /// </summary>
        public int TotalRegistros(int codigoEmpresa, long codigoLocal, string filtro = null, string filtroAdicional = null)
        {
            RepositoryBase<NroRegistrosDTO> repBase = new RepositoryBase<NroRegistrosDTO>(new MelbeTroContext());

            List<object> obj = new List<object>();

            obj.Add(codigoEmpresa);
            obj.Add(codigoLocal);

            // These joins and WHERE must stay in step with the query in Listar, or the total no
            // longer matches the listed pages.
            string query = @"select count(vendedor.ven_id) as TotalRegistros
                           from vendedor
                           inner join pessoa on(pessoa.pes_id = vendedor.pes_id)
                          left join PessoaFisica on(PessoaFisica.pes_id = Vendedor.pes_id)
                          left join EstadoCivil on(PessoaFisica.ecv_id = Estadocivil.ecv_id)
                          left join PessoaTelefone on(PessoaTelefone.pes_id = Vendedor.pes_id and PessoaTelefone.psc_principal = true)
                          left join PessoaEmail on(PessoaEmail.pes_id = Vendedor.pes_id and PessoaEmail.pem_emailprincipal = true)
                          left join PessoaEndereco on(PessoaEndereco.pes_id = Vendedor.pes_id and PessoaEndereco.pee_enderecoprincipal = true)
                          left join LogradouroCidade on(LogradouroCidade.lcd_id = PessoaEndereco.lcd_id)
                          left join Bairro on(Bairro.bai_id = LogradouroCidade.bai_id)
                          left join Cep on(Cep.cep_id = LogradouroCidade.cep_id)
                          left join Cidade on(Cidade.cid_id = LogradouroCidade.cid_id)
                          left join Logradouro on(Logradouro.log_id = LogradouroCidade.log_id)
                          left join Estado on(Estado.est_id = Cidade.est_id)
                          left join Usuario on(Usuario.usu_id = Vendedor.usu_id)
                          where Pessoa.emp_id = {0} and Vendedor.loc_id = {1} ";

            if (!string.IsNullOrEmpty(filtro))
            {
                // As in Listar, {2} is the digit prefix and {3} the wrapped filter. Both are added
                // whenever a filter is given.
                obj.Add(!string.IsNullOrEmpty(TextoHelper.RetornaNumeros(filtro)) ? TextoHelper.RetornaNumeros(filtro) + "%" : "");
                obj.Add("%" + filtro + "%");
                // This builds the same filter as Listar, so that the count matches the rows Listar
                // returns for the same arguments.
                query += " and (pessoa.pes_nome ilike {3} or pessoafisica.pef_apelido ilike {3} or vendedor.ven_id = "
                    + Convert.ToInt64(TextoHelper.RetornaNumeros(filtro)).ToString();
                if (!string.IsNullOrEmpty(TextoHelper.RetornaNumeros(filtro)) && TextoHelper.RetornaNumeros(filtro).Length > 6)
                {
                    query += " or pessoafisica.pef_cpf ilike {2} or pessoafisica.pef_rg ilike {2}";
                }
                query += ")";
            }

            // Extra filters use the same builder as Listar, so both methods restrict the rows in
            // the same way.
            if (!string.IsNullOrEmpty(filtroAdicional))
            {
                FuncoesFiltrosAdicionaisAppService appFiltrosAdicionais = new FuncoesFiltrosAdicionaisAppService();
                query += appFiltrosAdicionais.MontarCondicaoFiltrosAdicionais(filtroAdicional);
            }

            // The count query always returns exactly one row, so First never finds it empty.
            return repBase.ComandoSql(query, obj).First().TotalRegistros;
        }
    }
}
