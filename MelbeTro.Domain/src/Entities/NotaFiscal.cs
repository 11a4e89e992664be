/*
 * Holds the header of a fiscal invoice: ids of related records, status and type codes, dates,
 * number and key, and a copy of the recipient's name, address and registrations. Almost every
 * property has a private setter and is written through a matching public Set method. A few of
 * those methods check ranges through Guard, and others reshape input by cutting strings, turning a
 * null country code into 0 or passing the document number through the CNPJ or CPF value object.
 * DataMember marks decide which properties a data-contract serializer writes. The navigation
 * references and collections are kept apart from the id fields.
 */
using MelbeTro.Domain.Enuns;
using MelbeTro.Domain.ValueObjects;
using MelbeTro.Helpers;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    /// <summary>
    /// Invoice header; setters keep the rules below, and the constructor runs them all, so a
    /// failing guard aborts construction.
    /// </summary>
    [DataContract]
    public class NotaFiscal : EntidadeSincro
    {
        /// <summary>
        /// The primary key has a public setter and the public constructor never assigns it, so it
        /// keeps its default of 0 until the caller or the persistence layer sets it.
        /// </summary>
        [DataMember]
        public long ntf_id { get; set; }
        [DataMember]
        public bool ntf_nroinutilizadosefaz { get; private set; }
        /// <summary>
        /// Filled only from the optional idListaPreco constructor argument or SetLtp_id, and never
        /// checked, so it stays null unless one of them gives a value.
        /// </summary>
        [DataMember]
        public long? ltp_id { get; private set; }

        [DataMember]
        public long loc_id { get; private set; }

        [DataMember]
        public long? pes_id { get; private set; }

        [DataMember]
        public long? ven_id { get; private set; }

        [DataMember]
        public long? ope_id { get; private set; }

        [DataMember]
        public long? ser_id { get; private set; }

        /// <summary>
        /// The setter is public, so assigning this property directly skips the negative-value guard
        /// in SetNtf_serie, which runs only when that method is called.
        /// </summary>
        [DataMember]
        public int ntf_serie { get; set; }

        [DataMember]
        public int ntf_ambiente { get; private set; }

        [DataMember]
        public int ntf_status { get; private set; }

        [DataMember]
        public DateTime ntf_dataemissao { get; private set; }

        [DataMember]
        public DateTime ntf_datainclusao { get; private set; }

        /// <summary>
        /// Nullable in storage, but SetNtf_dhsaient takes a non-nullable DateTime, so no Set method
        /// can clear it back to null once it holds a value.
        /// </summary>
        [DataMember]
        public DateTime? ntf_dhsaient { get; private set; }

        [DataMember]
        public int ntf_tipooperacao { get; private set; }

        /// <summary>
        /// Guarded only against negatives in SetNtf_numero, so no uniqueness or sequence rule is
        /// enforced on this object itself.
        /// </summary>
        [DataMember]
        public long ntf_numero { get; private set; }

        [DataMember]
        public string ntf_chavenfe { get; private set; }

        [DataMember]
        public int ntf_identificadordestino { get; private set; }

        [DataMember]
        public int ntf_tipoemissao { get; private set; }

        [DataMember]
        public string ntf_cnpjcpfdest { get; private set; }

        [DataMember]
        public string ntf_idestrangeirodest { get; private set; }

        [DataMember]
        public string ntf_nomedest { get; private set; }

        [DataMember]
        public string ntf_logradourodest { get; private set; }

        [DataMember]
        public string ntf_numeroenderecodest { get; private set; }

        [DataMember]
        public string ntf_complementodest { get; private set; }

        [DataMember]
        public string ntf_bairrodest { get; private set; }

        [DataMember]
        public int ntf_codigoibgemundest { get; private set; }

        [DataMember]
        public string ntf_municipiodest { get; private set; }

        [DataMember]
        public string ntf_ufdest { get; private set; }

        /// <summary>
        /// The CEP value object is stored as received, with no null check in this class, so any
        /// rules it has live in the CEP type.
        /// </summary>
        [DataMember]
        public CEP ntf_cepdest { get; private set; }

        /// <summary>
        /// Never null, because SetNtf_bacenPaisDest maps a missing code to 0, so 0 here can mean
        /// either a zero code or no country given.
        /// </summary>
        [DataMember]
        public int ntf_bacenpaisdest { get; private set; }

        [DataMember]
        public string ntf_paisdest { get; private set; }

        [DataMember]
        public string ntf_telefonedest { get; private set; }

        /// <summary>
        /// Stored as given by SetNtf_ieDest, with no guard or null check in this class.
        /// </summary>
        [DataMember]
        public InscricaoEstadual ntf_iedest { get; private set; }

        [DataMember]
        public string ntf_inscsuframadest { get; private set; }

        [DataMember]
        public string ntf_inscmunicipaldest { get; private set; }

        /// <summary>
        /// Like the CEP and the state registration, this value object is kept as passed and may be
        /// null.
        /// </summary>
        [DataMember]
        public Email ntf_emaildest { get; private set; }

        [DataMember]
        public int ntf_modalidadefrete { get; private set; }

        [DataMember]
        public string ntf_infadicionalfisco { get; private set; }

        [DataMember]
        public string ntf_infcomplementar { get; private set; }

        [DataMember]
        public string ntf_modelo { get; private set; }

        /// <summary>
        /// Not a DataMember, so it is dropped when the object is serialized through the data
        /// contract.
        /// </summary>
        public int? ntf_finalidade { get; private set; }

        [DataMember]
        public string ntf_protocolonfe { get; private set; }

        [DataMember]
        public int ntf_tiponota { get; private set; }

        [DataMember]
        public long? odc_id { get; private set; }

        [DataMember]
        public long? pop_id { get; private set; }

        /// <summary>
        /// The status code and the message in ntf_xmotivo are set independently and never checked
        /// against each other, so either can be null while the other holds a value.
        /// </summary>
        [DataMember]
        public int? ntf_cstat { get; private set; }

        [DataMember]
        public string ntf_xmotivo { get; private set; }
        [DataMember]
        public bool ntf_docfiscal { get; private set; }

        /// <summary>
        /// Also left out of the data contract, like ntf_finalidade and pdv_id.
        /// </summary>
        public int? ntf_precoutilizado { get; private set; }

        /// <summary>
        /// Stays null unless the optional guid argument or SetNtf_guid provides one, because no Set
        /// method generates a value.
        /// </summary>
        [DataMember]
        public Guid? ntf_guid { get; private set; }

        [DataMember]
        public int ntf_indicadorpresenca { get; private set; }

        [DataMember]
        public int ntf_consumidorfinal { get; private set; }

        [DataMember]
        public int? ntf_tipolancamento { get; private set; }

        [DataMember]
        public DateTime? ntf_dataautorizacao { get; private set; }

        /// <summary>
        /// Missing from both the data contract and the constructor parameters, so it is set only by
        /// calling SetPdv_id after construction.
        /// </summary>
        public long? pdv_id { get; private set; }

        /// <summary>
        /// None of these references is a DataMember, and the Set methods for the matching ids leave
        /// them alone, so changing loc_id through SetLoc_id does not update Local.
        /// </summary>
        public virtual Local Local { get; set; }
        public virtual Pessoa Pessoa { get; set; }
        public virtual Vendedor Vendedor { get; set; }
        public virtual OperacaoFiscal OperacaoFiscal { get; set; }
        public virtual SerieFiscal SerieFiscal { get; set; }
        public virtual OperacaoDebitoCredito OperacaoDebitoCredito { get; set; }
        public virtual PessoaOrgaoPublico PessoaOrgaoPublico { get; set; }

        /// <summary>
        /// Collections without DataMember, such as this one and ControleLoteRps, are left out of
        /// data-contract serialization.
        /// </summary>
        public virtual ICollection<Cte> cte { get; set; }

        public virtual ICollection<ControleLoteRps> ControleLoteRps { get; set; }

        /// <summary>
        /// Only four collections carry DataMember: the payment forms, ContaPagarReceber,
        /// RecebimentosCartao and EventoNfcom. These are the only related lists written with the
        /// header.
        /// </summary>
        [DataMember]
        public virtual ICollection<NotaFiscalFormaPgto> NotasFiscaisFormasPgtos { get; set; }
        public virtual ICollection<NfeCteReferenciada> NfeCteReferenciadas { get; set; }
        /// <summary>
        /// Both this and NfeCteReferenciadas hold NfeCteReferenciada rows. They are separate lists
        /// on the same entity type, and this class never fills or links either of them.
        /// </summary>
        public virtual ICollection<NfeCteReferenciada> NfeCteReferenciadasOrigem { get; set; }
        public virtual ICollection<NfpReferenciada> NfpReferenciadas { get; set; }
        /// <summary>
        /// The item lines are not DataMember, so a serialized header carries its payment forms and
        /// receivables but not its items.
        /// </summary>
        public virtual ICollection<NotaFiscalItem> NotasFiscaisItens { get; set; }
        public virtual ICollection<NfTransporte> NfTransportes { get; set; }

        [DataMember]
        public virtual ICollection<ContaPagarReceber> ContaPagarReceber { get; set; }

        public virtual ICollection<AntecipacaoClienteFornecedor> AntecipacoesClienteFornecedor { get; set; }
        public virtual ICollection<AntecipacaoMovimento> AntecipacoesMovimentos { get; set; }

        [DataMember]
        public virtual ICollection<RecebimentoCartao> RecebimentosCartao { get; set; }
        public virtual ICollection<ControleVef> ControleVef { get; set; }
        public virtual ICollection<ControleConsignacao> ControleConsignacao { get; set; }

        [DataMember]
        public virtual ICollection<EventosNfcom> EventoNfcom { get; set; }

        public virtual ICollection<FaturaContrato> FaturaContrato { get; set; }

        public virtual ICollection<SeguroAverbacao> SeguroAverbacao { get; set; }


        /// <summary>
        /// No Set method writes this reference, so it can point to a different record than pdv_id
        /// unless the caller keeps the two in step.
        /// </summary>
        public virtual Pdv Pdv { get; set; }

        /// <summary>
        /// Parameterless constructor for the persistence layer and deserializer; no guard runs, so
        /// loaded rows are not revalidated.
        /// </summary>
        protected NotaFiscal()
        {

        }

        /// <summary>
        /// pdv_id is only set through SetPdv_id.
        /// </summary>
        public NotaFiscal(
                            long idLocal,
                            long? idDestinatario,
                            long? idVendedor,
                            long? idOperacaoFiscal,
                            long? idSerieFiscal,
                            TipoAmbiente ambienteNotaFiscal,
                            int status,
                            DateTime dataEmissao,
                            DateTime dataInclusao,
                            DateTime dataHoraEntradaSaidaMercadoria,
                            TipoNFe tipoOperacao,
                            long numeroNotaFiscal,
                            string chaveNotaFiscal,
                            IdentificadorDestino identificadorDestino,
                            TipoEmissao tipoEmissao,
                            string cnpjCpfDestinatario,
                            string idEstrangeiroDestinatario,
                            string nomeDestinatario,
                            string logradouroDestinatario,
                            string numeroEnderecoDestinatario,
                            string complementoDestinatario,
                            string bairroDestinatario,
                            int codigoIbgeMunicipioDestinatario,
                            string municipioDestinatario,
                            string ufDestinatario,
                            CEP cepDestinatario,
                            int? bacenPaisDestinatario,
                            string paisDestinatario,
                            string telefoneDestinatario,
                            InscricaoEstadual ieDestinatario,
                            string inscricaoSuframaDestinatario,
                            string inscricaoMunicipalDestinatario,
                            Email emailDestinatario,
                            ModalidadeFrete modalidadeFrete,
                            string infadicionalFisco,
                            string infComplementar,
                            int serieFiscal,
                            string modeloNota,
                            FinalidadeNfe? finalidade,
                            string protocolonfe,
                            TipoNota tipoNota,
                            long? operacaoAjuste,
                            long? pessoaOrgaoPublico,
                            int? cstat,
                            string xmotivo,
                            bool nroInutilizadoSefaz = false,
                            bool docFiscal = true,
                            int? precoutilizado = null,
                            long? idListaPreco = null,
                            Guid? guid = null,
                            IndicadorPresenca indicadorPresenca = IndicadorPresenca.NaoAplica,
                            ConsumidorFinal consumidorfinal = ConsumidorFinal.cfConsumidorFinal,
                            DateTime? dataAutorizacao = null

            )
        {
            // The guards run in this order, so the first failing one decides the message, and
            // because it throws, the constructor never returns a half-built object. For example, a
            // valid idLocal with ambiente 3 passes SetLoc_id and then throws in SetNtf_ambiente.
            SetLoc_id(idLocal);
            SetPes_id(idDestinatario);
            SetVen_id(idVendedor);
            SetOpe_id(idOperacaoFiscal);
            SetSer_id(idSerieFiscal);
            // Enum casts feed the range guards, so an enum member outside the guarded range throws
            // here.
            SetNtf_ambiente((int)ambienteNotaFiscal);
            // A negative status throws before any date, number or recipient field is reached.
            SetNtf_status(status);
            SetNtf_dataEmissao(dataEmissao);
            SetNtf_dataInclusao(dataInclusao);
            // Stored into a nullable field, yet this path always fills it because the parameter is
            // not nullable.
            SetNtf_dhsaient(dataHoraEntradaSaidaMercadoria);
            // A TipoNFe member whose integer value is outside 0 to 1 throws here, even though the
            // enum type itself allows it.
            SetNtf_tipoOperacao((int)tipoOperacao);
            SetNtf_numero(numeroNotaFiscal);
            // The key is kept as given, with no length or format check, so an empty or null key is
            // accepted.
            SetNtf_chaveNfe(chaveNotaFiscal);
            SetNtf_identificadorDestino((int)identificadorDestino);
            SetNtf_tipoEmissao((int)tipoEmissao);
            // From here to SetNtf_emailDest the recipient fields are copied. Only the document
            // number, name and street are reshaped, and the rest are stored unchanged.
            SetNtf_cnpjCpfDest(cnpjCpfDestinatario);
            SetNtf_idEstrangeiroDest(idEstrangeiroDestinatario);
            SetNtf_nomedDest(nomeDestinatario);
            SetNtf_logradouroDest(logradouroDestinatario);
            SetNtf_numeroEnderecoDest(numeroEnderecoDestinatario);
            SetNtf_complementoDest(complementoDestinatario);
            SetNtf_bairroDest(bairroDestinatario);
            SetNtf_codigoIbgeMundest(codigoIbgeMunicipioDestinatario);
            SetNtf_municipioDest(municipioDestinatario);
            SetNtf_ufDest(ufDestinatario);
            SetNtf_cepDest(cepDestinatario);
            SetNtf_bacenPaisDest(bacenPaisDestinatario);
            SetNtf_paisDest(paisDestinatario);
            SetNtf_telefoneDest(telefoneDestinatario);
            SetNtf_ieDest(ieDestinatario); ;
            SetNtf_inscSuframaDest(inscricaoSuframaDestinatario);
            SetNtf_inscMunicipaldDest(inscricaoMunicipalDestinatario);
            SetNtf_emailDest(emailDestinatario);
            // Unlike ambiente, tipoOperacao, identificadorDestino and tipoEmissao, the freight
            // mode is cast without a range check, so any ModalidadeFrete value is stored.
            SetNtf_modalidadefrete((int)modalidadeFrete);
            SetNtf_infadicionalfisco(infadicionalFisco);
            SetNtf_infcomplementar(infComplementar);
            // The serie number is stored here, separate from ser_id set above.
            SetNtf_serie(serieFiscal);
            SetNtf_modelo(modeloNota);
            // The nullable cast keeps a missing finalidade as null instead of turning it into 0.
            SetNtf_finalidade((int?)finalidade);
            SetNtf_protocolonfe(protocolonfe);
            SetNtf_tiponota((int)tipoNota);
            // The operacaoAjuste argument is stored in odc_id, and pessoaOrgaoPublico goes to
            // pop_id on the next line.
            SetOdc_Id(operacaoAjuste);
            SetPop_Id(pessoaOrgaoPublico);
            SetNtf_cstat(cstat);
            SetNtf_xmotivo(xmotivo);
            // docFiscal defaults to true and nroInutilizadoSefaz to false when the caller leaves
            // them out.
            SetNtf_docFiscal(docFiscal);
            SetNtf_nroinutilizadosefaz(nroInutilizadoSefaz);
            SetNtf_precoutilizado(precoutilizado);
            SetLtp_id(idListaPreco);
            SetNtf_guid(guid);
            // indicadorPresenca defaults to NaoAplica and consumidorfinal to cfConsumidorFinal.
            // Both are cast to int and stored without a range check.
            SetNtf_indicadorpresenca((int)indicadorPresenca);
            SetNtf_consumidorfinal((int)consumidorfinal);
            // Guid and authorization date stay null unless the optional arguments are given.
            SetNtf_dataAutorizacao(dataAutorizacao);
        }

        /// <summary>
        /// Sets the flag with no rule, so callers can switch it after construction.
        /// </summary>
        public void SetNtf_docFiscal(bool docFiscal)
        {
            this.ntf_docfiscal = docFiscal;
        }

        public void SetNtf_status(int status)
        {
            // Negative values throw; zero is accepted.
            Guard.ParaValorNegativo(status, "O status informado é negativo!");
            this.ntf_status = status;
        }

        /// <summary>
        /// Of the id setters, only this one calls a guard. The other related ids below are nullable
        /// and accept any value, including null and 0.
        /// </summary>
        public void SetLoc_id(long idLocal)
        {
            // Rejects ids the guard treats as invalid; the message says the local must be
            // informed.
            Guard.ParaIdValido(idLocal, "O código do local deve ser informado!");
            this.loc_id = idLocal;
        }

        /// <summary>
        /// Changing the recipient id leaves the copied name, address and registration fields as
        /// they were, so they are updated only by their own Set methods.
        /// </summary>
        public void SetPes_id(long? idDestinatario)
        {
            this.pes_id = idDestinatario;
        }

        public void SetVen_id(long? idVendedor)
        {
            this.ven_id = idVendedor;
        }

        public void SetOpe_id(long? idOperacaoFiscal)
        {
            this.ope_id = idOperacaoFiscal;
        }

        public void SetSer_id(long? idSerieFiscal)
        {
            this.ser_id = idSerieFiscal;
        }

        /// <summary>
        /// Because Set methods are public, this range rule also applies when the environment is
        /// changed after construction, not only in the constructor.
        /// </summary>
        public void SetNtf_ambiente(int ambienteNotaFiscal)
        {
            // Only 1 or 2 are accepted; anything else throws.
            Guard.ValidarValoresEntre(ambienteNotaFiscal, 1, 2, "O ambiente da nota fiscal deve ser 1 ou 2!");
            this.ntf_ambiente = ambienteNotaFiscal;
        }

        public void SetNtf_dataEmissao(DateTime dataEmissao)
        {
            this.ntf_dataemissao = dataEmissao;
        }

        public void SetNtf_dataInclusao(DateTime dataInclusao)
        {
            this.ntf_datainclusao = dataInclusao;
        }

        /// <summary>
        /// Stores a value into the nullable field. There is no overload that takes null.
        /// </summary>
        public void SetNtf_dhsaient(DateTime dataHoraEntradaSaidaMercadoria)
        {
            this.ntf_dhsaient = dataHoraEntradaSaidaMercadoria;
        }

        public void SetNtf_tipoOperacao(int tipoOperacao)
        {
            // Only 0 or 1 are accepted.
            Guard.ValidarValoresEntre(tipoOperacao, 0, 1, "O tipo de operação deve ser 0 ou 1!");
            this.ntf_tipooperacao = tipoOperacao;
        }

        /// <summary>
        /// For example, 0 and 15 are stored, while -1 throws with the message saying the number
        /// must be given.
        /// </summary>
        public void SetNtf_numero(long numeroNotaFiscal)
        {
            // Negatives throw; zero is the number of a header not yet numbered (IncluirNF).
            Guard.ParaValorNegativo(numeroNotaFiscal, "O número da nota fiscal deve ser informado!");
            this.ntf_numero = numeroNotaFiscal;
        }

        public void SetNtf_chaveNfe(string chaveNotaFiscal)
        {
            this.ntf_chavenfe = chaveNotaFiscal;
        }

        /// <summary>
        /// The only way to assign pdv_id. It accepts null, and it does not touch the Pdv navigation
        /// property.
        /// </summary>
        public void SetPdv_id(long? idPdv)
        {
            this.pdv_id = idPdv;
        }

        public void SetNtf_nroinutilizadosefaz(bool nroInutilizadoSefaz)
        {
            this.ntf_nroinutilizadosefaz = nroInutilizadoSefaz;
        }

        public void SetLtp_id(long? idListaPreco)
        {
            this.ltp_id = idListaPreco;
        }

        /// <summary>
        /// For example, IdentificadorDestino cast to 4 throws, while 2 is stored.
        /// </summary>
        public void SetNtf_identificadorDestino(int identificadorDestino)
        {
            // Only 1 to 3 are accepted.
            Guard.ValidarValoresEntre(identificadorDestino, 1, 3, "O identificador do destino deve ser 1,2 ou 3!");
            this.ntf_identificadordestino = identificadorDestino;
        }

        /// <summary>
        /// A value such as 10 or 0 throws.
        /// </summary>
        public void SetNtf_tipoEmissao(int tipoEmissao)
        {
            // Range 1 to 9 inclusive; the guard does not check for gaps inside that range.
            Guard.ValidarValoresEntre(tipoEmissao, 1, 9, "O tipo de emissão deve estar entre 1 à 9!");
            this.ntf_tipoemissao = tipoEmissao;
        }

        /// <summary>
        /// A result of 14 characters goes to CNPJ. Any other non-empty length, such as the 11 left
        /// from "123.456.789-09" or an odd 13, goes to CPF, so the CPF type's own rules decide what
        /// happens with it.
        /// </summary>
        public void SetNtf_cnpjCpfDest(string cnpjCpfDestinatario)
        {
            // Strips the input to letters and digits to decide its kind by length, e.g.
            // "12.345.678/0001-90" leaves 14 characters and goes through CNPJ.
            string cpfcnpj = TextoHelper.RetornaLetrasNumeros(cnpjCpfDestinatario);
            // When nothing is left, the raw input is kept as given, so null and punctuation-only
            // strings pass unchanged.
            if (cpfcnpj.Length == 0)
                cpfcnpj = cnpjCpfDestinatario;
            else if (cpfcnpj.Length == 14)
                cpfcnpj = new CNPJ(cpfcnpj).Numero;
            else
                cpfcnpj = new CPF(cpfcnpj).Numero;
            
            // What is stored is the Numero returned by the value object, not the text after
            // cleanup, so it follows whatever form CNPJ or CPF produce.
            this.ntf_cnpjcpfdest = cpfcnpj;
        }

        public void SetNtf_idEstrangeiroDest(string idEstrangeiroDestinatario)
        {
            this.ntf_idestrangeirodest = idEstrangeiroDestinatario;
        }

        public void SetNtf_nomedDest(string nomeDestinatario)
        {
            // Cut to 100 characters; null and empty pass through, e.g. a 130-character name keeps
            // its first 100.
            if (!string.IsNullOrEmpty(nomeDestinatario) && nomeDestinatario.Length > 100)
                nomeDestinatario = nomeDestinatario.Substring(0, 100);

            this.ntf_nomedest = nomeDestinatario;
        }

        /// <summary>
        /// For example, a 75-character street name keeps only its first 60 characters, and one of
        /// 60 or fewer is stored unchanged.
        /// </summary>
        public void SetNtf_logradouroDest(string logradouroDestinatario)
        {
            // Cut to 60 characters; null and empty pass through unchanged.
            if (!string.IsNullOrEmpty(logradouroDestinatario) && logradouroDestinatario.Length > 60)
                logradouroDestinatario = logradouroDestinatario.Substring(0, 60);

            this.ntf_logradourodest = logradouroDestinatario;
        }

        /// <summary>
        /// The number, complement and district setters below store their input without any length
        /// cut, unlike the name and street.
        /// </summary>
        public void SetNtf_numeroEnderecoDest(string numeroEnderecoDestinatario)
        {
            this.ntf_numeroenderecodest = numeroEnderecoDestinatario;
        }
        public void SetNtf_complementoDest(string complementoDestinatario)
        {
            this.ntf_complementodest = complementoDestinatario;
        }
        public void SetNtf_bairroDest(string bairroDestinatario)
        {
            this.ntf_bairrodest = bairroDestinatario;
        }
        /// <summary>
        /// The IBGE municipality code is stored without validation, and there is no check that it
        /// matches the municipality name or UF stored separately.
        /// </summary>
        public void SetNtf_codigoIbgeMundest(int codigoIbgeMunicipioDestinatario)
        {
            this.ntf_codigoibgemundest = codigoIbgeMunicipioDestinatario;
        }
        public void SetNtf_municipioDest(string municipioDestinatario)
        {
            this.ntf_municipiodest = municipioDestinatario;
        }
        public void SetNtf_ufDest(string ufDestinatario)
        {
            this.ntf_ufdest = ufDestinatario;
        }
        public void SetNtf_cepDest(CEP cepDestinatario)
        {
            this.ntf_cepdest = cepDestinatario;
        }

        /// <summary>
        /// For example, 1000 is stored as 1000 and null is stored as 0.
        /// </summary>
        public void SetNtf_bacenPaisDest(int? bacenPaisDestinatario)
        {
            // A null country code is stored as 0, since the field is not nullable.
            this.ntf_bacenpaisdest = bacenPaisDestinatario.HasValue ? bacenPaisDestinatario.Value : 0;
        }

        public void SetNtf_paisDest(string paisDestinatario)
        {
            this.ntf_paisdest = paisDestinatario;
        }

        public void SetNtf_telefoneDest(string telefoneDestinatario)
        {
            this.ntf_telefonedest = telefoneDestinatario;
        }

        public void SetNtf_ieDest(InscricaoEstadual ieDestinatario)
        {
            this.ntf_iedest = ieDestinatario;
        }

        public void SetNtf_inscSuframaDest(string inscricaoSuframaDestinatario)
        {
            this.ntf_inscsuframadest = inscricaoSuframaDestinatario;
        }

        public void SetNtf_inscMunicipaldDest(string inscricaoMunicipalDestinatario)
        {
            this.ntf_inscmunicipaldest = inscricaoMunicipalDestinatario;
        }

        public void SetNtf_emailDest(Email emailDestinatario)
        {
            this.ntf_emaildest = emailDestinatario;
        }

        /// <summary>
        /// Takes a raw int, so a later call can store a freight mode outside the ModalidadeFrete
        /// enum.
        /// </summary>
        public void SetNtf_modalidadefrete(int modalidadeFrete)
        {
            this.ntf_modalidadefrete = modalidadeFrete;
        }

        public void SetNtf_infadicionalfisco(string infadicionalFisco)
        {
            this.ntf_infadicionalfisco = infadicionalFisco;

        }

        public void SetNtf_infcomplementar(string infComplementar)
        {
            this.ntf_infcomplementar = infComplementar;
        }

        /// <summary>
        /// For example, 0 and 1 are stored, while -1 throws.
        /// </summary>
        public void SetNtf_serie(int serieFiscal)
        {
            // Only negatives throw, so serie 0 is valid despite the message.
            Guard.ParaValorNegativo(serieFiscal, "O código da serie fiscal deve ser informado!");
            this.ntf_serie = serieFiscal;
        }

        /// <summary>
        /// This is the only string field guarded against being blank, so a header cannot be built
        /// without a model.
        /// </summary>
        public void SetNtf_modelo(string modeloNota)
        {
            // Null, empty or whitespace-only model throws.
            Guard.ParaNullOuEmBranco(modeloNota, "O modelo da nota fiscal deve ser informado!");
            this.ntf_modelo = modeloNota;
        }

        /// <summary>
        /// Not serialized through the data contract, so a round trip through DataContractSerializer
        /// returns this value as null.
        /// </summary>
        public void SetNtf_finalidade(int? finalidade)
        {
            this.ntf_finalidade = finalidade;
        }

        public void SetNtf_protocolonfe(string protocolonfe)
        {
            this.ntf_protocolonfe = protocolonfe;
        }

        /// <summary>
        /// Stored as an int without a range check, unlike the guarded type fields above.
        /// </summary>
        public void SetNtf_tiponota(int tipoNota)
        {
            this.ntf_tiponota = tipoNota;
        }

        public void SetOdc_Id(long? idOperacaoAjuste)
        {
            this.odc_id = idOperacaoAjuste;
        }

        public void SetPop_Id(long? pessoaOrgaoPublico)
        {
            this.pop_id = pessoaOrgaoPublico;
        }

        /// <summary>
        /// Stored as given, and the status fields set by SetNtf_status are not updated from it.
        /// </summary>
        public void SetNtf_cstat(int? cstatus)
        {
            this.ntf_cstat = cstatus;
        }

        public void SetNtf_xmotivo(string xmotivo)
        {
            this.ntf_xmotivo = xmotivo;
        }

        /// <summary>
        /// Accepts null. Like ntf_finalidade, it is not written when the object is serialized
        /// through the data contract.
        /// </summary>
        public void SetNtf_precoutilizado(int? precoutilizado)
        {
            this.ntf_precoutilizado = precoutilizado;
        }

        public void SetNtf_guid(Guid? guid)
        {
            ntf_guid = guid;
        }

        /// <summary>
        /// No range check here either, so any integer is stored once it is cast from the enum or
        /// passed directly.
        /// </summary>
        public void SetNtf_indicadorpresenca(int indicadorPresenca)
        {
            ntf_indicadorpresenca = indicadorPresenca;
        }

        public void SetNtf_consumidorfinal(int consumidorfinal)
        {
            ntf_consumidorfinal = consumidorfinal;
        }

        /// <summary>
        /// Accepts null, which clears an existing authorization date, and it is not checked against
        /// the emission date.
        /// </summary>
        public void SetNtf_dataAutorizacao(DateTime? dataAutorizacao)
        {
            this.ntf_dataautorizacao = dataAutorizacao;
        }
    }
}
