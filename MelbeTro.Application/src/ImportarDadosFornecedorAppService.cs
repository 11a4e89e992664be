/*
 * Imports suppliers from a spreadsheet sent as base64 text. Each row creates or reuses a person
 * (an individual by CPF or a company by CNPJ, within the given company), adds phone, email and
 * address only for a newly created person, then adds a Fornecedor when that person has none. All
 * row work goes through repositories that share the unit of work's context, which is committed
 * after the last row or rolled back on the first exception. The first new supplier's code is read
 * from the database and later ones in the same sheet come from a running counter. Failures are
 * returned in a ValidacaoImportacaoDTO rather than thrown.
 */
using MelbeTro.Domain.DTO;
using System;
using System.Linq;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Domain.Entities;
using System.Web;
using MelbeTro.Data.UoW;
using MelbeTro.Data.Repositories;
using MelbeTro.Helpers;
using System.Data;
using MelbeTro.Data.Context;
using MelbeTro.Domain.ValueObjects;
using MelbeTro.Domain.Enuns;

namespace MelbeTro.Application
{
    /// <summary>
    /// Import handler that TipoEntidade matches to the "fornecedor" entity name.
    /// </summary>
    public class ImportarDadosFornecedorAppService : ImportarDados
    {
        /// <summary>
        /// Used only by GerarCodigoFornecedorEmpresa; the row inserts in Importar go through the
        /// unit of work's own context instead.
        /// </summary>
        private MelbeTroContext _contexto;

        public ImportarDadosFornecedorAppService(MelbeTroContext contexto = null)
        {
            // A null argument yields a fresh context, so the parameterless form works.
            _contexto = contexto != null ? contexto : new MelbeTroContext();
        }

        /// <summary>
        /// On success possuiErro stays false. When a CPF or CNPJ fails, the column, row and message
        /// are kept in retorno. Any other failure rolls back and returns with possuiErro set to
        /// true and the message kept in retorno.
        /// </summary>
        public override ValidacaoImportacaoDTO Importar(int empresa, long local, string dados)
        {
            using (var uow = new UnitOfWork())
            {
                var retorno = new ValidacaoImportacaoDTO();
                retorno.possuiErro = false;

                try {

                    var bdPessoaFisica = new PessoaFisicaRepository(uow.contexto);
                    var bdPessoaJuridica = new PessoaJuridicaRepository(uow.contexto);
                    var bdPessoa = new PessoaRepository(uow.contexto);
                    var bdPessoaEndereco = new PessoaEnderecoRepository(uow.contexto);
                    var bdPessoaTelefone = new PessoaTelefoneRepository(uow.contexto);
                    var bdPessoaEmail = new PessoaEmailRepository(uow.contexto);
                    var bdCep = new CepRepository(uow.contexto);
                    var bdLogradouroCidade = new LogradouroCidadeRepository(uow.contexto);
                    var bdFornecedor = new FornecedorRepository(uow.contexto);

                    // Everything before the first comma is dropped and the rest is base64-decoded
                    // into the workbook bytes, e.g. "prefix,AAAA" decodes "AAAA".
                    var dt = ExcelHelper.PlanilhaParaDataTable(Convert.FromBase64String(dados.Split(',')[1]));

                    // Incremented before each row is handled, so the first DataRow is reported as
                    // row 4 in error messages.
                    var linha = 3;
                    // Zero means no code has been generated yet in this call.
                    long proximoCodigoFornecedor = 0;
                    foreach (DataRow item in dt.Rows)
                    {
                        linha++;
                        var existeCadastro = false;
                        // Column 0 picks the path: 1 takes the CPF branch and any other number
                        // takes the CNPJ branch; non-numeric text throws and ends the import.
                        var tipoPessoa = int.Parse(item[0].ToString());
                        Pessoa pessoa = null;
                        if (tipoPessoa == 1)//1 pessoas fisicas 2 pessoa juridica
                        {
                            CPF cpf = new CPF("");
                            try
                            {
                                // A CPF that fails its own validation throws here and the catch
                                // records column B.
                                cpf = new CPF(item[1].ToString());
                            }
                            catch (Exception ex)
                            {
                                retorno.campo = "B";
                                retorno.linha = linha;
                                retorno.mensagem = ex.Message;
                                retorno.possuiErro = true;
                                // The rethrow reaches the outer catch, which rolls back and keeps
                                // this message because it is no longer empty.
                                throw ex;
                            }

                            // The lookup is limited to the given company, so the same CPF under
                            // another company still creates a new person.
                            var pessoaFisica = bdPessoaFisica.Buscar(p => p.Pessoa.emp_id == empresa && p.pef_cpf.Numero == cpf.Numero);

                            if (pessoaFisica == null) {
                                existeCadastro = false;
                                var nome = item[3].ToString();
                                // The Pessoa is saved first because the PessoaFisica, phone,
                                // email, address and supplier records below all take its pes_id.
                                pessoa = new Pessoa(empresa, nome, (FisicaJuridica)tipoPessoa, DateTime.Today, DateTime.Today, true, false, true, false, false, false, false, null, false, false, false);
                                bdPessoa.Inserir(pessoa);
                                bdPessoa.Salvar();

                                bool ehEstrangeiro = false;

                                // "SIM" in column 16, in any letter case, marks a foreigner; empty
                                // or other text leaves false.
                                if(!string.IsNullOrEmpty(item[16].ToString()))
                                    ehEstrangeiro = item[16].ToString().ToUpper().Equals("SIM") ? true : false;

                                int? sexo = null;
                                int? estadoCivil = null;

                                var local1 = item[8].ToString();

                                var fantasia = item[5].ToString();
                                var inscricaoMunicipal = item[7].ToString();
                                var complemento = item[10].ToString();
                                var idPessoa = pessoa.pes_id;
                                var idFilial = sexo;
                                DateTime? dataNascimento = null;
                                var idClienteTipo = estadoCivil;
                                DateTime? cliente = DateTime.Now;
                                var nomeFantasia = fantasia;
                                var numero = cpf;
                                var profissao = inscricaoMunicipal;
                                var ufrg = local1;
                                DateTime? validadeCarteiraCnh = null;
                                var estrangeiro = ehEstrangeiro;
                                decimal credito = 0;
                                // Columns 5, 7, 8 and 10 reach this constructor through the locals
                                // above, and the CPF value object is passed whole.
                                var fisica = new PessoaFisica(idPessoa, idFilial, dataNascimento, idClienteTipo, cliente, nomeFantasia, numero, profissao, ufrg, validadeCarteiraCnh, complemento, null, null, null, credito, estrangeiro);

                                bdPessoaFisica.Inserir(fisica);
                                bdPessoaFisica.Salvar();
                            }
                            else
                            {
                                // Reusing an existing person sets existeCadastro, which skips the
                                // phone, email and address inserts below.
                                pessoa = bdPessoa.BuscarPorId(pessoaFisica.pes_id);
                                existeCadastro = true;
                            }
                        }
                        else
                        {
                            CNPJ cnpj = new CNPJ("");
                            try
                            {
                                // Same pattern as the CPF branch, with column C reported on
                                // failure.
                                cnpj = new CNPJ(item[2].ToString());
                            }
                            catch (Exception ex)
                            {
                                retorno.linha = linha;
                                retorno.campo = "C";
                                retorno.mensagem = ex.Message;
                                retorno.possuiErro = true;
                                throw ex;
                            }

                            var pessoaJuridica = bdPessoaJuridica.Buscar(p => p.Pessoa.emp_id == empresa && p.pej_cnpj.Numero == cnpj.Numero);

                            if (pessoaJuridica == null) {
                                existeCadastro = false;
                                var nome = item[3].ToString();
                                pessoa = new Pessoa(empresa, nome, (FisicaJuridica)tipoPessoa, DateTime.Today, DateTime.Today, true, false, true, false, false, false, false, null, false, false, false);
                                bdPessoa.Inserir(pessoa);
                                bdPessoa.Salvar();

                                // Built from columns 15 and 42.
                                var inscricaoEstadual = new InscricaoEstadual(item[15].ToString(), item[42].ToString());

                                // Column 25 is read again below for the PessoaEmail.
                                Email email = new Email(item[25].ToString());

                                var fisica = new PessoaJuridica(pessoa.pes_id, null, cnpj, inscricaoEstadual, item[4].ToString(), item[14].ToString(), null, email, false, null, false);
                                bdPessoaJuridica.Inserir(fisica);
                                bdPessoaJuridica.Salvar();
                            }
                            else
                            {
                                pessoa = bdPessoa.BuscarPorId(pessoaJuridica.pes_id);
                                existeCadastro = true;
                            }
                        }

                        // Contact and address data are added only for a person created in this
                        // row, never for one found by CPF or CNPJ.
                        if (!existeCadastro)
                        {
                            // Column 35 sets the phone type and defaults to 2 when empty;
                            // non-numeric text throws.
                            var tipoDocumentoTelefone = !string.IsNullOrEmpty(item[35].ToString()) ? Convert.ToInt32(item[35].ToString()) : 2;
                            string prefixo = item[32].ToString();
                            string numero = item[33].ToString();
                            string observacao = item[36].ToString();
                            var telefone = new PessoaTelefone(pessoa.pes_id, tipoDocumentoTelefone, prefixo, numero, true, observacao, true, null);
                            bdPessoaTelefone.Inserir(telefone);
                            bdPessoaTelefone.Salvar();

                            var email = new Email(item[25].ToString());

                            // Each of these flags is true only for "SIM" in any letter case, false
                            // for other text, and falls back to a default when the cell is empty.
                            var enviarNfExecao = !string.IsNullOrEmpty(item[26].ToString()) ? item[26].ToString().ToUpper().Equals("SIM") ? true : false : false;
                            var enviarPedidoVendaAutorizado = !string.IsNullOrEmpty(item[27].ToString()) ? item[27].ToString().ToUpper().Equals("SIM") ? true : false : false;
                            var envioDetalheProducao = !string.IsNullOrEmpty(item[28].ToString()) ? item[28].ToString().ToUpper().Equals("SIM") ? true : false : false;
                            var gerarDocumentoEmail = !string.IsNullOrEmpty(item[29].ToString()) ? item[29].ToString().ToUpper().Equals("SIM") ? true : false : false;
                            var gerarDre = !string.IsNullOrEmpty(item[30].ToString()) ? item[30].ToString().ToUpper().Equals("SIM") ? true : false : false;
                            // Unlike the flags above, gerarDup and envioDadosBancarios default to
                            // true when their cells are empty.
                            var gerarDup = !string.IsNullOrEmpty(item[40].ToString()) ? item[40].ToString().ToUpper().Equals("SIM") ? true : false : true;
                            var envioDadosBancarios = !string.IsNullOrEmpty(item[31].ToString()) ? item[31].ToString().ToUpper().Equals("SIM") ? true : false : true;

                            var pessoaEmail = new PessoaEmail(pessoa.pes_id, email, enviarNfExecao, enviarPedidoVendaAutorizado, envioDetalheProducao, gerarDocumentoEmail, gerarDre, gerarDup, envioDadosBancarios);
                            bdPessoaEmail.Inserir(pessoaEmail);
                            bdPessoaEmail.Salvar();

                            var endNumeroCep = item[40].ToString();
                            // When no CEP matches, cepVo is null and the next lookup throws, which
                            // ends the import with an error return.
                            var cepVo = bdCep.Buscar(r => r.cep_cep.CodigoCep.Equals(endNumeroCep));

                            var logradouroCidade = bdLogradouroCidade.Buscar(r => r.Cep.cep_cep.CodigoCep == cepVo.cep_cep.CodigoCep);
                            // Column 35 also sets the address type, with the same default of 2 as
                            // the phone.
                            var tipoDocumentoEndereco = !string.IsNullOrEmpty(item[35].ToString()) ? Convert.ToInt32(item[35].ToString()) : 2;
                            string fone =  item[44].ToString();
                            string number = item[45].ToString();
                            string icms = item[39].ToString();
                            var pessoaEndereco = new PessoaEndereco(tipoDocumentoEndereco, pessoa.pes_id, logradouroCidade.lcd_id, fone, number, true, true, icms, null, null);
                            bdPessoaEndereco.Inserir(pessoaEndereco);
                            bdPessoaEndereco.Salvar();
                        }

                        // Runs for both new and reused persons, so a reused person without a
                        // supplier record still gets one.
                        var fornecedorCadastrado = bdFornecedor.Buscar(fo => fo.Pessoa.emp_id == empresa && fo.pes_id == pessoa.pes_id);

                        if (fornecedorCadastrado == null)
                        {
                            // Empty cells fall back to defaults: column 19 to 3, column 46 to 1;
                            // the 3 is later cast to RegimeTributarioFiscal.
                            var ipi = !string.IsNullOrEmpty(item[19].ToString()) ? Convert.ToInt32(item[19].ToString()) : 3;
                            var quantidadeVezesPreco = !string.IsNullOrEmpty(item[46].ToString()) ? Convert.ToInt32(item[46].ToString()) : 1;
                            decimal icmsSt = 0;

                            // An unparsable value leaves 0.
                            if (!string.IsNullOrEmpty(item[17].ToString())) 
                                decimal.TryParse(item[17].ToString(), System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out icmsSt);

                            // Column 20 is parsed the same way as column 17, e.g. "12.5" gives
                            // 12.5 because the invariant culture uses a point.
                            decimal percentualVerbaMercadologica = 0;

                            if (!string.IsNullOrEmpty(item[20].ToString()))
                                decimal.TryParse(item[20].ToString(), System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out percentualVerbaMercadologica);

                            // Column 21 defaults to 0; column 18 below also defaults to 0 before
                            // the cast to RegimeTributarioContabil.
                            var movimentaEstoque = !string.IsNullOrEmpty(item[21].ToString()) ? Convert.ToInt32(item[21].ToString()) : 0;
                            var ncm = !string.IsNullOrEmpty(item[23].ToString()) ? item[23].ToString() : null;
                            RegimeTributarioContabil? regimeTributarioContabil = (RegimeTributarioContabil)(!string.IsNullOrEmpty(item[18].ToString()) ? Convert.ToInt32(item[18].ToString()) : 0);
                            var observacaoNota = !string.IsNullOrEmpty(item[22].ToString()) ? item[22].ToString() : null; ;
                            string observacaoRequisicao = null;

                            // Read once from the database, then incremented per new supplier in
                            // this sheet.
                            var codigoFornecedorEmpresa = proximoCodigoFornecedor > 0 ? proximoCodigoFornecedor : GerarCodigoFornecedorEmpresa(empresa);
                            // E.g. a first read of 42 gives this supplier 42 and the next new
                            // supplier 43, without querying again.
                            proximoCodigoFornecedor = codigoFornecedorEmpresa + 1;

                            var fornecedor = new Fornecedor(pessoa.pes_id, quantidadeVezesPreco, codigoFornecedorEmpresa, icmsSt, regimeTributarioContabil, observacaoRequisicao, 
                                                            (RegimeTributarioFiscal?)ipi, percentualVerbaMercadologica, movimentaEstoque, observacaoNota, ncm, true, 
                                                            DateTime.Today, DateTime.Today);


                            bdFornecedor.Inserir(fornecedor);
                            bdFornecedor.Salvar();
                        }
                    }
                    // Reached only when every row got through without an exception.
                    uow.Commit();

                    return retorno;
                }

                catch(Exception ex) {
                    // Undoes the work of every row done so far in this call, not only the failing
                    // row.
                    uow.Rollback();
                    retorno.possuiErro = true;
                    // Keeps a message already set by the CPF or CNPJ handlers; otherwise uses the
                    // exception text.
                    if (string.IsNullOrEmpty(retorno.mensagem))
                        retorno.mensagem = ex.Message;
                    return retorno;
                }
            }
        }

        public override bool TipoEntidade(string entidade)
        {
            // True only for "fornecedor" in any letter case.
            return entidade.ToLower() == "fornecedor";
        }

        /// <summary>
        /// Takes the company's supplier with the highest for_codigo and adds one, e.g.
        /// for_codigo 41 gives 42. Returns 1 when the company has no supplier.
        /// </summary>
        private long GerarCodigoFornecedorEmpresa(int codigoEmpresa)
        {
            // Queries through _contexto and takes at most one row, the highest for_codigo for the
            // company; DefaultIfEmpty yields null when there are none, so LastOrDefault returns
            // that row or null.
            var codigoFornecedorEmpresa = new FornecedorRepository(_contexto)
                                        .ComandoSql("select Fornecedor.* from Fornecedor inner join Pessoa on (Pessoa.pes_id = Fornecedor.pes_id) where Pessoa.emp_id = " + codigoEmpresa + " Order by Fornecedor.for_codigo desc limit 1")
                                        .DefaultIfEmpty(null).LastOrDefault();

            if (codigoFornecedorEmpresa == null)
                return 1;
            else return codigoFornecedorEmpresa.for_codigo + 1;
        }
    }
}
