/*
 * Builds bank remittance files (CNAB400 or CNAB240, via BoletoNet) for boletos, rebuilds the file
 * of an already stored remittance, and lists stored remittances. GerarRemessa and DownloadArquivo
 * share one pipeline. They load the issuing local and company, then resolve each boleto's account,
 * payment form, definition and carteira. GerarDadosBanco turns that into a BoletoNet Boleto.
 * Boletos are then grouped per bank, and each group is written into one shared MemoryStream. Only
 * GerarRemessa then persists a RemessaBoleto row and its ParcelaBoleto links through
 * IncluirRemessa and IncluirParcelaBoleto. The sequence number comes from the bank's latest stored
 * remittance.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Domain.Enuns;
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using BoletoNet;
using System.IO;
using System.Linq.Expressions;
using Ionic.Zip;
using MelbeTro.Application.ArquivosRemessa;
using Endereco = BoletoNet.Endereco;
using Boleto = BoletoNet.Boleto;
using Banco = BoletoNet.Banco;

namespace MelbeTro.Application
{
    /// <summary>
    /// Holds no fields. Every call creates its own MelbeTroContext instances and repositories, so
    /// two calls share nothing except the database.
    /// </summary>
    public class RemessaBoletoAppService : IRemessaBoletoAppService
    {
        #region ListarTodas
        /// <summary>
        /// Returns remittances that still have at least one linked parcel not in the Liquidada
        /// status. The optional filters are bank description, generation-date range, client and
        /// invoice. Text and dates are passed as positional parameters; client and invoice ids are
        /// appended as literals.
        /// </summary>
        public IQueryable<RemessaBoletoDTO> ListarTodas(DateTime? dataInicial, DateTime? dataFinal, long? codigoCliente, long? codigoNota, string filtro = null)
        {

            MelbeTroContext context = new MelbeTroContext();
            var repositorio = new RepositoryBase<RemessaBoletoDTO>(context);
            List<object> param = new List<object>();
            // The joins run through every linked parcel, invoice and person, so one remittance
            // would appear once per parcel. DISTINCT collapses those rows back to one per
            // remittance.
            string sql = @"Select distinct RemessaBoleto.rem_id, RemessaBoleto.ban_id, RemessaBoleto.rem_datageracao, RemessaBoleto.rem_qtdeboletos, 
                            RemessaBoleto.rem_sequencia, RemessaBoleto.rem_valortotal,
                            RemessaBoleto.usu_id, Usuario.usu_nome, Banco.ban_logo, Banco.ban_descricao 
                            from RemessaBoleto
                            inner join Usuario on(Usuario.usu_id = RemessaBoleto.usu_id)
                            inner join Banco on(Banco.ban_id = RemessaBoleto.ban_id)
                            inner join ParcelaBoleto on(ParcelaBoleto.rem_id = RemessaBoleto.rem_id)
                            inner join Parcela on(Parcela.prc_id = ParcelaBoleto.prc_id)
                            inner join ContaPagarReceber on(ContaPagarReceber.cpr_id = Parcela.cpr_id)
                            inner join NotaFiscal on(NotaFiscal.ntf_id = ContaPagarReceber.ntf_id)
                            inner join Pessoa on(Pessoa.pes_id = NotaFiscal.pes_id)
                            where Parcela.prc_status <> " + ((int)Domain.Enuns.StatusParcela.Liquidada).ToString();

            // A null or empty filtro adds no condition, so every bank matches.
            if (!string.IsNullOrEmpty(filtro))
            {
                // The wildcards make this a substring match. For example, "Sic" becomes "%Sic%",
                // and PostgreSQL ILIKE compares it without regard to case.
                param.Add("%" + filtro + "%");
                // The placeholder index is the position the value just took in param. With filtro
                // present it is {0}, so later placeholders must keep counting from param.Count.
                sql = sql + " and banco.ban_descricao ilike {" + (param.Count - 1) + "}";
            }

            // Both dates are needed for this condition; a call with only one of them filters by no
            // date at all.
            if (dataInicial.HasValue && dataFinal.HasValue)
            {
                param.Add(dataInicial);
                param.Add(dataFinal);

                // The indices come from the count after both adds. With filtro present the dates
                // become {1} and {2}; without it they are {0} and {1}. Casting both sides to date
                // makes the range include the whole final day.
                sql += " and cast(RemessaBoleto.rem_datageracao as date) between cast({" + (param.Count - 2) + "} as date) and cast({" + (param.Count - 1) + "} as date) ";
            }

            // A null or zero codigoCliente means no client filter; any other value is appended
            // directly as a number.
            if (codigoCliente.HasValue && (codigoCliente != 0))
                sql += " and Pessoa.pes_id = " + codigoCliente;

            if (codigoNota.HasValue && (codigoNota != 0))
                sql += " and NotaFiscal.ntf_id =" + codigoNota;

            // param is passed in the same order the placeholders were numbered, so reordering the
            // blocks above would shift the indices.
            return repositorio.ComandoSql(sql, param);

        }
        #endregion

        #region GerarRemessa
        /// <summary>
        /// Creates remittance files for the boletos in dadosRemessa. Each item must expose bol_id,
        /// pes_id, cpr_id and isp_codigo, and the collection must also be indexable, because [0]
        /// receives the file name and extension. Boletos are grouped by bank, and each group
        /// becomes one file with its own sequence number. Each file is written into the returned
        /// stream and recorded as a RemessaBoleto with its parcel links.
        /// </summary>
        public MemoryStream GerarRemessa(long codigoLocal, long codigoUsuario, dynamic dadosRemessa)
        {
            // This context is shared by the local, company and address repositories. Most
            // per-boleto lookups below open a fresh context instead.
            var context = new MelbeTroContext();
            LogradouroCidadeRepository repLogradouroCidade = new LogradouroCidadeRepository(context);
            BairroRepository repBairro = new BairroRepository(context);
            CepRepository repCep = new CepRepository(context);
            CidadeRepository repCidade = new CidadeRepository(context);
            LogradouroRepository repLogradouro = new LogradouroRepository(context);
            EstadoRepository repEstado = new EstadoRepository(context);
            LocalRepository repLocal = new LocalRepository(context);
            EmpresaRepository repEmpresa = new EmpresaRepository(context);
            BoletoEspecieRepository repBoletoEspecie = new BoletoEspecieRepository(context);

            using (MemoryStream arquivoRemessa = new MemoryStream())
            {
                #region pegar os dados da empresa
                // The issuer's address is resolved through a chain: local to LogradouroCidade,
                // then bairro, CEP, cidade and logradouro, then cidade to estado. The .Value reads
                // throw InvalidOperationException when the local's address has no bairro, CEP or
                // cidade.
                var local = repLocal.BuscarPorId(codigoLocal);
                var empresa = repEmpresa.BuscarPorId(local.emp_id);

                var enderecoLocal = repLogradouroCidade.BuscarPorId(local.lcd_id);
                var bairroLocal = repBairro.BuscarPorId(enderecoLocal.bai_id.Value);
                var cepLocal = repCep.BuscarPorId(enderecoLocal.cep_id.Value);
                var cidadeLocal = repCidade.BuscarPorId(enderecoLocal.cid_id.Value);
                var logradouroLocal = repLogradouro.BuscarPorId(enderecoLocal.log_id);
                var estadoLocal = repEstado.BuscarPorId(cidadeLocal.est_id);
                #endregion

                var repBol = new RepositoryBase<MelbeTro.Domain.Entities.Boleto>(new MelbeTroContext());

                // This one Endereco instance is assigned to the Cedente of every boleto in the
                // call, so changing it affects all of them.
                Endereco cedenteEndereco = new Endereco();

                cedenteEndereco.Bairro = bairroLocal.bai_nome;
                cedenteEndereco.CEP = cepLocal.cep_cep.CodigoCep;
                cedenteEndereco.Cidade = cidadeLocal.cid_descricao;
                cedenteEndereco.Complemento = local.loc_complemento;
                cedenteEndereco.Email = local.loc_email.Endereco;
                cedenteEndereco.End = logradouroLocal.log_logradouro;
                cedenteEndereco.Numero = local.loc_numeroestabelecimento;
                cedenteEndereco.UF = estadoLocal.est_sigla;

                Banco bancos;

                // Holds one GerarRemessasDTO per bank id. Each becomes a separate file in the
                // second loop.
                List<GerarRemessasDTO> geraRemessas = new List<GerarRemessasDTO>();

                // Collects parcel links for all banks together. IncluirRemessa later picks out
                // only the links whose ban_id matches the file being recorded.
                List<ParcelaBoletoDTO> parcelaBoleto = new List<ParcelaBoletoDTO>();

                long codigoBoleto = 0;

                // dadosRemessa is dynamic, so a missing member on an item fails at runtime with a
                // binder exception, not at compile time.
                foreach (var rems in dadosRemessa)
                {
                    var boletos = repBol.BuscarPorId((long)rems.bol_id);
                    // codigoBoleto is captured by the parcel lookup lambda further down and also
                    // stored in the parcel link.
                    codigoBoleto = (long)rems.bol_id;
                    #region buscar contas  envolvidas no processo do boleto
                    var repContaCorrente = new ContaCorrenteRepository(new MelbeTroContext());
                    // The account is chosen by the boleto's bank and the local's company. The next
                    // lookups chain off it: account, then the payment form of type BoletoBancario,
                    // then DefinicaoBoleto, then carteira. A null at any step makes the following
                    // member access throw NullReferenceException.
                    ContaCorrente contaCorrente = repContaCorrente.Buscar(cc => cc.ban_id == boletos.ban_id && cc.emp_id == empresa.emp_id);

                    var repBoletoCarteira = new BoletoCarteiraRepository(new MelbeTroContext());
                    repBoletoEspecie.Buscar(be => be.ban_id == boletos.ban_id);

                    var repPessoa = new PessoaRepository(new MelbeTroContext());
                    var pessoa = repPessoa.BuscarPorId((int)rems.pes_id);

                    var repRrp = new ContaPagarReceberRepository(new MelbeTroContext());
                    var rrp = repRrp.BuscarPorId((long)rems.cpr_id);

                    var bancoObj = new BancoRepository(new MelbeTroContext()).BuscarPorId(boletos.ban_id);

                    var formaPagamentoRepository = new FormaPagamentoRepository(new MelbeTroContext());
                    var formaPagamento = formaPagamentoRepository.Buscar(f => f.ctc_id == contaCorrente.ctc_id && f.fpg_tipopagamento == (int)Domain.Enuns.FormaPagamento.BoletoBancario);

                    var definicaoBoletoRepository = new DefinicaoBoletoRepository(new MelbeTroContext());
                    // The definition supplies the convênio, file name, extension, layout standard,
                    // message texts and the fine and interest settings used below and in
                    // GerarDadosBanco.
                    var definicaoBoleto = definicaoBoletoRepository.Buscar(d => d.fpg_id == formaPagamento.fpg_id);

                    var boletoCarteira = repBoletoCarteira.Buscar(bc => bc.crt_id == definicaoBoleto.crt_id);

                    var repRemessa = new RemessaBoletoRepository(new MelbeTroContext());
                    // The latest remittance of this bank (highest sequence) is looked up only to
                    // continue its sequence number.
                    var remessaBanco = repRemessa.ListarTodos().Where(rb => rb.ban_id == boletos.ban_id).OrderByDescending(rb => rb.rem_sequencia).FirstOrDefault();

                    // The parcel is found by boleto id; its prc_id goes into the link record.
                    var parcela = new ParcelaRepository(new MelbeTroContext()).Buscar(prc => prc.bol_id == codigoBoleto);

                    #endregion

                    var remessa = new Remessa();
                    remessa.TipoDocumento = boletoCarteira.crt_codigo;


                    // The occurrence code is the instruction code given for this item, the same
                    // code used below to find isp_id.
                    remessa.CodigoOcorrencia = rems.isp_codigo;
                    string numeroDoc = "";
                    // pes_fisicajuridica 1 reads the CPF from PessoaFisica, 2 reads the CNPJ from
                    // PessoaJuridica, and any other value uses pes_idestrangeiro.
                    if (pessoa.pes_fisicajuridica == 1)
                    {
                        var repFisica = new PessoaFisicaRepository(new MelbeTroContext());
                        var pFisica = repFisica.Buscar(pf => pf.pes_id == pessoa.pes_id);

                        numeroDoc = pFisica.pef_cpf.Numero;
                    }
                    else if (pessoa.pes_fisicajuridica == 2)
                    {
                        var repJuridica = new PessoaJuridicaRepository(new MelbeTroContext());
                        var pJuridica = repJuridica.Buscar(pj => pj.pes_id == pessoa.pes_id);

                        numeroDoc = pJuridica.pej_cnpj.Numero;
                    }
                    else         // estrangeiro
                    {
                        numeroDoc = pessoa.pes_idestrangeiro;
                    }


                    // The document is the local's CNPJ, but the name is the company's razão
                    // social.
                    Cedente cedenteBoleto = new Cedente(local.loc_cnpj.Numero,
                                                    empresa.emp_razaosocial,
                                                    contaCorrente.ctc_numeroagencia,
                                                    contaCorrente.ctc_digitoverificadoragencia,
                                                    contaCorrente.ctc_numeroconta,
                                                    contaCorrente.ctc_digitoverificadorconta);

                    cedenteBoleto.Endereco = cedenteEndereco;

                    // A null agency digit becomes an empty string; the account digit is passed
                    // unchanged. The same cb object is attached to both the cedente and the
                    // boleto.
                    ContaBancaria cb = new ContaBancaria()
                    {
                        Agencia = contaCorrente.ctc_numeroagencia,
                        DigitoAgencia = contaCorrente.ctc_digitoverificadoragencia == null ? "" : contaCorrente.ctc_digitoverificadoragencia,
                        Conta = contaCorrente.ctc_numeroconta,
                        DigitoConta = contaCorrente.ctc_digitoverificadorconta,
                        OperacaConta = contaCorrente.ctc_operacaoconta
                    };

                    cedenteBoleto.ContaBancaria = cb;

                    Sacado sacadoBoleto = new Sacado(numeroDoc, pessoa.pes_nome);
                    #region buscar endereco da pessoa
                    var repositoryPessoaEndereco = new PessoaEnderecoRepository(new MelbeTroContext());
                    PessoaEndereco pessoaEndereco = repositoryPessoaEndereco.Buscar(pe => pe.pes_id == pessoa.pes_id);

                    // When the person has a PessoaEndereco, the address goes through the same
                    // LogradouroCidade chain as the issuer's. The .Value reads throw when bairro,
                    // cidade or CEP is missing.
                    if (pessoaEndereco != null)
                    {
                        #region buscar o endereco
                        var enderecoPessoa = repLogradouroCidade.BuscarPorId(pessoaEndereco.lcd_id);
                        var lograPessoa = repLogradouro.BuscarPorId(enderecoPessoa.log_id);
                        var baiPessoa = repBairro.BuscarPorId((int)enderecoPessoa.bai_id.Value);
                        var cidPessoa = repCidade.BuscarPorId(enderecoPessoa.cid_id.Value);
                        var cepPessoa = repCep.BuscarPorId(enderecoPessoa.cep_id.Value);
                        var estPessoa = repEstado.BuscarPorId(cidPessoa.est_id);
                        #endregion
                        sacadoBoleto.Endereco.Numero = pessoaEndereco.pee_numero;
                        sacadoBoleto.Endereco.End = lograPessoa.log_logradouro;
                        sacadoBoleto.Endereco.Bairro = baiPessoa.bai_nome;
                        sacadoBoleto.Endereco.Cidade = cidPessoa.cid_descricao;
                        sacadoBoleto.Endereco.CEP = cepPessoa.cep_cep.CodigoCep;
                        sacadoBoleto.Endereco.UF = estPessoa.est_sigla;
                    }
                    else
                    {
                        // A payer with no PessoaEndereco gets these fixed values, so the layout's
                        // payer address fields are never empty.
                        sacadoBoleto.Endereco.Numero = "123";
                        sacadoBoleto.Endereco.End = "Endereco";
                        sacadoBoleto.Endereco.Bairro = "Bairro";
                        sacadoBoleto.Endereco.Cidade = "Cidade";
                        sacadoBoleto.Endereco.CEP = "98910000";
                        sacadoBoleto.Endereco.UF = "RS";
                    }
                    #endregion

                    BoletoBancario boletoBancario = new BoletoBancario();
                    boletoBancario.CodigoBanco = Convert.ToInt16(boletos.ban_id);

                    // The convênio is set only when the text is non-empty. Convert.ToInt64 throws
                    // FormatException if it holds anything but digits.
                    if (definicaoBoleto.dbl_numeroconvenio != "" && definicaoBoleto.dbl_numeroconvenio != null)
                    {
                        cedenteBoleto.Convenio = Convert.ToInt64(definicaoBoleto.dbl_numeroconvenio);
                    }

                    // ban_id is text, so "041" converts to the short 41.
                    Banco banco = new Banco(Convert.ToInt16(bancoObj.ban_id));

                    BoletoAppService boletoAppService = new BoletoAppService();

                    // Records the boleto, parcel, bank and instruction for the link rows written
                    // after this bank's file is generated.
                    ParcelaBoletoDTO parcelaDTO = new ParcelaBoletoDTO();
                    parcelaDTO.ban_id = boletos.ban_id;
                    parcelaDTO.bol_id = codigoBoleto;
                    parcelaDTO.prc_id = parcela.prc_id;
                    string codigoInstrucao = rems.isp_codigo;
                    // The instruction is looked up by bank and code. No match makes .isp_id throw
                    // NullReferenceException.
                    parcelaDTO.isp_id = new InstrucaoBoletoRepository(new MelbeTroContext()).Buscar(i => i.ban_id == boletos.ban_id && i.isp_codigo == codigoInstrucao).isp_id;

                    parcelaBoleto.Add(parcelaDTO);

                    // The first boleto of a bank creates the group. Convênio, file name,
                    // extension, layout, account and sequence all come from that first boleto's
                    // definition and account; later boletos of the same bank only join its list.
                    var _geraRemessas = geraRemessas.Find(rem => rem.idBanco == boletos.ban_id);

                    if (_geraRemessas == null)
                    {
                        _geraRemessas = new GerarRemessasDTO();
                        _geraRemessas.idBanco = boletos.ban_id;
                        _geraRemessas.convenio = definicaoBoleto.dbl_numeroconvenio;
                        _geraRemessas.dataDocumento = boletos.bol_dataemissao;
                        _geraRemessas.nomeArquivo = definicaoBoleto.dbl_nomearquivoremessa;
                        _geraRemessas.valorTotalBoletos = 0;
                        // .Value throws when the definition has no layout standard. Value 1
                        // selects CNAB400 below; any other value selects CNAB240.
                        _geraRemessas.padraoRemessa = definicaoBoleto.dbl_padraoarquivoremessa.Value;
                        _geraRemessas.contaCorrente = contaCorrente.ctc_numeroconta;

                        // Only Sicredi ("748") computes its extension here; every other bank takes
                        // it from the definition.
                        if (boletos.ban_id == "748")
                        {
                            _geraRemessas.extensaoArquivo = retornaExtensaoArquivo(boletos.ban_id);
                        }
                        else
                        {
                            _geraRemessas.extensaoArquivo = definicaoBoleto.dbl_extensaoarquivoremessa;
                        }

                        // remessaBanco is the bank's highest stored sequence, so a bank whose last
                        // remittance was 41 gets 42.
                        if (remessaBanco != null)
                        {
                            _geraRemessas.numeroArquivoRemessa = (remessaBanco.rem_sequencia + 1);
                        }
                        else
                        {
                            // With no stored remittance for this bank, the number is the DTO's
                            // starting value plus one.
                            _geraRemessas.numeroArquivoRemessa = (_geraRemessas.numeroArquivoRemessa + 1);
                        }

                        geraRemessas.Add(_geraRemessas);
                    }

                    // Incluir o boleto
                    Boleto boleto = GerarDadosBanco(_geraRemessas, boletos, definicaoBoleto, cedenteBoleto, rrp, contaCorrente, boletoCarteira, banco, parcela);
                    // Remessa, Sacado and the account are attached after the bank-specific build,
                    // so GerarDadosBanco never needs them.
                    boleto.Remessa = remessa;
                    boleto.Sacado = sacadoBoleto;
                    boleto.ContaBancaria = cb;

                    _geraRemessas.Boletos.Add(boleto);

                }
                List<String> listNomeArquivoRemessa = new List<string>();
                List<dynamic> dynamicListaNomeArquivoRemessa = new List<dynamic>();
                ZipFile zipFile = new ZipFile();
                zipFile.AlternateEncodingUsage = ZipOption.AsNecessary;

                // Second phase: each bank group is validated, its nosso número is reshaped to the
                // bank's layout, and the group is written as one file.
                foreach (GerarRemessasDTO geraRemessa in geraRemessas)
                {
                    bancos = new Banco(Convert.ToInt16(geraRemessa.idBanco));
                    Boletos boletosRemessa = new Boletos();
                    Boletos boletosRemessaPag2 = new Boletos();
                    Cedente cedenteremessa = new Cedente();
                    // zcont counts the group's boletos and is stored as the remittance's quantity.
                    int zcont = 0;
                    foreach (Boleto geraBoleto in geraRemessa.Boletos)
                    {
                        zcont++;
                        // After the loop this holds the last boleto's Cedente. Boletos of one
                        // group share bank, account and definition, so that cedente feeds the file
                        // header.
                        cedenteremessa = geraBoleto.Cedente;
                        // Valida runs before the reshaping below, so the reshaping works on
                        // whatever NossoNumero value it leaves.
                        geraBoleto.Valida();

                        // For Bradesco the separators are dropped and 11 characters are kept
                        // starting at the fourth. A value shorter than 14 characters after
                        // stripping throws ArgumentOutOfRangeException.
                        if (geraBoleto.Banco.Codigo == 237)
                        {
                            geraBoleto.NossoNumero = geraBoleto.NossoNumero.Replace("-", "").Replace("/", "");
                            geraBoleto.NossoNumero = geraBoleto.NossoNumero.Substring(3, 11);
                        }
                        else if (geraBoleto.Banco.Codigo == 104)
                        {
                            // For Caixa only '-' is removed, and 15 characters are kept from the
                            // third, so at least 17 are required. The carteira is forced to "14"
                            // regardless of the definition.
                            geraBoleto.NossoNumero = geraBoleto.NossoNumero.Replace("-", "");
                            geraBoleto.NossoNumero = geraBoleto.NossoNumero.Substring(2, 15);
                            geraBoleto.Carteira = "14";
                        }
                        else if (geraBoleto.Banco.Codigo == 33)
                        {
                            // For Santander the last character is dropped after stripping. For
                            // example, "1234567890123" becomes "123456789012".
                            geraBoleto.NossoNumero = geraBoleto.NossoNumero.Replace("-", "").Replace("/", "");
                            geraBoleto.NossoNumero = geraBoleto.NossoNumero.Substring(0, geraBoleto.NossoNumero.Length - 1);
                        }
                        else if (geraBoleto.Banco.Codigo == 341)
                        {
                            // For Itaú the first three characters are dropped after stripping.
                            geraBoleto.NossoNumero = geraBoleto.NossoNumero.Replace("-", "").Replace("/", "");
                            geraBoleto.NossoNumero = geraBoleto.NossoNumero.Substring(3);
                        }
                        else if (geraBoleto.Banco.Codigo == 1)
                        {
                            // For Banco do Brasil the control number copies the document number
                            // before the separators are removed.
                            geraBoleto.NumeroControle = geraBoleto.NumeroDocumento;
                            geraBoleto.NossoNumero = geraBoleto.NossoNumero.Replace("-", "").Replace("/", "");
                        }
                        else
                        {
                            geraBoleto.NossoNumero = geraBoleto.NossoNumero.Replace("-", "").Replace("/", "");
                        }
                        boletosRemessa.Add(geraBoleto);
                    }

                    var repGeraNomeArquivoRemessaAppService = new GerarNomeArquivoRemessaAppService();

                    // CNAB400 passes "0" when the convênio is null or empty; CNAB240 passes the
                    // convênio as it stands. Both write into the same arquivoRemessa stream, so
                    // several bank groups end up in that one stream.
                    if (geraRemessa.padraoRemessa == 1)
                    {
                        new ArquivoRemessa(TipoArquivo.CNAB400).GerarArquivoRemessa(!string.IsNullOrEmpty(geraRemessa.convenio) ? geraRemessa.convenio : "0"
                                                , bancos, cedenteremessa, boletosRemessa, arquivoRemessa, geraRemessa.numeroArquivoRemessa);

                        // Uses the definition's file name or, when it is empty, one built from
                        // bank id and account. It is written into dadosRemessa[0], so with several
                        // banks the first item ends up holding the last group's name and
                        // extension.
                        dadosRemessa[0].nomearquivo = (!string.IsNullOrEmpty(geraRemessa.nomeArquivo) ? geraRemessa.nomeArquivo : repGeraNomeArquivoRemessaAppService.GerarNomeArquivoRemessa(geraRemessa.idBanco, geraRemessa.contaCorrente));
                        dadosRemessa[0].extensaoArquivo = (geraRemessa.extensaoArquivo);
                        // Persists the group with the current time, its accumulated total and its
                        // count. The stored name is geraRemessa.nomeArquivo as taken from the
                        // definition.
                        IncluirRemessa(codigoLocal, codigoUsuario, geraRemessa.idBanco, geraRemessa.numeroArquivoRemessa, DateTime.Now, geraRemessa.nomeArquivo,
                                        (PadraoArquivoRemessa)geraRemessa.padraoRemessa, geraRemessa.valorTotalBoletos, zcont, parcelaBoleto);
                    }
                    else
                    {
                        new ArquivoRemessa(TipoArquivo.CNAB240).GerarArquivoRemessa(geraRemessa.convenio, bancos, cedenteremessa, boletosRemessa, arquivoRemessa, geraRemessa.numeroArquivoRemessa);

                        dadosRemessa[0].nomearquivo = (!string.IsNullOrEmpty(geraRemessa.nomeArquivo) ? geraRemessa.nomeArquivo : repGeraNomeArquivoRemessaAppService.GerarNomeArquivoRemessa(geraRemessa.idBanco, geraRemessa.contaCorrente));
                        dadosRemessa[0].extensaoArquivo = (geraRemessa.extensaoArquivo);
                        // Here the stored name is the resolved one just placed in dadosRemessa[0].
                        IncluirRemessa(codigoLocal, codigoUsuario, geraRemessa.idBanco, geraRemessa.numeroArquivoRemessa, DateTime.Now, (string)dadosRemessa[0].nomearquivo,
                                        (PadraoArquivoRemessa)geraRemessa.padraoRemessa, geraRemessa.valorTotalBoletos, zcont, parcelaBoleto);
                    }
                }

                return arquivoRemessa;
            }
        }
        #endregion

        #region DownloadArquivo
        /// <summary>
        /// Rebuilds the file of a stored remittance from its ParcelaBoleto links, using the same
        /// steps as GerarRemessa. It keeps the stored sequence number and always uses occurrence
        /// code "01". It fills remessa's file name, when empty, and its extension. Nothing in this
        /// method writes to the database.
        /// </summary>
        public MemoryStream DownloadArquivo(long codigoLocal, long codigoUsuario, RemessaBoletoDTO remessa)
        {
            var context = new MelbeTroContext();
            ParcelaBoletoRepository repPb = new ParcelaBoletoRepository(context);
            // ToList runs the query once, so the loop below works on a fixed list of links.
            var parcelaBoletos = repPb.Consultar(pb => pb.rem_id == remessa.rem_id).ToList();

            LogradouroCidadeRepository repLogradouroCidade = new LogradouroCidadeRepository(context);
            BairroRepository repBairro = new BairroRepository(context);
            CepRepository repCep = new CepRepository(context);
            CidadeRepository repCidade = new CidadeRepository(context);
            LogradouroRepository repLogradouro = new LogradouroRepository(context);
            EstadoRepository repEstado = new EstadoRepository(context);
            LocalRepository repLocal = new LocalRepository(context);
            EmpresaRepository repEmpresa = new EmpresaRepository(context);
            BoletoEspecieRepository repBoletoEspecie = new BoletoEspecieRepository(context);

            using (MemoryStream arquivoRemessa = new MemoryStream())
            {
                #region pegar os dados da empresa
                var local = repLocal.BuscarPorId(codigoLocal);

                var empresa = repEmpresa.BuscarPorId(local.emp_id);

                var enderecoLocal = repLogradouroCidade.BuscarPorId(local.lcd_id);
                var bairroLocal = repBairro.BuscarPorId(enderecoLocal.bai_id.Value);
                var cepLocal = repCep.BuscarPorId(enderecoLocal.cep_id.Value);
                var cidadeLocal = repCidade.BuscarPorId(enderecoLocal.cid_id.Value);
                var logradouroLocal = repLogradouro.BuscarPorId(enderecoLocal.log_id);
                var estadoLocal = repEstado.BuscarPorId(cidadeLocal.est_id);
                #endregion

                var repBol = new RepositoryBase<MelbeTro.Domain.Entities.Boleto>(new MelbeTroContext());

                Endereco cedenteEndereco = new Endereco();

                cedenteEndereco.Bairro = bairroLocal.bai_nome;
                cedenteEndereco.CEP = cepLocal.cep_cep.CodigoCep;
                cedenteEndereco.Cidade = cidadeLocal.cid_descricao;
                cedenteEndereco.Complemento = local.loc_complemento;
                cedenteEndereco.Email = local.loc_email.Endereco;
                cedenteEndereco.End = logradouroLocal.log_logradouro;
                cedenteEndereco.Numero = local.loc_numeroestabelecimento;
                cedenteEndereco.UF = estadoLocal.est_sigla;

                Banco bancos;

                List<GerarRemessasDTO> geraRemessas = new List<GerarRemessasDTO>();

                List<ParcelaBoletoDTO> parcelaBoleto = new List<ParcelaBoletoDTO>();

                long codigoBoleto = 0;

                foreach (var parcelaBoleto2 in parcelaBoletos)
                {
                    // Unlike GerarRemessa, the parcel comes from the link and the boleto from the
                    // parcel.
                    var parcela = new ParcelaRepository(context).Buscar(prc => prc.prc_id == parcelaBoleto2.prc_id);

                    var boletos = repBol.BuscarPorId((long)parcela.bol_id);

                    var repRrp = new ContaPagarReceberRepository(new MelbeTroContext());
                    var rrp = repRrp.BuscarPorId(parcela.cpr_id);

                    string numeroDoc = "";

                    var repNotaFiscal = new NotaFiscalRepository(new MelbeTroContext());
                    // The payer is reached through parcel, account entry, invoice and person. The
                    // .Value reads throw InvalidOperationException when the entry has no invoice
                    // or the invoice has no person.
                    var notaFiscal = repNotaFiscal.BuscarPorId(rrp.ntf_id.Value);

                    var repPessoa = new PessoaRepository(new MelbeTroContext());
                    var pessoa = repPessoa.BuscarPorId((int)notaFiscal.pes_id.Value);

                    codigoBoleto = parcelaBoleto2.bol_id;

                    #region buscar contas  envolvidas no processo do boleto
                    var repContaCorrente = new ContaCorrenteRepository(new MelbeTroContext());
                    ContaCorrente contaCorrente = repContaCorrente.Buscar(cc => cc.ban_id == boletos.ban_id && cc.emp_id == empresa.emp_id);

                    var repBoletoCarteira = new BoletoCarteiraRepository(new MelbeTroContext());
                    repBoletoEspecie.Buscar(be => be.ban_id == boletos.ban_id);

                    var bancoObj = new BancoRepository(new MelbeTroContext()).BuscarPorId(boletos.ban_id);

                    var formaPagamentoRepository = new FormaPagamentoRepository(new MelbeTroContext());
                    var formaPagamento = formaPagamentoRepository.Buscar(f => f.ctc_id == contaCorrente.ctc_id && f.fpg_tipopagamento == (int)Domain.Enuns.FormaPagamento.BoletoBancario);

                    var definicaoBoletoRepository = new DefinicaoBoletoRepository(new MelbeTroContext());
                    var definicaoBoleto = definicaoBoletoRepository.Buscar(d => d.fpg_id == formaPagamento.fpg_id);

                    var boletoCarteira = repBoletoCarteira.Buscar(bc => bc.crt_id == definicaoBoleto.crt_id);

                    var repRemessa = new RemessaBoletoRepository(new MelbeTroContext());
                    // The remittance being downloaded, looked up by the id the caller passed in.
                    var remessaBanco = repRemessa.Buscar(rb => rb.rem_id == remessa.rem_id);

                    #endregion

                    var remessaRemessa = new Remessa();
                    remessaRemessa.TipoDocumento = boletoCarteira.crt_codigo;


                    // Every rebuilt boleto uses "01", whatever instruction code the link stored.
                    remessaRemessa.CodigoOcorrencia = "01";

                    if (pessoa.pes_fisicajuridica == 1)
                    {
                        var repFisica = new PessoaFisicaRepository(new MelbeTroContext());
                        var pFisica = repFisica.Buscar(pf => pf.pes_id == pessoa.pes_id);

                        numeroDoc = pFisica.pef_cpf.Numero;
                    }
                    else if (pessoa.pes_fisicajuridica == 2)
                    {
                        var repJuridica = new PessoaJuridicaRepository(new MelbeTroContext());
                        var pJuridica = repJuridica.Buscar(pj => pj.pes_id == pessoa.pes_id);

                        numeroDoc = pJuridica.pej_cnpj.Numero;                    
                    }
                    else        //estrangeiro
                    {
                        numeroDoc = pessoa.pes_idestrangeiro;
                    }

                    #region Conta bancaria
                    Cedente cedenteBoleto = new Cedente(local.loc_cnpj.Numero,
                                                   empresa.emp_razaosocial,
                                                   contaCorrente.ctc_numeroagencia,
                                                   contaCorrente.ctc_digitoverificadoragencia,
                                                   contaCorrente.ctc_numeroconta,
                                                   contaCorrente.ctc_digitoverificadorconta);

                    cedenteBoleto.Endereco = cedenteEndereco;

                    ContaBancaria cb = new ContaBancaria()
                    {
                        Agencia = contaCorrente.ctc_numeroagencia,
                        DigitoAgencia = contaCorrente.ctc_digitoverificadoragencia == null ? "" : contaCorrente.ctc_digitoverificadoragencia,
                        Conta = contaCorrente.ctc_numeroconta,
                        DigitoConta = contaCorrente.ctc_digitoverificadorconta,
                        OperacaConta = contaCorrente.ctc_operacaoconta
                    };

                    cedenteBoleto.ContaBancaria = cb;
                    #endregion

                    Sacado sacadoBoleto = new Sacado(numeroDoc, pessoa.pes_nome);

                    #region buscar endereco da pessoa
                    var repositoryPessoaEndereco = new PessoaEnderecoRepository(new MelbeTroContext());
                    PessoaEndereco pessoaEndereco = repositoryPessoaEndereco.Buscar(pe => pe.pes_id == pessoa.pes_id);

                    if (pessoaEndereco != null)
                    {
                        #region buscar o endereco
                        var enderecoPessoa = repLogradouroCidade.BuscarPorId(pessoaEndereco.lcd_id);
                        var lograPessoa = repLogradouro.BuscarPorId(enderecoPessoa.log_id);
                        var baiPessoa = repBairro.BuscarPorId((int)enderecoPessoa.bai_id.Value);
                        var cidPessoa = repCidade.BuscarPorId(enderecoPessoa.cid_id.Value);
                        var cepPessoa = repCep.BuscarPorId(enderecoPessoa.cep_id.Value);
                        var estPessoa = repEstado.BuscarPorId(cidPessoa.est_id);
                        #endregion
                        sacadoBoleto.Endereco.Numero = pessoaEndereco.pee_numero;
                        sacadoBoleto.Endereco.End = lograPessoa.log_logradouro;
                        sacadoBoleto.Endereco.Bairro = baiPessoa.bai_nome;
                        sacadoBoleto.Endereco.Cidade = cidPessoa.cid_descricao;
                        sacadoBoleto.Endereco.CEP = cepPessoa.cep_cep.CodigoCep;
                        sacadoBoleto.Endereco.UF = estPessoa.est_sigla;
                    }
                    else
                    {
                        sacadoBoleto.Endereco.Numero = "123";
                        sacadoBoleto.Endereco.End = "Endereco";
                        sacadoBoleto.Endereco.Bairro = "Bairro";
                        sacadoBoleto.Endereco.Cidade = "Cidade";
                        sacadoBoleto.Endereco.CEP = "98910000";
                        sacadoBoleto.Endereco.UF = "RS";
                    }
                    #endregion

                    BoletoBancario boletoBancario = new BoletoBancario();
                    boletoBancario.CodigoBanco = Convert.ToInt16(boletos.ban_id);

                    if (definicaoBoleto.dbl_numeroconvenio != "" && definicaoBoleto.dbl_numeroconvenio != null)
                    {
                        cedenteBoleto.Convenio = Convert.ToInt64(definicaoBoleto.dbl_numeroconvenio);
                    }

                    Banco banco = new Banco(Convert.ToInt16(bancoObj.ban_id));

                    BoletoAppService boletoAppService = new BoletoAppService();

                    // The link list here is only built; no isp_id is set because nothing is
                    // inserted.
                    ParcelaBoletoDTO parcelaDTO = new ParcelaBoletoDTO();
                    parcelaDTO.ban_id = boletos.ban_id;
                    parcelaDTO.bol_id = codigoBoleto;
                    parcelaDTO.prc_id = parcela.prc_id;

                    parcelaBoleto.Add(parcelaDTO);

                    var _geraRemessas = geraRemessas.Find(rem => rem.idBanco == boletos.ban_id);

                    if (_geraRemessas == null)
                    {
                        _geraRemessas = new GerarRemessasDTO();
                        _geraRemessas.idBanco = boletos.ban_id;
                        _geraRemessas.convenio = definicaoBoleto.dbl_numeroconvenio;
                        _geraRemessas.dataDocumento = boletos.bol_dataemissao;
                        _geraRemessas.nomeArquivo = definicaoBoleto.dbl_nomearquivoremessa;
                        _geraRemessas.valorTotalBoletos = 0;
                        _geraRemessas.padraoRemessa = definicaoBoleto.dbl_padraoarquivoremessa.Value;
                        _geraRemessas.contaCorrente = contaCorrente.ctc_numeroconta;

                        if (boletos.ban_id == "748")
                        {
                            _geraRemessas.extensaoArquivo = retornaExtensaoArquivo(boletos.ban_id);
                        }
                        else
                        {
                            _geraRemessas.extensaoArquivo = definicaoBoleto.dbl_extensaoarquivoremessa;
                        }

                        if (remessaBanco != null)
                        {
                            // The stored sequence is reused without adding one, so the rebuilt
                            // file carries the number of the remittance being downloaded.
                            _geraRemessas.numeroArquivoRemessa = (remessaBanco.rem_sequencia);
                        }
                        else
                        {
                            // With no stored remittance of that id, the sequence falls back to
                            // 1.
                            _geraRemessas.numeroArquivoRemessa = (_geraRemessas.numeroArquivoRemessa += 1);
                        }

                        geraRemessas.Add(_geraRemessas);
                    }

                    // Incluir o boleto
                    Boleto boleto = GerarDadosBanco(_geraRemessas, boletos, definicaoBoleto, cedenteBoleto, rrp, contaCorrente, boletoCarteira, banco, parcela);
                    boleto.Remessa = remessaRemessa;
                    boleto.Sacado = sacadoBoleto;
                    boleto.ContaBancaria = cb;

                    _geraRemessas.Boletos.Add(boleto);

                }
                List<String> listNomeArquivoRemessa = new List<string>();
                List<dynamic> dynamicListaNomeArquivoRemessa = new List<dynamic>();
                ZipFile zipFile = new ZipFile();
                zipFile.AlternateEncodingUsage = ZipOption.AsNecessary;

                foreach (GerarRemessasDTO geraRemessa in geraRemessas)
                {
                    bancos = new Banco(Convert.ToInt16(geraRemessa.idBanco));
                    Boletos boletosRemessa = new Boletos();
                    Boletos boletosRemessaPag2 = new Boletos();
                    Cedente cedenteremessa = new Cedente();
                    int zcont = 0;
                    foreach (Boleto geraBoleto in geraRemessa.Boletos)
                    {
                        zcont++;
                        cedenteremessa = geraBoleto.Cedente;
                        geraBoleto.Valida();

                        if (geraBoleto.Banco.Codigo == 237)
                        {
                            geraBoleto.NossoNumero = geraBoleto.NossoNumero.Replace("-", "").Replace("/", "");
                            geraBoleto.NossoNumero = geraBoleto.NossoNumero.Substring(3, 11);
                        }
                        else if (geraBoleto.Banco.Codigo == 104)
                        {
                            geraBoleto.NossoNumero = geraBoleto.NossoNumero.Replace("-", "");
                            geraBoleto.NossoNumero = geraBoleto.NossoNumero.Substring(2, 15);
                            geraBoleto.Carteira = "14";
                        }
                        else if (geraBoleto.Banco.Codigo == 33)
                        {
                            geraBoleto.NossoNumero = geraBoleto.NossoNumero.Replace("-", "").Replace("/", "");
                            geraBoleto.NossoNumero = geraBoleto.NossoNumero.Substring(0, geraBoleto.NossoNumero.Length - 1);
                        }
                        else if (geraBoleto.Banco.Codigo == 341)
                        {
                            geraBoleto.NossoNumero = geraBoleto.NossoNumero.Replace("-", "").Replace("/", "");
                            geraBoleto.NossoNumero = geraBoleto.NossoNumero.Substring(3);
                        }
                        else if (geraBoleto.Banco.Codigo == 1)
                        {
                            geraBoleto.NumeroControle = geraBoleto.NumeroDocumento;
                            geraBoleto.NossoNumero = geraBoleto.NossoNumero.Replace("-", "").Replace("/", "");
                        }
                        else
                        {
                            geraBoleto.NossoNumero = geraBoleto.NossoNumero.Replace("-", "").Replace("/", "");
                        }
                        boletosRemessa.Add(geraBoleto);
                    }

                    var repGeraNomeArquivoRemessaAppService = new GerarNomeArquivoRemessaAppService();

                    // The layout choice and convênio handling match GerarRemessa.
                    if (geraRemessa.padraoRemessa == 1)
                    {
                        new ArquivoRemessa(TipoArquivo.CNAB400).GerarArquivoRemessa(!string.IsNullOrEmpty(geraRemessa.convenio) ? geraRemessa.convenio : "0"
                                                , bancos, cedenteremessa, boletosRemessa, arquivoRemessa, geraRemessa.numeroArquivoRemessa);

                        // A name already stored on the remittance is kept; only an empty one is
                        // generated. The extension is overwritten for every group.
                        if (string.IsNullOrEmpty(remessa.rem_nomearquivoremessa))
                        {
                            remessa.rem_nomearquivoremessa = repGeraNomeArquivoRemessaAppService.GerarNomeArquivoRemessa(geraRemessa.idBanco, geraRemessa.contaCorrente);
                        }

                        remessa.extensaoArquivo = (geraRemessa.extensaoArquivo);
                    }
                    else
                    {
                        new ArquivoRemessa(TipoArquivo.CNAB240).GerarArquivoRemessa(geraRemessa.convenio, bancos, cedenteremessa, boletosRemessa, arquivoRemessa, geraRemessa.numeroArquivoRemessa);

                        if (string.IsNullOrEmpty(remessa.rem_nomearquivoremessa))
                        {
                            remessa.rem_nomearquivoremessa = repGeraNomeArquivoRemessaAppService.GerarNomeArquivoRemessa(geraRemessa.idBanco, geraRemessa.contaCorrente);
                        }

                        remessa.extensaoArquivo = (geraRemessa.extensaoArquivo);
                    }
                }

                return arquivoRemessa;
            }
        }
        #endregion

        #region GerarDadosBanco
        /// <summary>
        /// Builds the BoletoNet Boleto for one stored boleto, with per-bank rules for cedente code,
        /// nosso número, carteira, species and instruction class. It also adds the boleto's value
        /// to geraRemessa.valorTotalBoletos, and for 001 and 748 it sets codigoCedente. The fields
        /// shared by all banks, such as dates, barcode factor, acceptance, fine and interest, are
        /// set after the switch.
        /// </summary>
        public Boleto GerarDadosBanco(GerarRemessasDTO geraRemessa, MelbeTro.Domain.Entities.Boleto boletos, MelbeTro.Domain.Entities.DefinicaoBoleto definicaoBoleto,
                                        Cedente cedente, MelbeTro.Domain.Entities.ContaPagarReceber contaPagarReceber, MelbeTro.Domain.Entities.ContaCorrente contaCorrente
                                        , MelbeTro.Domain.Entities.BoletoCarteira boletoCarteira, Banco bancos, MelbeTro.Domain.Entities.Parcela parcela)
        {
            // A ban_id matching no case leaves this parameterless instance, with no bank, cedente
            // or value set, and the group total is not increased.
            Boleto boleto = new Boleto();
            string nossoNumeroCaixa;
            string unidadeAtendimento;

            // Matching is on the text code, so "1" would not hit "001".
            switch (boletos.ban_id)
            {
                // Banco do Brasil uses the bare account number as cedente code and the stored
                // nosso número unchanged.
                case "001":       //Banco do Brasil
                    cedente.Codigo = contaCorrente.ctc_numeroconta;
                    boleto.NumeroControle = contaPagarReceber.cpr_numerodocumento + boletos.bol_id;
                    boleto.VariacaoCarteira = "";
                    nossoNumeroCaixa = boletos.bol_nossonumero;
                    // The constructor receives due date, value, carteira code, nosso número and
                    // cedente; the fields after it are set on that new instance.
                    boleto = new Boleto(boletos.bol_datavencimento, boletos.bol_valor, boletoCarteira.crt_codigo, nossoNumeroCaixa, cedente);
                    boleto.NumeroDocumento = contaPagarReceber.cpr_numerodocumento;
                    boleto.Banco = bancos;
                    boleto.Instrucoes = new List<IInstrucao>() { new Instrucao_BancoBrasil() 
                                { Descricao = definicaoBoleto.dbl_mensagem1 + " " + definicaoBoleto.dbl_mensagem2 + " " + definicaoBoleto.dbl_mensagem3 + " " + definicaoBoleto.dbl_mensagemmora} 
                    };
                    // The species codes passed to each bank's EspecieDocumento class differ per
                    // bank: "2" here, "1" for Caixa and Itaú, "A" for Sicredi.
                    boleto.EspecieDocumento = new EspecieDocumento_BancoBrasil("2");
                    boleto.Cedente = cedente;
                    geraRemessa.codigoCedente = cedente.Codigo;
                    // For example, boletos of 100.00 and 250.50 in the same bank group leave
                    // 350.50 for IncluirRemessa.
                    geraRemessa.valorTotalBoletos = (geraRemessa.valorTotalBoletos + boletos.bol_valor);


                    // The interest type is passed as its number in text form, so type 2 becomes
                    // "2".
                    boleto.CodJurosMora = definicaoBoleto.dbl_tipojuromora.ToString();

                    break;
                case "104":       //caixa economica
                    // The account is left-padded to six digits, so "1234" becomes "001234".
                    cedente.Codigo = contaCorrente.ctc_numeroconta.PadLeft(6, '0');

                    nossoNumeroCaixa = boletos.bol_nossonumero.ToString().Replace("-", "");
                    // Carteira "CS" sends an empty nosso número. Otherwise the first 17 characters
                    // are kept after removing '-', and a shorter value throws
                    // ArgumentOutOfRangeException.
                    nossoNumeroCaixa = (boletoCarteira.crt_codigo.Equals("CS") ? "" : nossoNumeroCaixa.Substring(0, 17));

                    // Carteira "CR" is sent to BoletoNet as "RG"; every other code passes through.
                    boleto = new Boleto(boletos.bol_datavencimento, boletos.bol_valor, (boletoCarteira.crt_codigo.Equals("CR") ? "RG" : boletoCarteira.crt_codigo), nossoNumeroCaixa, cedente);
                    boleto.Banco = bancos;
                    boleto.NumeroDocumento = contaPagarReceber.cpr_numerodocumento;
                    boleto.Instrucoes = new List<IInstrucao>() { new Instrucao_Caixa() { 
                                    Descricao = definicaoBoleto.dbl_mensagem1 + " " + definicaoBoleto.dbl_mensagem2 + " " + definicaoBoleto.dbl_mensagem3 + " " + definicaoBoleto.dbl_mensagemmora 
                    } };
                    boleto.EspecieDocumento = new EspecieDocumento_Caixa("1");
                    boleto.Cedente = cedente;
                    geraRemessa.valorTotalBoletos = (geraRemessa.valorTotalBoletos + boletos.bol_valor);

                    boleto.CodJurosMora = definicaoBoleto.dbl_tipojuromora.ToString();

                    break;
                // Codes 204, 394, 036 and 237 all share the Bradesco rules and instruction
                // classes; only the Banco instance passed in differs.
                case "204":
                case "394":
                case "036":
                case "237":         //Bradesco
                    // The account is left-padded to seven digits, so "12345" becomes "0012345".
                    cedente.Codigo = contaCorrente.ctc_numeroconta.PadLeft(7, '0');     //bradesco
                    nossoNumeroCaixa = boletos.bol_nossonumero.Replace("/", "").Replace("-", "");
                    // Keeps 11 characters from the fourth, so the stripped value needs at least 14
                    // characters.
                    nossoNumeroCaixa = nossoNumeroCaixa.Substring(3, 11);

                    boleto = new Boleto(boletos.bol_datavencimento, boletos.bol_valor, boletoCarteira.crt_codigo, nossoNumeroCaixa, cedente);

                    boleto.Banco = bancos;
                    // The document number is padded to ten digits, so "123" becomes "0000000123".
                    // The control number carries the convênio.
                    boleto.NumeroDocumento = contaPagarReceber.cpr_numerodocumento.PadLeft(10, '0');
                    boleto.NumeroControle = definicaoBoleto.dbl_numeroconvenio;
                    boleto.Instrucoes = new List<IInstrucao>() { new Instrucao_Bradesco() { 
                                    Descricao = definicaoBoleto.dbl_mensagem1 + " " + definicaoBoleto.dbl_mensagem2 + " " + definicaoBoleto.dbl_mensagem3 + " " + definicaoBoleto.dbl_mensagemmora
                    } };
                    boleto.EspecieDocumento = new EspecieDocumento_Bradesco("2");
                    boleto.Cedente = cedente;
                    geraRemessa.valorTotalBoletos = (geraRemessa.valorTotalBoletos + boletos.bol_valor);

                    boleto.CodJurosMora = definicaoBoleto.dbl_tipojuromora.ToString();

                    break;
                case "748":         //Sicredi 
                    // The cedente code joins agency, unidade and the account padded to five. For
                    // example, agency "0101", unidade 23 and account "123" give "01012300123".
                    unidadeAtendimento = contaCorrente.ctc_unidadeatendimento.ToString();
                    cedente.Codigo = contaCorrente.ctc_numeroagencia + unidadeAtendimento + contaCorrente.ctc_numeroconta.PadLeft(5, '0');

                    // Keeps the first eight characters of the stripped nosso número; a shorter
                    // value throws.
                    nossoNumeroCaixa = boletos.bol_nossonumero.Replace("-", "").Replace("/", "").Substring(0, 8);

                    boleto = new Boleto(boletos.bol_datavencimento, boletos.bol_valor, boletoCarteira.crt_codigo,
                       nossoNumeroCaixa, cedente);

                    // Carteira "A" becomes "1", "C" becomes "3", and any other code passes through
                    // unchanged.
                    boleto.Carteira = (boletoCarteira.crt_codigo.Equals("A") ? "1" : boletoCarteira.crt_codigo.Equals("C") ? "3" : boletoCarteira.crt_codigo);

                    // Both callers assign the same cb object to the cedente and to the boleto, so
                    // this replaces ctc_operacaoconta with the unidade there as well.
                    cedente.ContaBancaria.OperacaConta = unidadeAtendimento;

                    boleto.Banco = bancos;
                    boleto.NumeroDocumento = contaPagarReceber.cpr_numerodocumento;
                    boleto.Instrucoes = new List<IInstrucao>() { new Instrucao_Sicredi() { 
                                Descricao = definicaoBoleto.dbl_mensagem1 + " " + definicaoBoleto.dbl_mensagem2 + " " + definicaoBoleto.dbl_mensagem3 + " " + definicaoBoleto.dbl_mensagemmora
                                } };
                    boleto.EspecieDocumento = new EspecieDocumento_Sicredi("A");
                    boleto.Cedente = cedente;
                    // Print model 2 selects "B"; any other value selects "A".
                    boleto.TipoImpressao = definicaoBoleto.dbl_modeloimpressao == 2 ? "B" : "A";
                    // Sicredi also carries the parcel number and the entry's total number of
                    // parcels.
                    boleto.NumeroParcela = parcela.prc_numeroparcela;
                    boleto.TotalParcela = contaPagarReceber.cpr_numeroparcelas;

                    geraRemessa.codigoCedente = cedente.Codigo;
                    geraRemessa.valorTotalBoletos = (geraRemessa.valorTotalBoletos + boletos.bol_valor);

                    boleto.CodJurosMora = definicaoBoleto.dbl_tipojuromora.ToString();

                    break;

                case "041":         //Banrisul
                    // The agency is left-padded to four digits before the account. For example,
                    // "12" and "3456789" give "00123456789".
                    cedente.Codigo = contaCorrente.ctc_numeroagencia.PadLeft(4, '0') + contaCorrente.ctc_numeroconta;

                    nossoNumeroCaixa = boletos.bol_nossonumero.Replace("-", "").Replace("/", "").Substring(0, 8);

                    boleto = new Boleto(boletos.bol_datavencimento, boletos.bol_valor, boletoCarteira.crt_codigo, nossoNumeroCaixa, cedente);
                    boleto.Banco = bancos;
                    boleto.NumeroDocumento = contaPagarReceber.cpr_numerodocumento;
                    boleto.Instrucoes = new List<IInstrucao>() { new Instrucao_Banrisul() { 
                                    Descricao = definicaoBoleto.dbl_mensagem1 + " " + definicaoBoleto.dbl_mensagem2 + " " + definicaoBoleto.dbl_mensagem3 + " " + definicaoBoleto.dbl_mensagemmora
                    } };

                    var especieDoc = new EspecieDocumento_Banrisul("2");
                    boleto.EspecieDocumento = especieDoc;
                    boleto.Cedente = cedente;
                    geraRemessa.valorTotalBoletos = (geraRemessa.valorTotalBoletos + boletos.bol_valor);

                    // Banrisul inverts the interest code: type 1 sends "0", and any other type
                    // sends "1".
                    boleto.CodJurosMora = (definicaoBoleto.dbl_tipojuromora.ToString().Equals("1") ? "0" : "1");

                    break;
                case "351":
                case "353":
                case "033":         //SANTANDER
                    // The code transmission is cleared, and the account is padded to seven digits
                    // as for Bradesco.
                    cedente.Codigo = contaCorrente.ctc_numeroconta.PadLeft(7, '0');
                    cedente.CodigoTransmissao = "";
                    nossoNumeroCaixa = boletos.bol_nossonumero.Replace("/", "").Replace("-", "");
                    nossoNumeroCaixa = nossoNumeroCaixa.Substring(0, 12);

                    // The carteira is fixed at "101", whatever the definition's carteira is.
                    boleto = new Boleto(boletos.bol_datavencimento, boletos.bol_valor, "101", nossoNumeroCaixa, cedente);
                    boleto.Banco = bancos;
                    boleto.NumeroDocumento = contaPagarReceber.cpr_numerodocumento;
                    boleto.Instrucoes = new List<IInstrucao>() { new Instrucao_Santander() { 
                                    Descricao = definicaoBoleto.dbl_mensagem1 + " " + definicaoBoleto.dbl_mensagem2 + " " + definicaoBoleto.dbl_mensagem3 + " " + definicaoBoleto.dbl_mensagemmora
                    } };
                    boleto.EspecieDocumento = new EspecieDocumento_Santander("2");
                    boleto.Cedente = cedente;
                    geraRemessa.valorTotalBoletos = (geraRemessa.valorTotalBoletos + boletos.bol_valor);

                    boleto.CodJurosMora = definicaoBoleto.dbl_tipojuromora.ToString();

                    break;

                case "341":         //itau 
                case "031":
                    // The account is padded to five digits. The nosso número loses its first three
                    // and its last character, so "109/12345678-9" gives "12345678".
                    cedente.Codigo = contaCorrente.ctc_numeroconta.PadLeft(5, '0');

                    nossoNumeroCaixa = boletos.bol_nossonumero.Replace("-", "").Replace("/", "");
                    nossoNumeroCaixa = nossoNumeroCaixa.Substring(3);
                    nossoNumeroCaixa = nossoNumeroCaixa.Substring(0, nossoNumeroCaixa.Length - 1);

                    boleto = new Boleto(boletos.bol_datavencimento, boletos.bol_valor, boletoCarteira.crt_codigo, nossoNumeroCaixa, cedente);
                    boleto.Banco = bancos;
                    boleto.NumeroDocumento = contaPagarReceber.cpr_numerodocumento;
                    boleto.Instrucoes = new List<IInstrucao>() { new Instrucao_Itau() { 
                                    Descricao = definicaoBoleto.dbl_mensagem1 + " " + definicaoBoleto.dbl_mensagem2 + " " + definicaoBoleto.dbl_mensagem3 + " " + definicaoBoleto.dbl_mensagemmora
                    } };
                    boleto.EspecieDocumento = new EspecieDocumento_Itau("1");
                    boleto.Cedente = cedente;
                    geraRemessa.valorTotalBoletos = (geraRemessa.valorTotalBoletos + boletos.bol_valor);

                    boleto.CodJurosMora = definicaoBoleto.dbl_tipojuromora.ToString();
                    break;
            }
            // Document and processing dates are both the boleto's issue date.
            boleto.DataDocumento = boletos.bol_dataemissao;
            boleto.DataProcessamento = boletos.bol_dataemissao;

            // The due-date factor stored with the boleto goes straight into the barcode, with the
            // currency set to Real.
            boleto.CodigoBarra.FatorVencimento = Convert.ToInt64(boletos.bol_fatorvencimento);
            boleto.Aceite = definicaoBoleto.dbl_aceite;
            boleto.CodigoBarra.Moeda = Convert.ToInt32(CodigoMoeda.Real);

            // PercMulta and JurosMora are set here for every definition. The branches below may
            // also set ValorMulta or PercJurosMora from the same source values.
            boleto.PercMulta = definicaoBoleto.dbl_valormulta;
            boleto.JurosMora = definicaoBoleto.dbl_percjuromora.Value;

            // Fine code 1 also sets ValorMulta, so both fine fields hold dbl_valormulta. Any other
            // code leaves only PercMulta.
            if (definicaoBoleto.dbl_codigomulta == 1)
            {
                boleto.ValorMulta = definicaoBoleto.dbl_valormulta;
            }
            else
            {
                boleto.PercMulta = definicaoBoleto.dbl_valormulta;
            }

            // Interest type 1 keeps only JurosMora, and type 2 also sets PercJurosMora. The .Value
            // read throws when the rate is null.
            if (definicaoBoleto.dbl_tipojuromora == 1)
            {
                boleto.JurosMora = definicaoBoleto.dbl_percjuromora.Value;
            }
            else if (definicaoBoleto.dbl_tipojuromora == 2)
            {
                boleto.PercJurosMora = definicaoBoleto.dbl_percjuromora.Value;
            }

            // Marks every boleto built here as ApenasRegistrar.
            boleto.ApenasRegistrar = true;

            return boleto;
        }
        #endregion

        #region InclusaoRemessa
        /// <summary>
        /// Inserts one RemessaBoleto and then a ParcelaBoleto for each link in parcelaBoleto whose
        /// bank equals codigoBanco. It returns the inserted remittance. The header and each link
        /// are committed separately, so a failure partway leaves the header and any earlier links
        /// stored.
        /// </summary>
        public RemessaBoleto IncluirRemessa(long codigoLocal, long codigoUsuario, string codigoBanco, int numeroRemessa, DateTime dataRemessa
            , string nomeArquivo, PadraoArquivoRemessa padraoArquivo, decimal totalRemessa, int quantidadeBoletos, List<ParcelaBoletoDTO> parcelaBoleto)
        {

            var repRemessa = new RemessaBoletoRepository(new MelbeTroContext());
            RemessaBoleto remessaBoleto = new RemessaBoleto(codigoLocal, codigoBanco, codigoUsuario, numeroRemessa, dataRemessa
                                                            , nomeArquivo, padraoArquivo, totalRemessa, quantidadeBoletos);

            // The header is committed before the links, and each link then reads
            // remessaBoleto.rem_id from this entity.
            repRemessa.Inserir(remessaBoleto);
            repRemessa.Commit();

            // The list holds links for every bank of the call. For example, links for 237 and 748
            // passed with codigoBanco "748" produce rows only for the 748 ones.
            foreach (ParcelaBoletoDTO parcelas in parcelaBoleto)
            {
                if (parcelas.ban_id == codigoBanco)
                {
                    IncluirParcelaBoleto(parcelas.bol_id, parcelas.prc_id, remessaBoleto.rem_id, parcelas.isp_id);
                }
            }
            return remessaBoleto;
        }

        /// <summary>
        /// Inserts and commits one link between parcel, boleto, remittance and instruction. The
        /// entity constructor takes the parcel id before the boleto id, the reverse of this
        /// method's parameters.
        /// </summary>
        public ParcelaBoleto IncluirParcelaBoleto(long codigoBoleto, long codigoParcela, long codigoRemessa, long codigoInstrucao)
        {
            var repParcelaBoleto = new ParcelaBoletoRepository(new MelbeTroContext());
            ParcelaBoleto parcelaBoleto = new ParcelaBoleto(codigoParcela, codigoBoleto, codigoRemessa) { isp_id = codigoInstrucao };

            repParcelaBoleto.Inserir(parcelaBoleto);
            repParcelaBoleto.Commit();

            return parcelaBoleto;
        }
        #endregion

        /// <summary>
        /// Returns the remittance with the given id when it still has parcels not in the Liquidada
        /// status. Without DISTINCT, it yields one identical row per such parcel.
        /// </summary>
        public IQueryable<RemessaBoletoDTO> ListaRemessaPorCodigo(long codigoRemessa)
        {
            MelbeTroContext context = new MelbeTroContext();
            var repositorio = new RepositoryBase<RemessaBoletoDTO>(context);
            string sql = @"Select RemessaBoleto.rem_id, RemessaBoleto.ban_id, RemessaBoleto.rem_datageracao, RemessaBoleto.rem_qtdeboletos, 
                            RemessaBoleto.rem_sequencia, RemessaBoleto.rem_valortotal,
                            RemessaBoleto.usu_id, Usuario.usu_nome, Banco.ban_logo, Banco.ban_descricao 
                            from RemessaBoleto
                            inner join Usuario on(Usuario.usu_id = RemessaBoleto.usu_id)
                            inner join Banco on(Banco.ban_id = RemessaBoleto.ban_id)
                            inner join ParcelaBoleto on(ParcelaBoleto.rem_id = RemessaBoleto.rem_id)
                            inner join Parcela on(Parcela.prc_id = ParcelaBoleto.prc_id)
                            where Parcela.prc_status <> " + ((int)Domain.Enuns.StatusParcela.Liquidada).ToString() +
                            " and RemessaBoleto.rem_id = " + codigoRemessa.ToString();

            // The id is appended to the SQL as a number, so no parameter list is passed.
            return repositorio.ComandoSql(sql);
        }

        #region Função para retornar a extensão do arquivo para banco Sicredi
        /// <summary>
        /// Both callers invoke this only for bank "748". When the lookup finds no matching
        /// remittance, the result is ".MDD".
        /// </summary>
        private string retornaExtensaoArquivo(string codigoBanco)
        {
            var repRemessa = new RemessaBoletoRepository(new MelbeTroContext()).Buscar(rm => rm.ban_id == codigoBanco && rm.rem_datageracao == DateTime.Now);
            string extensaoBanco = "";

            if (codigoBanco == "748")
            {
                if (repRemessa != null)
                {
                    if (repRemessa.ban_id.Count() > 9)
                    {
                        if (repRemessa.ban_id.Count() < 10)
                        {
                            extensaoBanco = "RM0";
                        }
                    }
                    else
                    {
                        extensaoBanco = "RM" + repRemessa.ban_id.Count() + 1;
                    }
                }
                else
                {
                    return extensaoBanco = ".MDD";
                }


                return extensaoBanco;
            }

            return extensaoBanco = ".MDD";

        }
        #endregion
    }
}
