/*
 * Imports transport carriers from a spreadsheet. The text after the first comma is base64-decoded,
 * ExcelHelper turns it into a DataTable, and rows are processed in order within one UnitOfWork
 * shared by every repository. Column A chooses between a natural person identified by CPF and a
 * legal entity identified by CNPJ. Either is looked up within the company and, when absent,
 * created with its PessoaFisica or PessoaJuridica record. Only newly created people receive phone,
 * e-mail and address, and a Transportador plus an optional vehicle is added when the person has no
 * carrier yet. The unit is committed after the last row; any exception rolls it back and is
 * returned as a ValidacaoImportacaoDTO, with row and column set for CPF, CNPJ and unknown-CEP
 * errors.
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
    /// <summary>
    /// Answers TipoEntidade for the name "transportador" and does all of its work in Importar.
    /// </summary>
    public class ImportarDadosTransportador : ImportarDados
    {
        private MelbeTroContext _contexto;

        public ImportarDadosTransportador(MelbeTroContext contexto = null)
        {
            // A null argument makes the class create its own MelbeTroContext.
            _contexto = contexto != null ?
                contexto : new MelbeTroContext();
        }

        /// <summary>
        /// Returns a DTO with possuiErro false only when every row was stored and committed. The
        /// empresa argument scopes the CPF, CNPJ and carrier lookups.
        /// </summary>
        public override ValidacaoImportacaoDTO Importar(int empresa, long local, string dados)

        {
            // Repositories built on unit.contexto share this unit, so their inserts are committed
            // or rolled back together.
            using (UnitOfWork unit = new UnitOfWork())
            {
                ValidacaoImportacaoDTO erro = new ValidacaoImportacaoDTO();
                // Stays false until a row-specific error is recorded, which tells the outer catch
                // not to overwrite that row, column and message.
                erro.possuiErro = false;

                try
                {
                    
                    //Pessoa
                    PessoaFisicaRepository pfsRepo = new PessoaFisicaRepository(unit.contexto);
                    PessoaJuridicaRepository pjuRepo = new PessoaJuridicaRepository(unit.contexto);
                    PessoaTelefoneRepository pptRepo = new PessoaTelefoneRepository(unit.contexto);
                    PessoaEnderecoRepository peeRepo = new PessoaEnderecoRepository(unit.contexto);
                    PessoaEmailRepository pemRepo = new PessoaEmailRepository(unit.contexto);
                    PessoaRepository pesRepo = new PessoaRepository(unit.contexto);

                    // Pessoa Auxiliares
                    CepRepository cepRepo = new CepRepository(unit.contexto);
                    LogradouroCidadeRepository lcdRepo = new LogradouroCidadeRepository(unit.contexto);

                    //Transportador
                    TransportadorRepository traRepo = new TransportadorRepository(unit.contexto);
                    TransportadorVeiculoRepository trvRepo = new TransportadorVeiculoRepository(unit.contexto);

                    // Only the segment after the first comma is decoded. A missing comma or
                    // malformed base64 throws and lands in the generic error branch.
                    byte[] array =
                        Convert.FromBase64String(dados.Split(',')[1]);

                    var data = ExcelHelper.PlanilhaParaDataTable(array);

                    // The counter is incremented before use, so the first DataRow is reported as
                    // row 4.
                    int linha = 3;
                    foreach (DataRow item in data.Rows)
                    {
                        linha++;

                        // Set to true once the person already existed. Phone, e-mail and address
                        // are then skipped, so a reused person gets no second set of contact
                        // records.
                        bool tipoPessoa = false;
                        Pessoa pessoa = null;
                        // int.Parse throws on empty or non-numeric text, aborting the import with
                        // only the exception message. A value of 1 selects the CPF branch; every
                        // other number, for example 2, selects the CNPJ branch.
                        int tipoPessoaFisicaJuridica = int.Parse(item[0].ToString());

                        if (tipoPessoaFisicaJuridica == 1)
                        {
                            CPF cpf = new CPF("");

                            #region CPF
                            // An invalid CPF in column B throws. The catch stores the row, column
                            // B and the message, then rethrows so the import stops and rolls back
                            // with those details.
                            try
                            {
                                cpf = new CPF(item[1].ToString());
                            }
                            catch (Exception ex)
                            {
                                erro.linha = linha;
                                erro.campo = "B";
                                erro.mensagem = ex.Message;
                                erro.possuiErro = true;
                                throw ex;
                            }
                            #endregion

                            // A CPF already stored for this empresa reuses that person; otherwise
                            // a new Pessoa named from column D is created.
                            PessoaFisica pef = pfsRepo.Buscar(p =>
                                p.Pessoa.emp_id == empresa && p.pef_cpf.Numero == cpf.Numero);
                            if (pef == null)
                            {
                                tipoPessoa = false;

                                //Pessoa
                                string nome = item[3].ToString();

                                // The number from column A is cast to FisicaJuridica, so 1 becomes
                                // (FisicaJuridica)1. Both dates are today's date without a time
                                // part.
                                pessoa = new Pessoa(
                                    empresa,
                                    nome,
                                    (FisicaJuridica)tipoPessoaFisicaJuridica,
                                    DateTime.Today,
                                    DateTime.Today,
                                    true,
                                    false,
                                    false,
                                    false,
                                    true,
                                    false,
                                    false,
                                    null,
                                    false,
                                    false,
                                    false
                                );
                                // Saved before pes_id is passed to the records that follow.
                                pesRepo.Inserir(pessoa);
                                pesRepo.Salvar();

                                #region Pessoa Fisica
                                // pef_id_usuario and pes_id_colaborador stay null whatever columns
                                // G and J contain.
                                int? pef_id_usuario = null;
                                if (!String.IsNullOrEmpty(item[6].ToString()))
                                {
                                    item[6].ToString();
                                }

                                int? pes_id_colaborador = null;
                                if (!String.IsNullOrEmpty(item[9].ToString()))
                                {
                                    item[9].ToString();
                                }

                                // Sex, nickname, history and spouse are taken as text from columns
                                // I, F, H and K without conversion; an empty cell gives an empty
                                // string.
                                string pefSexo = item[8].ToString();
                                string pefApelido = item[5].ToString();
                                string pefHistorico = item[7].ToString();
                                string pef_conjuge = item[10].ToString();
                                decimal pefQtdeFilhos = 0;
                                Boolean pef_filhos_estudam = false;

                                // Arguments are positional, so their order here decides which
                                // PessoaFisica field receives each value.
                                PessoaFisica peFisica = new PessoaFisica(pessoa.pes_id,
                                    pef_id_usuario,
                                    null,
                                    pes_id_colaborador,
                                    DateTime.Now,
                                    pefApelido,
                                    cpf,
                                    pefHistorico,
                                    pefSexo,
                                    null,
                                    pef_conjuge,
                                    null,
                                    null,
                                    null,
                                    pefQtdeFilhos,
                                    pef_filhos_estudam
                                );

                                pfsRepo.Inserir(peFisica);
                                pfsRepo.Salvar();
                                #endregion

                            }
                            else
                            {
                                // The existing person is reloaded, and tipoPessoa is set so the
                                // contact and address steps below are skipped.
                                pessoa = pesRepo.BuscarPorId(pef.pes_id);
                                tipoPessoa = true;
                            }
                        }
                        else
                        {

                            #region CNPJ
                            CNPJ cnpj = new CNPJ("");
                            // An invalid CNPJ in column C throws. The catch stores the row, column
                            // C and the message, then rethrows so the whole import rolls back.
                            try
                            {
                                cnpj = new CNPJ(item[2].ToString());
                            }
                            catch (Exception ex)
                            {
                                erro.campo = "C";
                                erro.linha = linha;
                                erro.mensagem = ex.Message;
                                erro.possuiErro = true;
                                throw ex;
                            }

                            #endregion

                            // Matching is by company and CNPJ number; a CNPJ already stored reuses
                            // that person instead of creating one.
                            PessoaJuridica pej = pjuRepo.Buscar(p =>
                                p.Pessoa.emp_id == empresa &&
                                p.pej_cnpj.Numero == cnpj.Numero);
                            if (pej == null)
                            {
                                tipoPessoa = false;

                                //Pessoa
                                string pes_nome = item[3].ToString();

                                pessoa = new Pessoa(
                                    empresa,
                                    pes_nome,
                                    (FisicaJuridica)tipoPessoaFisicaJuridica,
                                    DateTime.Today,
                                    DateTime.Today,
                                    true,
                                    false,
                                    false,
                                    false,
                                    true,
                                    false,
                                    false,
                                    null,
                                    false,
                                    false,
                                    false
                                );
                                // Saved before pes_id is passed to the PessoaJuridica and later
                                // records.
                                pesRepo.Inserir(pessoa);
                                pesRepo.Salvar();

                                #region Pessoa Juridica
                                // The state registration is built from columns N and AC.
                                InscricaoEstadual pej_ie_rg = new InscricaoEstadual(item[13].ToString(), item[28].ToString());

                                if (!String.IsNullOrEmpty(item[12].ToString()))
                                {
                                    item[12].ToString();
                                }

                                string pej_fantasia = item[4].ToString();
                                string pej_im = item[14].ToString();
                                // Column AK supplies this e-mail and also the PessoaEmail created
                                // below for the same person.
                                Email pej_correiop = new Email(item[36].ToString());
                                bool pej_empresa = false;

                                PessoaJuridica peJuridica = new PessoaJuridica(
                                    pessoa.pes_id,
                                    null,
                                    cnpj,
                                    pej_ie_rg,
                                    pej_fantasia,
                                    pej_im,
                                    null,
                                    pej_correiop,
                                    pej_empresa,
                                    null,
                                    false
                                );

                                pjuRepo.Inserir(peJuridica);
                                pjuRepo.Salvar();
                                #endregion
                            }
                            else
                            {
                                // The existing legal entity's Pessoa is reloaded and marked as
                                // reused.
                                pessoa = pesRepo.BuscarPorId(pej.pes_id);
                                tipoPessoa = true;
                            }

                        }

                        #region PessoaTelefone

                        // Phone, e-mail and address are written only for a person created in this
                        // row; a reused person keeps what is already stored.
                        if (!tipoPessoa)
                        {

                            // Phone type comes from column AI and defaults to 2 when empty.
                            // Non-numeric text makes Convert.ToInt32 throw, ending the import with
                            // only the exception message. DDD, number and characteristic come from
                            // AF, AG and AJ as text.
                            int pptNumeroTelefone = !String.IsNullOrEmpty(item[34].ToString()) ?
                                Convert.ToInt32(item[34].ToString()) :
                                2;

                            string pptDdd = item[31].ToString();
                            string pptNumero = item[32].ToString();
                            string pptCaracteristica = item[35].ToString();
                            // Column AH: empty gives true; otherwise the value is true only for
                            // "SIM" in any case, for example "Sim", and false for other text.
                            bool pptRecado = !String.IsNullOrEmpty(item[33].ToString()) ?
                                item[33].ToString().ToUpper().Equals("SIM") ?
                                true :
                                false :
                                true;

                            PessoaTelefone pessoaTelefone = new PessoaTelefone(
                                pessoa.pes_id,
                                pptNumeroTelefone,
                                pptDdd,
                                pptNumero,
                                pptRecado,
                                pptCaracteristica,
                                true
                            );

                            pptRepo.Inserir(pessoaTelefone);
                            pptRepo.Salvar();

                            #endregion

                            #region PessoaEmail
                            Email pemEmail = new Email(item[36].ToString());
                            // Columns AL to AR are upper-cased and compared with "SIM". An empty
                            // cell gives false for AN to AR but true for AL and AM.
                            bool pemFinanceiro = !String.IsNullOrEmpty(item[42].ToString()) ?
                                item[42].ToString().ToUpper().Equals("SIM") ?
                                true :
                                false :
                                false;

                            bool pemConfNota = !String.IsNullOrEmpty(item[43].ToString()) ?
                                item[43].ToString().ToUpper().Equals("SIM") ?
                                true :
                                false :
                                false;

                            bool pemDupNeg = !String.IsNullOrEmpty(item[39].ToString()) ?
                                item[39].ToString().ToUpper().Equals("SIM") ?
                                true :
                                false :
                                false;

                            bool pemFormAv = !String.IsNullOrEmpty(item[40].ToString()) ?
                                item[40].ToString().ToUpper().Equals("SIM") ?
                                true :
                                false :
                                false;

                            bool pemFatura = !String.IsNullOrEmpty(item[41].ToString()) ?
                                item[41].ToString().ToUpper().Equals("SIM") ?
                                true :
                                false :
                                false;

                            bool pemTransportador = !String.IsNullOrEmpty(item[38].ToString()) ?
                                item[38].ToString().ToUpper().Equals("SIM") ?
                                true :
                                false :
                                true;


                            bool pemCaptaPapel = !String.IsNullOrEmpty(item[37].ToString()) ?
                                item[37].ToString().ToUpper().Equals("SIM") ?
                                true :
                                false :
                                true;

                            // Arguments are positional, so this order, not the column order,
                            // decides which flag each column sets.
                            PessoaEmail pessoaEmail = new PessoaEmail
                                (
                                    pessoa.pes_id,
                                    pemEmail,
                                    pemFinanceiro,
                                    pemConfNota,
                                    pemDupNeg,
                                    pemFormAv,
                                    pemFatura,
                                    pemTransportador,
                                    pemCaptaPapel
                                );

                            pemRepo.Inserir(pessoaEmail);
                            pemRepo.Salvar();
                            #endregion

                            #region Dados da CIDADE do Endereco

                            // Column AA must name a stored CEP. If none matches, the row, column
                            // AA and a message naming the code are recorded and thrown, which
                            // rolls back the whole import.
                            string pen_cep = item[26].ToString();
                            Cep cepVo = cepRepo.Buscar(c => c.cep_cep.CodigoCep.Equals(pen_cep));
                            if (cepVo == null)
                            {
                                erro.linha = linha;
                                erro.campo = "AA";
                                erro.mensagem = "CEP não encontrado: " + pen_cep;
                                erro.possuiErro = true;
                                throw new Exception(erro.mensagem);
                            }

                            // The LogradouroCidade is found through its CEP code, and none is
                            // created here, so the CEP must already be linked to one.
                            LogradouroCidade lcdVo = lcdRepo.Buscar(r =>
                                r.Cep.cep_cep.CodigoCep == cepVo.cep_cep.CodigoCep);

                            #endregion

                            #region PessoaEndereco
                            // Address type comes from column AD and defaults to 2. Number,
                            // complement and characteristic come from Z, AE and Y, and the
                            // receiving and delivery flags are both true.
                            int pesen_tipo = !String.IsNullOrEmpty(item[29].ToString()) ?
                                Convert.ToInt32(item[29].ToString()) :
                                2;

                            String pen_numero = item[25].ToString();
                            string pen_complemento = item[30].ToString();
                            String penCaracteristica = item[24].ToString();

                            PessoaEndereco end = new PessoaEndereco(
                                pesen_tipo,
                                pessoa.pes_id,
                                lcdVo.lcd_id,
                                pen_numero,
                                pen_complemento,
                                true,
                                true,
                                penCaracteristica, null, null
                            );

                            peeRepo.Inserir(end);
                            peeRepo.Salvar();
                            #endregion

                        }

                        #region Transportador

                        // A carrier is added only when this person has none in the company. This
                        // check also runs for reused people, so an existing person without a
                        // carrier still gets one.
                        if (traRepo.Buscar(tra =>
                                tra.Pessoa.emp_id == empresa &&
                                tra.pes_id == pessoa.pes_id) == null)
                        {

                            // TryParse results are not checked: empty or unparseable text in S or
                            // T leaves 0. Parsing uses the invariant culture, so "12.5" gives 12.5
                            // and a comma is read as a group separator.
                            decimal traValorCombustivelFrete = 0;
                            decimal traKmTransprotadorFrete = 0;

                            if (!String.IsNullOrEmpty(item[19].ToString()))
                            {
                                Decimal.TryParse(item[19].ToString(), System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out traValorCombustivelFrete);
                            }
                            if (!String.IsNullOrEmpty(item[18].ToString()))
                            {
                                Decimal.TryParse(item[18].ToString(), System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out traKmTransprotadorFrete);
                            }

                            // Columns R and Q default to 7 and 1. The numbers are cast straight to
                            // TipoTransporteInternacional and FretePorConta, and such a cast
                            // accepts any integer; non-numeric text makes Convert.ToInt32 throw.
                            int trn_transp_internacional = 7;
                            if (!String.IsNullOrEmpty(item[17].ToString()))
                            {
                                trn_transp_internacional = Convert.ToInt32(item[17].ToString());
                            }

                            int trn_frete_conta = 1;
                            if (!String.IsNullOrEmpty(item[16].ToString()))
                            {
                                trn_frete_conta = Convert.ToInt32(item[16].ToString());
                            }

                            // RNTRC and observation are always stored empty.
                            string traRntrc = "";
                            string traObservacao = "";

                            Transportador trans = new Transportador(
                                pessoa.pes_id,
                                traRntrc,
                                (FretePorConta)trn_frete_conta,
                                (TipoTransporteInternacional)trn_transp_internacional,
                                traObservacao,
                                traKmTransprotadorFrete,
                                traValorCombustivelFrete,
                                true
                            );

                            // Saved before trans.trn_id is passed to the vehicle.
                            traRepo.Inserir(trans);
                            traRepo.Salvar();

                            #region VEÍCULO

                            bool traPlacaMercosul = !String.IsNullOrEmpty(item[49].ToString()) ?
                                item[49].ToString().ToUpper().Equals("SIM") ? true : false
                                : true;

                            // Vehicle data comes from columns AS (UF), AT (plate), AU
                            // (certificate), AV (RENAVAM) and AW (observation).
                            string uff_uf = item[44].ToString();
                            string traPlaca = item[45].ToString();
                            string traCertificado = item[46].ToString();
                            string traRenavam = item[47].ToString();
                            string pdv_obs = item[48].ToString();

                            // The vehicle is written only when UF, plate, certificate and RENAVAM
                            // are all filled; a row with any of them empty gets a carrier without
                            // a vehicle.
                            if (!String.IsNullOrEmpty(uff_uf) && !String.IsNullOrEmpty(traPlaca)
                                && !String.IsNullOrEmpty(traCertificado) && !String.IsNullOrEmpty(traRenavam))
                            {

                                TransportadorVeiculo tvr = new TransportadorVeiculo(
                                    trans.trn_id,
                                    traPlaca,
                                    uff_uf,
                                    pdv_obs,
                                    true,
                                    null,
                                    null,
                                    traCertificado);
                                trvRepo.Inserir(tvr);
                                trvRepo.Salvar();
                            }

                            #endregion Fim VEÍCULO

                        }
                        #endregion
                    }
                    // Reached only after every row succeeded, with possuiErro still false.
                    unit.Commit();
                    return erro;
                }
                catch (Exception ex)
                {

                    // Row-specific errors keep their row, column and message; any other exception
                    // supplies only its message.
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
            // The name is lower-cased first, so "Transportador" matches; a null name throws.
            return entidade.ToLower() == "transportador";
        }

    }
}
