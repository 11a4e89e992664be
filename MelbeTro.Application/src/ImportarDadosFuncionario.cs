/*
 * Imports employee rows from an uploaded spreadsheet into person, individual, address, phone,
 * email and employee records, all through one unit of work. Importar decodes the base64 text after
 * the first comma, turns it into a DataTable with ExcelHelper and walks the rows in order. For
 * each row it checks the CPF in the first column and reuses an individual already registered with
 * that CPF in the same empresa; otherwise it inserts the person and each related record, saving
 * each before the next. It then adds an employee record if the person has none, commits once at
 * the end, and reports any failure through a ValidacaoImportacaoDTO instead of throwing.
 */
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Data.UoW;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Enuns;
using MelbeTro.Helpers;
using MelbeTro.Domain.ValueObjects;
using System;
using System.Data;
using Cep = MelbeTro.Domain.Entities.Cep;

namespace MelbeTro.Application
{
    public class ImportarDadosFuncionario : ImportarDados
    {
        private MelbeTroContext _contexto;

        /// <summary>
        /// Uses the context passed in, or creates a new MelbeTroContext when the argument is
        /// omitted or null.
        /// </summary>
        public ImportarDadosFuncionario(MelbeTroContext contexto = null)
        {
            _contexto = contexto != null ?
                contexto : new MelbeTroContext();
        }

        /// <summary>
        /// Expects dados in the form "prefix,base64", with the spreadsheet bytes after the first
        /// comma. The result has possuiErro false on success; on failure it carries the message,
        /// and for CPF and CEP errors also the row and column letter.
        /// </summary>
        public override ValidacaoImportacaoDTO Importar(int empresa, long local, string dados)
        {
            using (UnitOfWork unit = new UnitOfWork())
            {
                ValidacaoImportacaoDTO erro = new ValidacaoImportacaoDTO();
                // Starts as no error; only the CPF and CEP checks set linha and campo, and
                // possuiErro true tells the outer catch to keep their message.
                erro.possuiErro = false;

                try
                {
                    // Every repository is built on unit.contexto, so each Salvar below works on
                    // the same context that the final Commit or Rollback handles.
                    PessoaRepository pesRepo = new PessoaRepository(unit.contexto);
                    PessoaFisicaRepository pfsRepo = new PessoaFisicaRepository(unit.contexto);
                    PessoaEnderecoRepository peeRepo = new PessoaEnderecoRepository(unit.contexto);
                    PessoaTelefoneRepository pptRepo = new PessoaTelefoneRepository(unit.contexto);
                    PessoaEmailRepository pemRepo = new PessoaEmailRepository(unit.contexto);
                    FuncionarioRepository funRepo = new FuncionarioRepository(unit.contexto);

                    #region Busca informações já existentes na base dados
                    CepRepository cepRepo = new CepRepository(unit.contexto);
                    LogradouroCidadeRepository lcdRepo = new LogradouroCidadeRepository(unit.contexto);
                    #endregion

                    // Takes the text after the first comma, e.g. "data:x;base64,QUJD" gives
                    // "QUJD"; if there is no comma the index fails and the outer catch reports the
                    // exception's message.
                    byte[] array =
                        Convert.FromBase64String(dados.Split(',')[1]);

                    var data = ExcelHelper.PlanilhaParaDataTable(array);

                    // Incremented before each row is read, so the first data row is reported as
                    // row 4.
                    int linha = 3;
                    foreach (DataRow item in data.Rows)
                    {
                        linha++;
                        Pessoa pessoa = null;
                        CPF cpf = new CPF("");

                        #region Validação de CPF
                        try
                        {
                            // Column 0 holds the CPF; if the CPF constructor rejects it, the row
                            // and column "A" are recorded and the exception goes on to the outer
                            // catch, which rolls back and keeps this message.
                            cpf = new CPF(item[0].ToString());
                        }
                        catch (Exception ex)
                        {
                            erro.campo = "A";
                            erro.linha = linha;
                            erro.mensagem = ex.Message;
                            erro.possuiErro = true;
                            throw ex;
                        }
                        #endregion

                        #region Obtém a Pessoa pelo CPF para verificar se já existe no banco de dados.
                        // Matches on empresa and CPF number, so the same CPF under another empresa
                        // is treated as a new person here.
                        PessoaFisica pef = pfsRepo.Buscar(p => 
                                p.Pessoa.emp_id == empresa &&
                                p.pef_cpf.Numero.Equals(cpf.Numero));

                        if (pef == null)
                        {
                            #region Campos necessários da tabela PESSOA
                            string nome = item[1].ToString();
                            bool ativo = true;
                            #endregion

                            // New person named from column 1, as a physical person, with the
                            // current time for both timestamps and a fixed set of flags.
                            pessoa = new Pessoa(
                                empresa,
                                nome,
                                FisicaJuridica.Fisica,
                                DateTime.Now,
                                DateTime.Now,
                                ativo,
                                false,
                                false,
                                false,
                                false,
                                true,
                                false
                                );

                            // Saved before pessoa.pes_id is read by every record built below.
                            pesRepo.Inserir(pessoa);
                            pesRepo.Salvar();
                            #region Campos Necessários da tabela PESSOAFISICA
                            int? pefIdUsuario = null;
                            DateTime? pefDataTransacao = DateTime.Now;
                            int? pesIdColaborador = null;
                            DateTime? pefDataTransacao1 = DateTime.Now;
                            // Column 2: empty gives null, "M" in any case gives "M", and any other
                            // non-empty text gives "F", e.g. "x" becomes "F".
                            string pefSexo = (!String.IsNullOrEmpty(item[2].ToString())) ?
                                    item[2].ToString().ToUpper().Equals("M") ? "M" : "F" :
                                    null;
                            string pefApelido = !String.IsNullOrEmpty(item[4].ToString()) ?
                                    item[4].ToString() :
                                    null;
                            string pefPai = !String.IsNullOrEmpty(item[5].ToString()) ?
                                    item[5].ToString() :
                                    null;
                            // Column 6 is parsed with the current culture; text that does not
                            // parse leaves the birth date null instead of failing the row.
                            DateTime? pefDataNascimento = DateTime.TryParse(item[6].ToString(), out DateTime dataNascimento) ?
                                    dataNascimento :
                                    (DateTime?)null;


                            string pefFoto = "";
                            string pefHistorico = !String.IsNullOrEmpty(item[7].ToString()) ?
                                 item[7].ToString() :
                                 null;

                            var pefConjuge = "";
                            var pefMae = "";
                            // These fields take fixed defaults: empty photo, spouse and mother,
                            // zero children and children not studying.
                            decimal? pefQtdeFilhos = new Decimal(0);
                            bool pefFilhosEstudam = false;

                            #endregion

                            PessoaFisica pessoaFisica = new PessoaFisica(
                                pessoa.pes_id,
                                pefIdUsuario,
                                pefDataNascimento,
                                pesIdColaborador,
                                pefDataTransacao1,
                                pefSexo,
                                cpf,
                                pefApelido,
                                pefPai,
                                pefDataTransacao,
                                pefHistorico,
                                pefFoto,
                                pefConjuge,
                                pefMae,
                                pefQtdeFilhos,
                                pefFilhosEstudam
                                );
                            pfsRepo.Inserir(pessoaFisica);
                            pfsRepo.Salvar();

                            #region Dados da PESSOAENDERECO
                            // Address type comes from column 22 and defaults to 2 when empty;
                            // non-numeric text makes Convert.ToInt32 throw, which fails the whole
                            // import with only the exception message.
                            int end = !String.IsNullOrEmpty(item[22].ToString()) ?
                                            Convert.ToInt32(item[22].ToString()) :
                                            2;
                            string pen = item[18].ToString();
                            string pcn = item[23].ToString();
                            bool receb = true;
                            bool pes_entrega = true;
                            string penCaracteristica = item[17].ToString();
                            string pen_cep = !String.IsNullOrEmpty(item[19].ToString()) ?
                                item[19].ToString() :
                                null;
                            #endregion

                            // The CEP from column 19 must already exist; a missing one records
                            // column "T" and the row and throws, so the outer catch rolls back and
                            // returns this message.
                            Cep cepVo = cepRepo.Buscar(c => c.cep_cep.CodigoCep.Equals(pen_cep));
                            if (cepVo == null)
                            {
                                erro.linha = linha;
                                erro.campo = "T";
                                erro.mensagem = "CEP não encontrado: " + pen_cep;
                                erro.possuiErro = true;
                                throw new Exception(erro.mensagem);
                            }

                            // When no street-city link exists for the CEP, a street is created
                            // from the city name in column 15 and linked to the CEP through the
                            // app services.
                            LogradouroCidade lcdVo = lcdRepo.Buscar(l => l.cep_id == cepVo.cep_id);

                            if (lcdVo == null)
                            {
                                #region Dados da cidade
                                string nomeCidade = item[15].ToString();
                                #endregion
                                LogradouroAppService lap = new LogradouroAppService();
                                Logradouro logradouro = lap.Incluir(nomeCidade);
                                LogradouroCidadeAppService lcdApp = new LogradouroCidadeAppService();
                                lcdVo = lcdApp.Incluir(cepVo.cep_id, logradouro.log_id, null, null);
                            }


                            PessoaEndereco pessoaEndereco = new PessoaEndereco(
                                end,
                                pessoa.pes_id,
                                lcdVo.lcd_id,
                                pen,
                                pcn,
                                receb,
                                pes_entrega,
                                penCaracteristica, null, null
                                );

                            peeRepo.Inserir(pessoaEndereco);
                            peeRepo.Salvar();
                            #region Dados da PESSOATELEFONE
                            // Phone type comes from column 27 and defaults to 2 when empty, with
                            // the same Convert.ToInt32 failure on non-numeric text.
                            int pendereco = !String.IsNullOrEmpty(item[27].ToString()) ?
                                Convert.ToInt32(item[27].ToString()) :
                                2;
                            string pddd1 = !String.IsNullOrEmpty(item[24].ToString()) ?
                                item[24].ToString() :
                                null;
                            string pnumero1 = !String.IsNullOrEmpty(item[25].ToString()) ?
                                item[25].ToString() :
                                null;
                            // Column 26 defaults to true when empty and is compared to "SIM" with
                            // case kept, so "sim" gives false, unlike the email flags below.
                            bool pralacaopapelf = !String.IsNullOrEmpty(item[26].ToString()) ?
                                item[26].ToString().Equals("SIM") ?
                                true :
                                false :
                                true;
                            string pptcaracteristica = item[28].ToString();
                            bool pcaptacaopapelt = true;
                            #endregion

                            PessoaTelefone pessoaTelefone = new PessoaTelefone(
                                pessoa.pes_id,
                                pendereco,
                                pddd1,
                                pnumero1,
                                pralacaopapelf,
                                pptcaracteristica,
                                pcaptacaopapelt
                                );
                            pptRepo.Inserir(pessoaTelefone);
                            pptRepo.Salvar();

                            #region Dados do E-mail
                            // Each flag in columns 30 to 36 is true only for "SIM" in any case,
                            // e.g. "sim" gives true; empty or other text gives false.
                            Email emailVo = new Email(item[29].ToString());
                            bool bolFinanceiro = !String.IsNullOrEmpty(item[30].ToString()) ?
                                item[30].ToString().ToUpper().Equals("SIM") ?
                                true :
                                false :
                                false;
                            bool pedConfNotaPed = !String.IsNullOrEmpty(item[31].ToString()) ?
                                item[31].ToString().ToUpper().Equals("SIM") ?
                                true :
                                false :
                                false;
                            bool pedTransportador = !String.IsNullOrEmpty(item[32].ToString()) ?
                                item[32].ToString().ToUpper().Equals("SIM") ?
                                true :
                                false :
                                false;
                            bool pedFatura = !String.IsNullOrEmpty(item[33].ToString()) ?
                                item[33].ToString().ToUpper().Equals("SIM") ?
                                true :
                                false :
                                false;
                            bool pedFormAva = !String.IsNullOrEmpty(item[34].ToString()) ?
                                item[34].ToString().ToUpper().Equals("SIM") ?
                                true :
                                false :
                                false;
                            bool pedDupNeg = !String.IsNullOrEmpty(item[35].ToString()) ?
                                item[35].ToString().ToUpper().Equals("SIM") ?
                                true :
                                false :
                                false;
                            bool pedFichaPag = !String.IsNullOrEmpty(item[36].ToString()) ?
                                item[36].ToString().ToUpper().Equals("SIM") ?
                                true :
                                false :
                                false;

                            // The flags are passed in an order different from the order of their
                            // columns, so each argument must stay matched to its variable and not
                            // its column.
                            PessoaEmail email = new PessoaEmail(
                                pessoa.pes_id,
                                emailVo,
                                pedDupNeg,
                                pedFichaPag,
                                pedTransportador,
                                pedFatura,
                                pedFormAva,
                                pedConfNotaPed,
                                bolFinanceiro
                                );

                            pemRepo.Inserir(email);
                            pemRepo.Salvar();

                            #endregion
                        }
                        else
                        {
                            // For an existing individual only the Pessoa is loaded; its name,
                            // address, phone and email are not updated from the row.
                            pessoa = pesRepo.BuscarPorId(pef.pes_id);
                        }
                        #endregion

                        #region Funcionario
                        // An employee is added only when the person has none in this empresa, so
                        // importing the same sheet again adds no duplicate employees.
                        if (funRepo.Buscar(f => f.Pessoa.emp_id == empresa && f.pes_id == pessoa.pes_id) == null)
                        {
                            // Admission and dismissal dates are not read from the sheet and are
                            // always stored as null.
                            DateTime? dataAdmissao = null;
                            DateTime? dataDemissao = null;

                            decimal? multa13 = null;
                            // Columns 9 and 10 use the invariant culture, so a dot is the decimal
                            // separator, e.g. "12.5" gives 12.5; empty or unparsable text leaves
                            // the value null.
                            if (decimal.TryParse(item[9].ToString(), System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out decimal valor))
                            {
                                multa13 = valor;
                            }

                            decimal? percentual = null;
                            if (decimal.TryParse(item[10].ToString(), System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out valor))
                            {
                                percentual = valor;
                            }

                            bool ativo = true;

                            int? idFuncao = null;
                            // Columns 11 and 12 are parsed with the current culture; anything that
                            // does not parse leaves the function and payment plan null.
                            if (int.TryParse(item[11].ToString(), out int id))
                            {
                                idFuncao = id;
                            }


                            long? planoPagamento = null;
                            if (long.TryParse(item[12].ToString(), out long plano))
                            {
                                planoPagamento = plano;
                            }

                            Funcionario funcionario = new Funcionario
                            (
                                pessoa.pes_id,
                                dataAdmissao,
                                dataDemissao,
                                multa13,
                                percentual,
                                ativo,
                                idFuncao,
                                planoPagamento
                            );
                            funRepo.Inserir(funcionario);
                            funRepo.Salvar();
                        }
                        #endregion

                    }
                    // Commits only after every row has been handled; a failure on any row leaves
                    // this line unreached and goes to the rollback.
                    unit.Commit();
                    return erro;
                }
                catch (Exception ex)
                {
                    // Rolls back the unit of work; if no check had already filled the error, only
                    // the exception message is reported, with no row or column.
                    unit.Rollback();
                    if (!erro.possuiErro)
                    {
                        erro.mensagem = ex.Message;
                        erro.possuiErro = true;
                    }
                    return erro;
                }
            }
        }
        public override bool TipoEntidade(string entidade)
        {
            // Matches "funcionario" in any letter case; a null entidade throws instead of
            // returning false.
            return entidade.ToLower() == "funcionario";
        }

    }
}
