/*
 * Imports customers from a Base64 spreadsheet inside one unit of work whose context every
 * repository shares. For each row it creates or reuses a natural or legal person, keyed by CPF or
 * CNPJ within the company. For new persons only, it then adds a phone, an e-mail and an address
 * resolved through CEP, district and street lookups. Last, it adds a customer with a credit
 * analysis when the person has none in the company. A field error fills the returned
 * ValidacaoImportacaoDTO with the column letter, the message and the sheet line. Any exception
 * rolls the unit of work back.
 */
using Newtonsoft.Json;
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Enuns;
using MelbeTro.Domain.ValueObjects;
using MelbeTro.Helpers;
using System;
using System.Data;
using System.Linq;
using Cep = MelbeTro.Domain.Entities.Cep;

namespace MelbeTro.Application
{
    public class ImportarDadosCliente : ImportarDados
    {
        /// <summary>
        /// Used only by the customer-code query in GerarCodigoClienteEmpresa; Importar works on the
        /// unit of work's context instead.
        /// </summary>
        MelbeTroContext _contexto;
        
        /// <summary>
        /// A new MelbeTroContext is created when none is given, so a caller that needs the code
        /// query on its own context, as Importar does, must pass that context in.
        /// </summary>
        public ImportarDadosCliente(MelbeTroContext contexto = null)
        {
            _contexto = contexto != null ? contexto : new MelbeTroContext(); 
        }

        public override ValidacaoImportacaoDTO Importar(int empresa, long local, string dados)
        {
            // The unit of work is disposed when Importar returns, whether it committed or rolled
            // back.
            using (var _unitOfWork = new Data.UoW.UnitOfWork())
            {
                ValidacaoImportacaoDTO validacao = new ValidacaoImportacaoDTO();
                // possuiErro is set true only together with campo, mensagem and linha, just before
                // a field error is rethrown.
                validacao.possuiErro = false;
                try
                {
                    ClienteRepository clienteRepository = new ClienteRepository(_unitOfWork.contexto);
                    PessoaRepository pessoaRepository = new PessoaRepository(_unitOfWork.contexto);
                    PessoaFisicaRepository pessoaFisicaRepository = new PessoaFisicaRepository(_unitOfWork.contexto);
                    PessoaJuridicaRepository pessoaJuridicaRepository = new PessoaJuridicaRepository(_unitOfWork.contexto);
                    PessoaEnderecoRepository pessoaEnderecoRepository = new PessoaEnderecoRepository(_unitOfWork.contexto);
                    PessoaTelefoneRepository pessoaTelefoneRepository = new PessoaTelefoneRepository(_unitOfWork.contexto);
                    PessoaEmailRepository pessoaEmailRepository = new PessoaEmailRepository(_unitOfWork.contexto);
                    CepRepository cepRepository = new CepRepository(_unitOfWork.contexto);
                    LogradouroCidadeRepository logCidRepository = new LogradouroCidadeRepository(_unitOfWork.contexto);
                    AnaliseCreditoRepository analiseCreditoRepository = new AnaliseCreditoRepository(_unitOfWork.contexto);

                    // Only the text after the first comma is decoded, as in 'prefix,AAAA'. Input
                    // without a comma throws here, and because this is inside the try, Importar
                    // returns null.
                    var conteudo = Convert.FromBase64String(dados.Split(',')[1]);
                    var planilha = ExcelHelper.PlanilhaParaDataTable(conteudo);

                    int linha = 3;
                    foreach (DataRow row in planilha.Rows)
                    {
                        linha++;
                        bool pessoaExiste = false;
                        // A blank name in column D ends the whole loop, not just this row: the
                        // rows after it are ignored, and the rows before it are still committed.
                        if (string.IsNullOrEmpty(row[3].ToString()))
                        {
                            break;
                        }

                        // Column A selects the path: 1 takes the CPF branch and any other number
                        // the CNPJ branch. Non-numeric text throws with no field recorded, so
                        // Importar returns null.
                        int tipoPessoa = int.Parse(row[0].ToString());

                        #region pessoa 
                        Pessoa pessoa = null;

                        if (tipoPessoa == 1)
                        {
                            // A CPF from column B that the constructor rejects is recorded as
                            // campo 'B' and rethrown, so the outer catch rolls back and returns
                            // validacao.
                            CPF cpf = new CPF("");
                            try
                            {
                                //verificar se já existe um cliente com o mesmo cpf
                                cpf = new CPF(row[1].ToString());
                            }
                            catch (Exception e)
                            {
                                validacao.campo = "B";
                                validacao.mensagem = e.Message;
                                validacao.linha = linha;
                                validacao.possuiErro = true;
                                throw e;
                            }

                            // Deduplication is per company: a CPF already held by a natural person
                            // of this company reuses that person and skips the phone, e-mail and
                            // address steps below.
                            var pessoaFisica = pessoaFisicaRepository.Buscar(p => p.Pessoa.emp_id == empresa && p.pef_cpf.Numero == cpf.Numero);
                            if (pessoaFisica == null)
                            {
                                pessoaExiste = false;
                                string nome = row[3].ToString();
                                try
                                {
                                    pessoa = new Pessoa(empresa, nome, (FisicaJuridica)tipoPessoa, System.DateTime.Now, null, true, true, false, false, false, false, false, null, false,false,false);
                                    pessoaRepository.Inserir(pessoa);
                                    // Saved before the PessoaFisica is built from pessoa.pes_id.
                                    pessoaRepository.Salvar();
                                }
                                catch (Exception e)
                                {
                                    validacao.campo = "D";
                                    validacao.mensagem = e.Message;
                                    validacao.linha = linha;
                                    validacao.possuiErro = true;
                                    throw e;
                                }

                                // Column M counts as exempt only when it holds 'SIM' in any letter
                                // case; blank or any other text gives false.
                                bool isento = !string.IsNullOrEmpty(row[12].ToString()) ? (row[12].ToString().ToUpper().Equals("SIM") ? true : false) : false;

                                // The issuing body and issuing state are not read from the sheet
                                // and stay null.
                                int? orgao_emissor_id = null;
                                int? uf_emissor_id = null;
                                string rg = row[7].ToString();
                                string emissor = row[6].ToString();
                                string sexo = row[5].ToString();
                                string email = row[8].ToString().Trim();

                                DateTime? emissao_rg = null;
                                // Column AP is the RG issue date here, while the CNPJ branch
                                // stores the same column as dataNascimento. Here a date that
                                // cannot be parsed throws with no field recorded.
                                if (!string.IsNullOrEmpty(row[41].ToString()))
                                {
                                    emissao_rg = Convert.ToDateTime(row[41]);
                                }

                                PessoaFisica _pessoaFisica = new PessoaFisica(pessoa.pes_id, orgao_emissor_id, emissao_rg, uf_emissor_id, System.DateTime.Now, sexo, cpf, emissor, rg, null, email, null, null, null,0, isento);

                                pessoaFisicaRepository.Inserir(_pessoaFisica);
                                pessoaFisicaRepository.Salvar();
                            }
                            else
                            {
                                // For an existing person, pessoaExiste skips the contact and
                                // address steps, but a customer may still be created below.
                                pessoa = pessoaRepository.BuscarPorId(pessoaFisica.pes_id);
                                pessoaExiste = true;
                            }
                        }
                        else
                        {

                            // The CNPJ comes from column C (index 2), and a rejection is recorded
                            // with campo 'B'.
                            CNPJ cnpj = new CNPJ("");
                            try
                            {
                                //verificar se já existe um cliente com o mesmo cnpj
                                cnpj = new CNPJ(row[2].ToString());
                            }
                            catch (Exception e)
                            {
                                validacao.campo = "B";
                                validacao.mensagem = e.Message;
                                validacao.linha = linha;
                                validacao.possuiErro = true;
                                throw e;
                            }

                            // Same per-company rule as the CPF branch: a CNPJ already held by a
                            // legal person of this company reuses that person.
                            var pessoajuridica = pessoaJuridicaRepository.Buscar(p => p.Pessoa.emp_id == empresa && p.pej_cnpj.Numero == cnpj.Numero);
                            if (pessoajuridica == null)
                            {
                                pessoaExiste = false;
                                string nome = row[3].ToString();
                                // Unlike the CPF branch, a failure creating or saving this Pessoa
                                // is not caught here, so campo stays empty and Importar returns
                                // null.
                                pessoa = new Pessoa(empresa, nome, (FisicaJuridica)tipoPessoa, DateTime.Now, null, true, true, false, false, false, false, false, null, false,false,false);
                                pessoaRepository.Inserir(pessoa);
                                pessoaRepository.Salvar();

                                InscricaoEstadual inscricaoEstadual = null;
                                try
                                {
                                    // Built from columns J and Z; a rejection is reported as
                                    // column J.
                                    inscricaoEstadual = new InscricaoEstadual(row[9].ToString(), row[25].ToString());
                                }
                                catch (Exception e)
                                {
                                    validacao.campo = "J";
                                    validacao.mensagem = e.Message;
                                    validacao.linha = linha;
                                    validacao.possuiErro = true;
                                    throw e;
                                }

                                Email email = null;
                                try
                                {
                                    // Column AH is checked here so that a bad e-mail is reported
                                    // for legal persons. For natural persons the column is parsed
                                    // only in the e-mail step below, where a rejection is not
                                    // recorded and Importar returns null.
                                    email = new Email(row[33].ToString());
                                }
                                catch (Exception e)
                                {
                                    validacao.campo = "AH";
                                    validacao.mensagem = e.Message;
                                    validacao.linha = linha;
                                    validacao.possuiErro = true;
                                    throw e;
                                }

                                DateTime? dataNascimento = null;
                                if (!string.IsNullOrEmpty(row[41].ToString()))
                                {

                                    try
                                    {
                                        // A value that Convert.ToDateTime rejects gets a fixed
                                        // message asking for the column to be formatted as text.
                                        dataNascimento = Convert.ToDateTime(row[41]);
                                    }
                                    catch (Exception e)
                                    {
                                        validacao.campo = "AP";
                                        validacao.mensagem = "Coluna em formato data, favor alterar para o formato texto!";
                                        validacao.linha = linha;
                                        validacao.possuiErro = true;
                                        throw e;
                                    }

                                }
                              
                                PessoaJuridica _pessoaJuridica = new PessoaJuridica(pessoa.pes_id, dataNascimento, cnpj, inscricaoEstadual, row[4].ToString(), row[10].ToString(), null, email, false, null, false);
                                pessoaJuridicaRepository.Inserir(_pessoaJuridica);
                                pessoaJuridicaRepository.Salvar();

                            }
                            else
                            {
                                pessoa = pessoaRepository.BuscarPorId(pessoajuridica.pes_id);
                                pessoaExiste = true;
                            }
                        }
                        #endregion
                        if (!pessoaExiste)
                        {
                            #region telefone
                            // Column AF gives the phone type, or 2 when blank. A phone is stored
                            // only when column AC, the number, is not empty.
                            int tipoTelefone = !string.IsNullOrEmpty(row[31].ToString()) ? Convert.ToInt32(row[31].ToString()) : 2;
                            string numeroTelefone = row[28].ToString();
                            if (!numeroTelefone.Equals(""))
                            {

                                string contato = row[29].ToString();
                                string obs = row[32].ToString();


                                PessoaTelefone pTelefone = new PessoaTelefone(pessoa.pes_id, tipoTelefone, numeroTelefone, contato, true, obs, true, null);

                                pessoaTelefoneRepository.Inserir(pTelefone);
                                pessoaTelefoneRepository.Salvar();
                            }
                            #endregion
                            #region email
                            // Column AH is parsed again for both person types, and the record is
                            // written only when the parsed address is not empty.
                            Email email = new Email(row[33].ToString());
                            if (!email.Endereco.Equals(""))
                            {
                                // Flags from columns AN, AO, AK, AL and AM are true only for 'SIM'
                                // in any letter case and default to false when blank.
                                bool tns = !string.IsNullOrEmpty(row[39].ToString()) ? (row[39].ToString().ToUpper().Equals("SIM") ? true : false) : false;
                                bool tno = !string.IsNullOrEmpty(row[40].ToString()) ? (row[40].ToString().ToUpper().Equals("SIM") ? true : false) : false;
                                bool mn = !string.IsNullOrEmpty(row[36].ToString()) ? (row[36].ToString().ToUpper().Equals("SIM") ? true : false) : false;
                                bool mnfe = !string.IsNullOrEmpty(row[37].ToString()) ? (row[37].ToString().ToUpper().Equals("SIM") ? true : false) : false;
                                bool mnfr = !string.IsNullOrEmpty(row[38].ToString()) ? (row[38].ToString().ToUpper().Equals("SIM") ? true : false) : false;
                                // Columns AJ and AI instead default to true when blank: a blank AI
                                // gives true, and 'nao' gives false.
                                bool mno = !string.IsNullOrEmpty(row[35].ToString()) ? (row[35].ToString().ToUpper().Equals("SIM") ? true : false) : true;
                                bool mo = !string.IsNullOrEmpty(row[34].ToString()) ? (row[34].ToString().ToUpper().Equals("SIM") ? true : false) : true;


                                PessoaEmail pEmail = new PessoaEmail(pessoa.pes_id, email, tns, tno, mn, mnfe, mnfr, mno, mo);
                                pessoaEmailRepository.Inserir(pEmail);
                                pessoaEmailRepository.Salvar();
                            }
                            #endregion
                            #region Endereco
                            string cep = row[23].ToString();
                            // The value returned by TextoHelper.RetornaNumeros drives the
                            // stored-CEP lookup and the Postmon query, while the raw column X text
                            // builds the CEP value object.
                            string cepAuxiliar = TextoHelper.RetornaNumeros(cep);
                            //busca cep
                            Cep cepVo = cepRepository.Buscar(r => r.cep_cep.CodigoCep.Equals(cepAuxiliar));
                            //cep vo existe? nao? criar....
                            CEP CEPVO = new CEP(cep);
                            // For an unknown CEP, Postmon returns an IBGE code used to find the
                            // city. A missing city is created under the state matched by the
                            // returned abbreviation, and then the new Cep is saved.
                            if (cepVo == null)
                            {
                                CepAppService cepAppService = new CepAppService();
                                Postmon.Endereco _dadosCep = Postmon.PostmonClient.ConsultarCEP(cepAuxiliar);

                                //buscar cidade, se nao existir, criar
                                CidadeAppService cidadeAppService = new CidadeAppService();
                                // DefaultIfEmpty(null).FirstOrDefault() yields null when no city
                                // has that IBGE code.
                                Cidade cidade = cidadeAppService.buscaCidade(_dadosCep.Cidade.CodigoIBGE).DefaultIfEmpty(null).FirstOrDefault();
                                if (cidade == null)
                                {
                                    //buscar estado
                                    EstadoRepository estadoRepository = new EstadoRepository(_unitOfWork.contexto);
                                    // If no state has that abbreviation, estado is null and
                                    // reading est_id throws with no field recorded.
                                    Estado estado = estadoRepository.Buscar(e => e.est_sigla == _dadosCep.Cidade.Estado.Sigla);
                                    cidade = cidadeAppService.Incluir(estado.est_id, _dadosCep.Cidade.Nome, _dadosCep.Cidade.CodigoIBGE, _dadosCep.CEP);
                                }
                                cepVo = new Cep(CEPVO, cidade.cid_id);
                                cepRepository.Inserir(cepVo);
                                cepRepository.Salvar();
                            }
                            //bairro
                            long? bairroId = null;
                            // Column U names the district; when it is blank, bairroId stays null
                            // on the street link.
                            string nomeBairro = row[20].ToString();
                            if (!string.IsNullOrEmpty(nomeBairro))
                            {
                                // Saved apart from the unit of work, as the street is: the street link is saved in a context of its own.
                                var bairroApp = new BairroAppService();
                                var bairroRepo = new BairroRepository(_unitOfWork.contexto);
                                // Matched by name ignoring letter case, so 'Centro' and 'CENTRO'
                                // resolve to the same district.
                                var bairro = bairroRepo.Buscar(b => b.bai_nome.ToUpper() == nomeBairro.ToUpper());
                                if (bairro == null)
                                {
                                    bairro = bairroApp.Incluir(nomeBairro);
                                }

                                bairroId = bairro.bai_id;
                            }
                            //logradouro
                            var logradouroApp = new LogradouroAppService();
                            var logradouroRepo = new LogradouroRepository(_unitOfWork.contexto);
                            var logCidApp = new LogradouroCidadeAppService(_unitOfWork.contexto);
                            LogradouroCidade logCid = null;

                            string descricaoLogradouro = row[19].ToString();
                            // The street is matched by the column T text ignoring letter case,
                            // across all stored streets.
                            var logradouro = logradouroRepo.Buscar(log => log.log_logradouro.ToUpper() == descricaoLogradouro.ToUpper());
                            // A newly created street always gets a new link to this CEP, city and
                            // district.
                            if (logradouro == null)
                            {
                                logradouro = logradouroApp.Incluir(descricaoLogradouro);
                                logCid = logCidApp.Incluir(cepVo.cep_id, logradouro.log_id, cepVo.cid_id, bairroId);
                            }
                            else
                            {
                                // For an existing street, the link for this street and CEP is
                                // updated with the current city and district when found, or
                                // created otherwise. Either way, logCid supplies lcd_id to the
                                // address.
                                logCid = logCidRepository.Buscar(logCd => logCd.log_id == logradouro.log_id && logCd.cep_id == cepVo.cep_id);
                                if (logCid != null)
                                {
                                    logCid = logCidApp.Editar(cepVo.cep_id, logradouro.log_id, cepVo.cid_id, bairroId);
                                }
                                else
                                {
                                    logCid = logCidApp.Incluir(cepVo.cep_id, logradouro.log_id, cepVo.cid_id, bairroId);
                                }
                            }


                            // Column AA gives the address type, or 2 when blank. A blank
                            // complement (W), number (AB) or external customer code (V) is stored
                            // as null.
                            int tipoEnd = !string.IsNullOrEmpty(row[26].ToString()) ? Convert.ToInt32(row[26].ToString()) : 2;
                            string complemento = !string.IsNullOrEmpty(row[22].ToString()) ? row[22].ToString() : null;
                            string numero = !string.IsNullOrEmpty(row[27].ToString()) ? row[27].ToString() : null;
                            string codClienteSistemaExterno = !string.IsNullOrEmpty(row[21].ToString()) ? row[21].ToString() : null;

                            PessoaEndereco pEndereco = new PessoaEndereco(tipoEnd, pessoa.pes_id, logCid.lcd_id, complemento, codClienteSistemaExterno,
                                true, true, numero, null,null);
                            pessoaEnderecoRepository.Inserir(pEndereco);
                            pessoaEnderecoRepository.Salvar();
                            #endregion
                        }
                        // Runs for new and reused persons alike, so a reused person still gets a
                        // customer when it has none in this company. An existing customer is left
                        // unchanged.
                        Cliente cliente = clienteRepository.Buscar(cli => cli.Pessoa.emp_id == empresa && cli.pes_id == pessoa.pes_id);
                        if (cliente == null)
                        {
                            // Column L holds the tax regime code, or 3 when blank; non-numeric
                            // text throws.
                            RegimeTributarioFiscal? rtf = (RegimeTributarioFiscal)(row[11].ToString().Equals("") ? 3 : Convert.ToInt32(row[11].ToString()));
                            // A new instance on the unit of work's context makes the code query
                            // run on the same context as the inserts.
                            long cliId = new ImportarDadosCliente(_unitOfWork.contexto).GerarCodigoClienteEmpresa(empresa);
                            int? cliVo = null;
                            bool banSub = false;
                            // Columns N and O give true only for 'SIM' in any letter case, and
                            // false for anything else.
                            bool clubeVantagens = !string.IsNullOrEmpty(row[13].ToString()) ? (row[13].ToString().ToUpper().Equals("SIM") ? true : false) : false;
                            bool consumidorFinal = !string.IsNullOrEmpty(row[14].ToString()) ? (row[14].ToString().ToUpper().Equals("SIM") ? true : false) : false;


                            Cliente _cliente = new Cliente(pessoa.pes_id, cliVo, cliId, clubeVantagens, 0, DateTime.Now, null, row[42].ToString(), rtf, true, System.DateTime.Today, System.DateTime.Today, consumidorFinal, banSub, false, null, null, false, null);
                            clienteRepository.Inserir(_cliente);
                            // The customer is saved before the credit analysis is built from
                            // _cliente.cli_id.
                            clienteRepository.Salvar();
                            // Column P is the credit limit, 0 when blank.
                            decimal cliLimiteCredito = !string.IsNullOrEmpty(row[15].ToString()) ? Convert.ToDecimal(row[15].ToString(), System.Globalization.CultureInfo.InvariantCulture) : 0;

                            // The limit is parsed with the invariant culture, so the dot is the
                            // decimal separator: '1500.5' becomes 1500.5. The analysis is dated
                            // now.
                            AnaliseCredito analiseCredito = new AnaliseCredito(_cliente.cli_id, DateTime.Now, cliLimiteCredito);

                            analiseCreditoRepository.Inserir(analiseCredito);
                            analiseCreditoRepository.Salvar();
                        }
                    }

                    // Committed once, after the loop ends or stops at a blank name.
                    _unitOfWork.Commit();
                    return validacao;
                }
                catch (Exception erro)
                {
                    // validacao is returned only when a field error set both campo and mensagem;
                    // otherwise the caller gets null and no detail.
                    _unitOfWork.Rollback();
                    if (!string.IsNullOrEmpty(validacao.mensagem) && !string.IsNullOrEmpty(validacao.campo))
                    {
                        return validacao;
                    }
                    else
                    {
                        return null;
                    }
                }
            }

        }

        /// <summary>
        /// Matches 'cliente' ignoring letter case, for example 'Cliente' or 'CLIENTE'.
        /// </summary>
        public override bool TipoEntidade(string entidade)
        {
            return (entidade.ToLower() == "cliente");
        }

        #region Métodos
        /// <summary>
        /// Returns one more than the highest cli_codigo among customers of the company, or 1 when
        /// it has none. A highest code of 41 gives 42.
        /// </summary>
        private long GerarCodigoClienteEmpresa(int codigoEmpresa)
        {

            //query
            ClienteRepository repo = new ClienteRepository(_contexto);
            // Takes the customer with the highest customer code in the company.
            var sqlCliente = repo.ComandoSql("select Cliente.* "
                                            + "from Cliente "
                                            + "inner join Pessoa on (Pessoa.pes_id = Cliente.pes_id)"
                                            + " where Pessoa.emp_id = " + codigoEmpresa + " Order by Cliente.cli_codigo desc limit 1");

            //obtem o último registro
            Cliente cliente = sqlCliente.DefaultIfEmpty(null).LastOrDefault();
            // The query orders by code descending and keeps one row, so LastOrDefault takes that
            // row. DefaultIfEmpty(null) makes an empty result come back as null.
            if (cliente == null)
            {
                return 1;
            }
            else
            {
                return cliente.cli_codigo + 1;
            }
        }
        #endregion
    }
}
