/*
 * Imports sellers from a spreadsheet passed as a comma-separated string whose second part is
 * Base64. All repositories share the context of one UnitOfWork. Each row resolves a person by
 * company and CPF. When none exists, it creates the person, personal data, address, email and
 * phone. It then adds a Vendedor for that person and the given local if the company has none.
 * Changes are committed once after all rows, and any exception rolls everything back and is
 * reported in the returned ValidacaoImportacaoDTO instead of being thrown.
 */
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Data.UoW;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Enuns;
using MelbeTro.Domain.ValueObjects;
using MelbeTro.Helpers;
using System;

namespace MelbeTro.Application
{
    public class ImportarDadosVendedor : ImportarDados
    {
        private MelbeTroContext _contexto;
        public ImportarDadosVendedor(MelbeTroContext contexto = null)
        {
            _contexto = contexto ?? new MelbeTroContext();
        }

        public override ValidacaoImportacaoDTO Importar(int empresa, long local, string dados)
        {
            using (UnitOfWork unit = new UnitOfWork())
            {
                // possuiErro starts false and is set only by an invalid CPF or by an exception
                // reaching the outer catch.
                ValidacaoImportacaoDTO validacao = new ValidacaoImportacaoDTO
                {
                    possuiErro = false
                };

                try
                {

                    PessoaRepository pessoaRepository = new PessoaRepository(unit.contexto);
                    PessoaFisicaRepository pessoaFisicaRepository = new PessoaFisicaRepository(unit.contexto);
                    PessoaEmailRepository pessoaEmailRepository = new PessoaEmailRepository(unit.contexto);
                    PessoaTelefoneRepository pessoaTelefoneRepository = new PessoaTelefoneRepository(unit.contexto);
                    PessoaEnderecoRepository pessoaEnderecoRepository = new PessoaEnderecoRepository(unit.contexto);
                    CepRepository cepRepository = new CepRepository(unit.contexto);
                    LogradouroCidadeRepository logradouroCidadeRepository = new LogradouroCidadeRepository(unit.contexto);
                    VendedorRepository vendedorRepository = new VendedorRepository(unit.contexto);

                    // Split(',')[1] expects a prefix before the comma, as in a data URL; input
                    // without a comma throws and lands in the outer catch.
                    var planilha = ExcelHelper.PlanilhaParaDataTable(Convert.FromBase64String(dados.Split(',')[1]));


                    foreach (System.Data.DataRow item in planilha.Rows)
                    {
                        var nome = item[1].ToString();
                        CPF cpf = new CPF("");
                        // An invalid CPF in column A is recorded in validacao and the row is
                        // skipped. Only the last such error survives, and linha is always 0.
                        try
                        {
                            cpf = new CPF(item[0].ToString());
                        }
                        catch (Exception e)
                        {
                            validacao.linha = 0;
                            validacao.campo = "A";
                            validacao.mensagem = e.Message;
                            validacao.possuiErro = true;
                            continue;
                        }
                        // Matching is by CPF number within the company, so an already registered
                        // CPF reuses that person and skips all the contact records below.
                        PessoaFisica pessoaFisica = pessoaFisicaRepository.Buscar(p => p.Pessoa.emp_id == empresa && p.pef_cpf.Numero == cpf.Numero);
                        Pessoa pessoa = null;
                        if (pessoaFisica == null)
                        {
                            FisicaJuridica fj = FisicaJuridica.Fisica;
                            // A new person gets the current time for both date arguments; its
                            // boolean flags are fixed here, not read from the sheet.
                            pessoa = new Pessoa(empresa, nome, fj, DateTime.Now, DateTime.Now, true, false, false, true, false, false, false, null, false, false, false);

                            pessoaRepository.Inserir(pessoa);
                            // Salvar runs before pessoa.pes_id is read for the dependent records.
                            pessoaRepository.Salvar();

                            DateTime? dataReciboFilipeta = null;
                            DateTime? dataAdmissao = null;
                            int? cliIdentificacaoCliente = null;
                            // Columns C, D, E and G fill the RG, its issuer, its state and the
                            // note; the filipeta amount is fixed at 0.
                            string cliRg = item[2].ToString();
                            string cliRg_OrgaoEmissor = item[3].ToString();
                            string cliRg_UF = item[4].ToString();
                            decimal? cliValorReferenteFilipeta = 0;
                            string cliObservacaoFilipeta = item[6].ToString();
                            int? cliCodigoRepasse = null;
                            // Column K: a blank cell leaves null, while text that fails to parse
                            // stores 0 because TryParse sets its output to 0, e.g. "12a" becomes
                            // 0.
                            if (!string.IsNullOrEmpty(item[10].ToString()))
                            {
                                int codigoRepasse;
                                int.TryParse(item[10].ToString(), out codigoRepasse);
                                cliCodigoRepasse = codigoRepasse;
                            }
                            string cliObservacao = null;
                            string cliIdentificacao = null;
                            string cliConjugue = null;

                            PessoaFisica pJuridica = new PessoaFisica(pessoa.pes_id, cliCodigoRepasse, dataReciboFilipeta, cliIdentificacaoCliente, DateTime.Now,
                                cliRg, cpf, cliRg_OrgaoEmissor, cliRg_UF, dataAdmissao, cliObservacaoFilipeta, cliObservacao, cliIdentificacao, cliConjugue, cliValorReferenteFilipeta, false);

                            pessoaFisicaRepository.Inserir(pJuridica);
                            pessoaFisicaRepository.Salvar();

                            // Column AI holds the address type as an integer; a blank cell falls
                            // back to type 2 (as in the other imports), while non-numeric text throws and rolls back the
                            // whole import.
                            int pjTipo = !string.IsNullOrEmpty(item[34].ToString()) ? Convert.ToInt32(item[34].ToString()) : 2;


                            string cep = item[31].ToString();
                            // The CEP from column AF is matched by exact text and must already be
                            // registered; with no match cepVo is null and reading cepVo.cep_id
                            // below throws, rolling back the whole import.
                            MelbeTro.Domain.Entities.Cep cepVo = cepRepository.Buscar(c => c.cep_cep.CodigoCep.Equals(cep));
                            var complemento = item[35].ToString();
                            var bairro = item[36].ToString();
                            var pjPadrao = true;
                            var pjMostrarEnderecoClienteVenda = true;
                            var uf = item[30].ToString();

                            LogradouroCidade lc = logradouroCidadeRepository.Buscar(l => l.cep_id == cepVo.cep_id);
                            // When the CEP has no street-city link yet, a street is created from
                            // column AC and linked to the CEP through LogradouroAppService and
                            // LogradouroCidadeAppService.
                            if (lc == null)
                            {
                                string numero = item[28].ToString();
                                
                                Logradouro lg = new LogradouroAppService().Incluir(numero);

                                lc = new LogradouroCidadeAppService().Incluir(cepVo.cep_id, lg.log_id, null, null);

                            }
                            //gerar logradouro

                            PessoaEndereco pessoaEndereco = new PessoaEndereco(pjTipo, pessoa.pes_id, lc.lcd_id, complemento, bairro, pjPadrao, pjMostrarEnderecoClienteVenda, uf, null /*identificao*/, null /*observacao*/);
                            // The address is marked as default and shown on sales; UF comes from
                            // column AE, complement from AJ and district from AK.
                            pessoaEnderecoRepository.Inserir(pessoaEndereco);
                            pessoaEnderecoRepository.Salvar();

                            Email email = new Email(item[16].ToString());
                            // Yes/no columns R to W count as true only for "SIM" in any letter
                            // case; blank or any other text gives false, e.g. "sim" is true and
                            // "Não" is false.
                            bool ped_principal = !string.IsNullOrEmpty(item[17].ToString()) ? (item[17].ToString().ToString().ToUpper().Equals("SIM") ? true : false) : false;
                            bool ped_envioExterno = !string.IsNullOrEmpty(item[18].ToString()) ? (item[18].ToString().ToString().ToUpper().Equals("SIM") ? true : false) : false;
                            bool ped_alertaContasPagarReceber = !string.IsNullOrEmpty(item[19].ToString()) ? (item[19].ToString().ToString().ToUpper().Equals("SIM") ? true : false) : false;
                            bool ped_aniversario = !string.IsNullOrEmpty(item[20].ToString()) ? (item[20].ToString().ToString().ToUpper().Equals("SIM") ? true : false) : false;
                            bool ped_maladireta = !string.IsNullOrEmpty(item[21].ToString()) ? (item[21].ToString().ToString().ToUpper().Equals("SIM") ? true : false) : false;
                            bool ped_correspondente = !string.IsNullOrEmpty(item[22].ToString()) ? (item[22].ToString().ToString().ToUpper().Equals("SIM") ? true : false) : false;
                            bool ped_concorre = true;

                            PessoaEmail pessoaEmail = new PessoaEmail(pessoa.pes_id, email, ped_principal, ped_envioExterno, ped_alertaContasPagarReceber, ped_aniversario, ped_maladireta, ped_correspondente,
                                ped_concorre);

                            pessoaEmailRepository.Inserir(pessoaEmail);
                            pessoaEmailRepository.Salvar();

                            // Same fallback rule as the address type: blank means type 2,
                            // non-numeric text throws.
                            int docTipo = !string.IsNullOrEmpty(item[26].ToString()) ? Convert.ToInt32(item[26].ToString()) : 2;
                            // Blank DDI, DDD and number cells (X, Y, AB) are stored as null rather
                            // than empty strings, and the phone is always marked as default.
                            var ddi = !string.IsNullOrEmpty(item[23].ToString()) ? item[23].ToString() : null;
                            var ddd = !string.IsNullOrEmpty(item[24].ToString()) ? item[24].ToString() : null;
                            bool wht = !string.IsNullOrEmpty(item[25].ToString()) ? (item[25].ToString().ToString().ToUpper().Equals("SIM") ? true : false) : false;
                            var numeroTelefone = !string.IsNullOrEmpty(item[27].ToString()) ? item[27].ToString() : null;
                            var telPadrao = true;
                            PessoaTelefone pessoaTelefone = new PessoaTelefone(pessoa.pes_id, docTipo, ddi, ddd, wht, numeroTelefone, telPadrao);

                            pessoaTelefoneRepository.Inserir(pessoaTelefone);
                            pessoaTelefoneRepository.Salvar();
                        }
                        else
                        {
                            // The existing person is loaded so the seller check below can use its
                            // id.
                            pessoa = pessoaRepository.BuscarPorId(pessoaFisica.pes_id);
                        }

                        // A seller already present for this person in the company leaves the row
                        // unchanged, so importing the same sheet again adds no second seller.
                        Vendedor vendedor = vendedorRepository.Buscar(cli =>
                            cli.Pessoa.emp_id == empresa && cli.pes_id == pessoa.pes_id);
                        if (vendedor == null)
                        {
                            long? mov_entradacaixa = null;
                            // Flags in columns O and P follow the same "SIM" rule as the email
                            // flags.
                            var nfr_correcao = !string.IsNullOrEmpty(item[14].ToString()) ? (item[14].ToString().ToUpper().Equals("SIM") ? true : false) : false;
                            var nfr_entrada = !string.IsNullOrEmpty(item[15].ToString()) ? (item[15].ToString().ToString().ToUpper().Equals("SIM") ? true : false) : false;
                            decimal nfr_filtro1 = 0;
                            if (!string.IsNullOrEmpty(item[11].ToString()))
                            {
                                // Blank or unparsable amounts stay 0.
                                decimal.TryParse(item[11].ToString(), System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out nfr_filtro1);
                            }
                            decimal nfr_filtro2 = 0;
                            if (!string.IsNullOrEmpty(item[12].ToString()))
                            {
                                decimal.TryParse(item[12].ToString(), System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out nfr_filtro2);
                            }
                            decimal nfr_perBuscaFiscal = 0;
                            if (!string.IsNullOrEmpty(item[13].ToString()))
                            {
                                decimal.TryParse(item[13].ToString(), System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out nfr_perBuscaFiscal);
                            }
                            var nfr_ridicularControle = true;
                            var nfr_observacao = (string)null;

                            // The seller is tied to the local passed in, with no cash entry
                            // movement and no observation.
                            Vendedor v = new Vendedor(pessoa.pes_id, local, mov_entradacaixa, nfr_correcao, nfr_filtro1, nfr_filtro2, nfr_entrada, nfr_perBuscaFiscal, nfr_ridicularControle, nfr_observacao, null);
                            vendedorRepository.Inserir(v);
                            vendedorRepository.Salvar();
                        }
                    }

                    // Commit also runs when invalid-CPF rows were skipped, so the returned DTO can
                    // report possuiErro true even though the other rows were saved.
                    unit.Commit();

                    return validacao;
                }
                catch (Exception e)
                {
                    // Rollback undoes every row of this call; the exception message overwrites any
                    // earlier CPF message, while campo and linha keep their earlier values.
                    unit.Rollback();
                    validacao.mensagem = e.Message;
                    validacao.possuiErro = true;
                    return validacao;
                }
            }
        }

        public override bool TipoEntidade(string entidade)
        {
            // The match ignores case, so "Vendedor" or "VENDEDOR" selects this importer.
            return entidade.ToLower() == "vendedor";
        }
    }
}
