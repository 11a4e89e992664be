/*
 * Domain entity for one company branch, holding its registrations, address reference, contacts,
 * fiscal settings and navigation collections to the records tied to it. The public constructor
 * fills the entity by calling the setters in parameter order. Guards reject a bad company id, a
 * blank code, description, CNPJ number or establishment number. Every other setter assigns its
 * argument unchecked. Several fields have private setters that no method here writes, so their
 * values come only from how the object is loaded. DataMember marks decide which values
 * serialization carries, and no navigation property is marked.
 */
using System;
using System.Runtime.Serialization;
using System.Collections.Generic;
using MelbeTro.Helpers;
using MelbeTro.Domain.Entities.SPED.SpedFiscal;
using MelbeTro.Domain.ValueObjects;

namespace MelbeTro.Domain.Entities
{
    /// <summary>
    /// Company branch holding tax registrations, address, contacts and fiscal regimes, with
    /// navigation to the records linked to it.
    /// </summary>
    [DataContract]
    public class Local : EntidadeSincro
    {
        #region Atributos

        /// <summary>
        /// Public setter, and the constructor never assigns it, so a newly built branch keeps the
        /// default 0 until something else sets the id.
        /// </summary>
        [DataMember]
        public long loc_id { get; set; }

        /// <summary>
        /// Written only through SetEmp_id, which runs the id guard before assigning, so a rejected
        /// id leaves the previous value in place.
        /// </summary>
        [DataMember]
        public int emp_id { get; private set; }

        /// <summary>
        /// SetLoc_codigo rejects null or blank input, so a constructed branch always has a
        /// non-blank code.
        /// </summary>
        [DataMember]
        public string loc_codigo { get; private set; }

        /// <summary>
        /// Required like the code, and guarded the same way in SetLoc_descricao.
        /// </summary>
        [DataMember]
        public string loc_descricao { get; private set; }

        /// <summary>
        /// Stored as the CNPJ value object. SetLoc_cnpj checks that its Numero is not null or
        /// blank.
        /// </summary>
        [DataMember]
        public CNPJ loc_cnpj { get; private set; }

        /// <summary>
        /// No constructor parameter or setter supplies this CPF. The constructor assigns it
        /// directly and nothing else in this class writes it later.
        /// </summary>
        [DataMember]
        public CPF loc_cpf { get; private set; }

        /// <summary>
        /// Stored unchecked, so a null InscricaoEstadual is kept as null.
        /// </summary>
        [DataMember]
        public InscricaoEstadual loc_inscricaoestadual { get; private set; }

        [DataMember]
        public string loc_inscricaomunicipal { get; private set; }

        /// <summary>
        /// SetLcd_id stores any int here, so this reference has no validation in this class.
        /// </summary>
        [DataMember]
        public int lcd_id { get; private set; }

        [DataMember]
        public string loc_complemento { get; private set; }

        [DataMember]
        public string loc_pontoreferencia { get; private set; }

        [DataMember]
        public string loc_numeroestabelecimento { get; private set; }

        /// <summary>
        /// Telephone, mobile and email are optional and stored as given.
        /// </summary>
        [DataMember]
        public string loc_telefone { get; private set; }

        [DataMember]
        public string loc_celular { get; private set; }

        [DataMember]
        public Email loc_email { get; private set; }

        [DataMember]
        public bool loc_substitutotributario { get; private set; }

        [DataMember]
        public bool loc_ativo { get; private set; }

        [DataMember]
        public string loc_numeroidentregistroempresa { get; private set; }

        [DataMember]
        public string loc_numeroinscrjuntacomercial { get; private set; }

        /// <summary>
        /// Nullable, unlike loc_datainclusao, so a missing registration date stays null instead of
        /// defaulting.
        /// </summary>
        [DataMember]
        public Nullable<DateTime> loc_datainscricaojuntacomercial { get; private set; }

        [DataMember]
        public string loc_responsavelestabelecimento { get; private set; }

        [DataMember]
        public CPF loc_cpfresponsavel { get; private set; }

        /// <summary>
        /// Non-nullable, so an unset value is default(DateTime), not null.
        /// </summary>
        [DataMember]
        public DateTime loc_datainclusao { get; private set; }

        [DataMember]
        public string loc_numeroinscrsubsttributario { get; private set; }

        [DataMember]
        public bool loc_matriz { get; private set; }

        /// <summary>
        /// Nullable decimal, so "no rate" (null) is kept apart from a zero rate.
        /// </summary>
        [DataMember]
        public Nullable<decimal> loc_percaliquotaissqn { get; private set; }

        /// <summary>
        /// Nullable int with no range check in its setter. Any value, or null, is stored.
        /// </summary>
        [DataMember]
        public Nullable<int> loc_exigibilidadeissqn { get; private set; }

        [DataMember]
        public bool loc_incentivofiscalissqn { get; private set; }

        [DataMember]
        public Nullable<int> loc_tipocontribuinte { get; private set; }

        /// <summary>
        /// Not a DataMember, so this value is not serialized with the branch.
        /// </summary>
        public string loc_senhagerencial { get; private set; }

        [DataMember]
        public bool loc_centrodistribuicao { get; private set; }

        /// <summary>
        /// Emission type set on the branch; an SVC contingency here overrides the NF-e configuration.
        /// </summary>
        [DataMember]
        public Enuns.TipoEmissao loc_tipoemissao { get; private set; }

        /// <summary>
        /// Private setter and no method in this class assigns it, so its value comes only from how
        /// the object is populated.
        /// </summary>
        [DataMember]
        public bool loc_ModoCoexistencia { get; private set; }

        [DataMember]
        public string loc_nomefantasia { get; private set; }

        /// <summary>
        /// Marked DataMember, so the logo bytes travel with every serialized branch and the payload
        /// grows with the image size.
        /// </summary>
        [DataMember]
        public byte[] loc_logo { get; private set; }

        /// <summary>
        /// Public setter with no guard, unlike most fields here, so any string or null can be
        /// assigned from outside.
        /// </summary>
        [DataMember]
        public string codigo_integracao { get; set; }

        /// <summary>
        /// Like loc_ModoCoexistencia, no method in this class writes this field.
        /// </summary>
        [DataMember]
        public string loc_codigoantt { get; private set; }

        /// <summary>
        /// Written by SetLoc_codigoAtividadeEconomica; no setter writes loc_cnaeservico.
        /// </summary>
        [DataMember]
        public string loc_cnaeprincipal { get; private set; }

        [DataMember]
        public string loc_cnaeservico { get; private set; }

        /// <summary>
        /// Not a DataMember, so this value is not serialized with the branch.
        /// </summary>
        public Nullable<int> loc_regimeespecialtributacao { get; private set; }

        /// <summary>
        /// loc_tipoatividade, loc_razaosocial and the three regime fields that follow have private
        /// setters. None of them is assigned anywhere in this class.
        /// </summary>
        [DataMember]
        public Nullable<int> loc_tipoatividade { get; private set; }

        [DataMember]
        public string loc_razaosocial { get; private set; }

        /// <summary>
        /// Nullable, so null stands apart from any regime code. No setter here chooses between
        /// them.
        /// </summary>
        [DataMember]
        public Nullable<int> loc_regimetributario { get; private set; }

        [DataMember]
        public Nullable<int> loc_regsimplesnacional { get; private set; }

        [DataMember]
        public Nullable<int> loc_regapuracaosn { get; private set; }

        /// <summary>
        /// loc_taf and loc_nroregestadual are not DataMembers and no setter in this class writes
        /// them.
        /// </summary>
        public string loc_taf { get; private set; }

        /// <summary>
        /// Not marked DataMember, so serializing the branch leaves this value out.
        /// </summary>
        public string loc_nroregestadual { get; private set; }

        #endregion

        #region Propriedades Virtuais

        /// <summary>
        /// Not a DataMember. Only emp_id identifies the company in a serialized branch.
        /// </summary>
        public virtual Empresa Empresa { get; set; }

        /// <summary>
        /// Not a DataMember. A serialized branch carries only lcd_id for this link.
        /// </summary>
        public virtual LogradouroCidade LogradouroCidade { get; set; }

        /// <summary>
        /// The navigation collections are not DataMembers, so serializing a branch does not carry
        /// its linked records.
        /// </summary>
        public virtual ICollection<ProdutoServico> ProdutoServico { get; set; }

        public virtual ICollection<Usuario> Usuarios { get; set; }

        /// <summary>
        /// A second collection of the same type, separate from Usuarios.
        /// </summary>
        public virtual ICollection<Usuario> UsuariosCatalago { get; set; }

        public virtual ICollection<IntegraPagto> IntegraPagto { get; set; }

        public virtual ICollection<LocalPlano> LocaisPlanos { get; set; }

        public virtual ICollection<OperacaoFiscal> OperacoesFiscais { get; set; }

        public virtual ICollection<Vendedor> Vendedores { get; set; }

        /// <summary>
        /// Pedidos, OrdensCompras and Orcamentos are separate collections with no filtering in this
        /// class.
        /// </summary>
        public virtual ICollection<Pedido> Pedidos { get; set; }

        public virtual ICollection<OrdemCompra> OrdensCompras { get; set; }

        public virtual ICollection<Orcamento> Orcamentos { get; set; }

        public virtual ICollection<SerieFiscal> SeriesFiscais { get; set; }

        /// <summary>
        /// Fiscal notes and withdrawn fiscal notes are held in two distinct collections.
        /// </summary>
        public virtual ICollection<NotaFiscal> NotasFiscais { get; set; }

        public virtual ICollection<NotaFiscalRetirada> NotasFiscaisRetiradas { get; set; }

        public virtual ICollection<AutorizadosXml> AutorizadosXml { get; set; }

        public virtual ICollection<ArmazemEstoque> ArmazensEstoque { get; set; }

        public virtual ICollection<Boleto> Boletos { get; set; }

        public virtual ICollection<OcorrenciaCheque> OcorrenciasCheques { get; set; }

        public virtual ICollection<MovimentoContaCorrente> MovimentosContaCorrentes { get; set; }

        public virtual ICollection<ContaCorrente> ContaCorrente { get; set; }

        /// <summary>
        /// Both LocalConfigNFe and the loc_tipoemissao field exist on the branch. The comment on
        /// loc_tipoemissao states which one wins for SVC contingency.
        /// </summary>
        public virtual ICollection<LocalConfigNFe> LocalConfigNFe { get; set; }

        public virtual ICollection<ParametrosLocalSped> LocalParametrosSped { get; set; }

        public virtual ICollection<ContasEmailLocal> ContasEmail { get; set; }

        public virtual ICollection<NfeDestinada> NfeDestinadas { get; set; }

        public virtual ICollection<ProdutoEstoque> ProdutosEstoques { get; set; }

        public virtual ICollection<ProdutoEstoquePosicao> ProdutosEstoquesPosicao { get; set; }

        public virtual ICollection<VendaCondicional> VendasCondicionais { get; set; }

        public virtual ICollection<Pdv> Pdvs { get; set; }

        public virtual ICollection<ContaPagarReceber> ContaPagarReceber { get; set; }

        public virtual ICollection<TefConfig> TefConfig { get; set; }

        public virtual ICollection<ExcecaoTributaria> ExcecoesTributarias { get; set; }

        public virtual ICollection<InutilizacaoNfe> InutilizacoesNFe { get; set; }

        public virtual ICollection<Cheque> Cheques { get; set; }

        public virtual ICollection<AntecipacaoClienteFornecedor> AntecipacoesClienteFornecedor {get; set;}

        public virtual ICollection<BandeiraCartaoEmpresa> BandeirasCartaoEmpresa { get; set; }

        public virtual ICollection<RecebimentoCartao> RecebimentoCartoes { get; set; }

        public virtual ICollection<ManifestoDocFiscalEletronico> ManifestoDocFiscalEletronico { get; set; }

        public virtual ICollection<ApuracaoIcms> ApuracaoIcms { get; set; }

        public virtual ICollection<ApuracaoIpi> ApuracaoIpi { get; set; }

        public virtual ICollection<ControleVef> ControleVef { get; set; }

        public virtual ICollection<ControleConsignacao> ControleConsignacao { get; set; }

        public virtual ICollection<TokenApi> TokenApi { get; set; }

        public virtual ICollection<PixCobranca> PixCobranca { get; set; }

        public virtual ICollection<ContratoServico> ContratoServico { get; set; }

        public virtual ICollection<ProdutoSerial> ProdutoSerial { get; set; }

        public virtual ICollection<ProdutoSerialMovimento> ProdutoSerialMovimento { get; set; }

        /// <summary>
        /// EstoqueSaldo is kept apart from ProdutosEstoques and ProdutosEstoquesPosicao. Each is
        /// its own collection.
        /// </summary>
        public virtual ICollection<EstoqueSaldo> EstoqueSaldo { get; set; }
        
        /// <summary>
        /// Last navigation collection. Like the others, it has a public setter and may be null
        /// until it is assigned.
        /// </summary>
        public virtual ICollection<SeguroApolice> SeguroApolice { get; set; }

        #endregion

        #region Construtores

        /// <summary>
        /// Parameterless constructor for the persistence layer and serializer; it skips every
        /// setter check.
        /// </summary>
        protected Local() { }

        /// <summary>
        /// Only company id, code, description, CNPJ number and establishment number are validated
        /// here; every other argument is stored as given, null included.
        /// </summary>
        public Local(int idEmpresa, string codigoLocal, string descricaoLocal,
             CNPJ cnpjLocal, InscricaoEstadual inscricaoEstadualLocal, string inscricaoMunicipalLocal,
             int idLogradouroCidade, string complementoLocal, string pontoReferenciaLocal, string numeroEstabelecimentoLocal, string telefoneLocal, string celular,
             Email emailLocal, bool substitutoTributarioLocal, bool localAtivo, string numeroIdentidadeRegistroEmpresaLocal,
             string numeroInscricaoJuntaComercialLocal, DateTime? dataInscricaoJuntaComercialLocal, string responsavelEstabelecimentoLocal, CPF cpfResponsavelLocal,
             string codigoAtividadeEconomicaLocal, DateTime dataInclusaoLocal, string numeroInscrisaoSubstituicaoTributarioLocal,
             bool localMatriz, decimal? percentualAliquotaIssqnLocal, int? exigibilidadeIssqnLocal, bool localPossuiIncentivoFiscalIssqn, int? tipoContribuinte, bool centroDistribuicao, string senhaGerencial = "", string nomefantasiaLocal = "", byte[] logoLocal = null)
        {
            // The order follows the parameter list; a failing guard throws before the later fields
            // are set.
            SetEmp_id(idEmpresa);
            // Runs after the company id guard. A blank code throws here, before the description,
            // CNPJ or any later field is set.
            SetLoc_codigo(codigoLocal);
            // Description guard. A failure here leaves loc_descricao and every later field at
            // their defaults on the partly built object.
            SetLoc_descricao(descricaoLocal);
            // A null cnpjLocal fails on reading Numero inside the setter, so construction stops
            // here with a NullReferenceException, not the guard message.
            SetLoc_cnpj(cnpjLocal);
            // Set directly rather than through a setter or parameter, so every branch built by
            // this constructor gets the same CPF object value.
            loc_cpf = new CPF("");
            // Not checked. A null inscricaoEstadualLocal is stored as null.
            SetLoc_inscricaoEstadual(inscricaoEstadualLocal);
            SetLoc_inscricaoMunicipal(inscricaoMunicipalLocal);
            // Any int, including 0, passes, because SetLcd_id has no guard.
            SetLcd_id(idLogradouroCidade);
            SetLoc_complemento(complementoLocal);
            SetLoc_pontoReferencia(pontoReferenciaLocal);
            // Last guarded step. Once it passes, every remaining setter only assigns, so no later
            // argument can make construction fail.
            SetLoc_numeroEstabelecimento(numeroEstabelecimentoLocal);
            SetLoc_telefone(telefoneLocal);
            SetLoc_celular(celular);
            // The Email value object is stored as passed. A null email is accepted.
            SetLoc_email(emailLocal);
            SetLoc_substitutoTributario(substitutoTributarioLocal);
            SetLoc_ativo(localAtivo);
            // The registry and commercial-board fields are all optional and stored without format
            // checks.
            SetLoc_numeroIdentRegistroEmpresa(numeroIdentidadeRegistroEmpresaLocal);
            SetLoc_numeroInscrJuntaComercial(numeroInscricaoJuntaComercialLocal);
            SetLoc_dataInscricaoJuntaComercial(dataInscricaoJuntaComercialLocal);
            SetLoc_responsavelEstabelecimento(responsavelEstabelecimentoLocal);
            // The responsible person's CPF is stored as given, null included. It is separate from
            // loc_cpf, which the constructor assigned itself.
            SetLoc_cpfResponsavel(cpfResponsavelLocal);
            // This value goes to loc_cnaeprincipal, not to a property with the setter's name.
            SetLoc_codigoAtividadeEconomica(codigoAtividadeEconomicaLocal);
            // Value type, so an argument is always supplied. default(DateTime) is stored like any
            // other date.
            SetLoc_dataInclusao(dataInclusaoLocal);
            SetLoc_numeroInscrSubstTributario(numeroInscrisaoSubstituicaoTributarioLocal);
            SetLoc_matriz(localMatriz);
            // A null rate is stored as null and a negative rate is kept, because the setter has no
            // range check.
            SetLoc_percAliquotaIssqn(percentualAliquotaIssqnLocal);
            SetLoc_exigibilidadeIssqn(exigibilidadeIssqnLocal);
            SetLoc_incentivoFiscalIssqn(localPossuiIncentivoFiscalIssqn);
            // Nullable int stored as given. No mapping or check happens here.
            SetLoc_tipoContribuinte(tipoContribuinte);
            SetLoc_centroDistribuicao(centroDistribuicao);
            // The defaults are empty strings and a null logo, so omitted optional arguments store
            // those values.
            SetLoc_senhaGerencial(senhaGerencial);
            // With the default argument, the trade name becomes an empty string, not null.
            SetLoc_NomeFantasiaLocal(nomefantasiaLocal);
            // The default null leaves loc_logo null. A non-null array is held by reference.
            SetLoc_logo(logoLocal);
        }

        #endregion

        #region Setters
        public void SetLoc_senhaGerencial(string senhaGerencial)
        {
            // Public and unchecked, so callers can replace the stored value after construction
            // with any string or null.
            loc_senhagerencial = senhaGerencial;
        }

        /// <summary>
        /// The message refers to the company id; ParaIdValido decides what counts as valid.
        /// </summary>
        public void SetEmp_id(int idEmpresa)
        {
            // The guard runs before the assignment, so on failure emp_id keeps whatever value it
            // had.
            Guard.ParaIdValido(idEmpresa, "O código da empresa deve ser informado!");
            emp_id = idEmpresa;
        }

        public void SetLoc_codigo(string codigoLocal)
        {
            // Guard before assignment: a null or blank code throws and the previous loc_codigo
            // stays unchanged.
            Guard.ParaNullOuEmBranco(codigoLocal, "O código do local deve ser informado!");
            loc_codigo = codigoLocal;
        }

        public void SetLoc_descricao(string descricaoLocal)
        {
            // The same guard-then-assign pattern as the code. Whitespace-only input is rejected
            // along with null and empty.
            Guard.ParaNullOuEmBranco(descricaoLocal, "A descrição do local deve ser informada!");
            loc_descricao = descricaoLocal;
        }

        /// <summary>
        /// Reads cnpjLocal.Numero before any guard, so a null CNPJ object throws a
        /// NullReferenceException instead of the guard's message.
        /// </summary>
        public void SetLoc_cnpj(CNPJ cnpjLocal)
        {
            // Only the presence of Numero is checked. Its digits or format are not examined here.
            Guard.ParaNullOuEmBranco(cnpjLocal.Numero, "O CNPJ deve ser informado!");
            loc_cnpj = cnpjLocal;
        }

        public void SetLoc_inscricaoEstadual(InscricaoEstadual inscricaoEstadualLocal)
        {
            // No check, so this setter can also clear the registration by passing null.
            loc_inscricaoestadual = inscricaoEstadualLocal;
        }

        public void SetLoc_inscricaoMunicipal(string inscricaoMunicipalLocal)
        {
            // The municipal registration is a plain string, with no guard, unlike the CNPJ.
            loc_inscricaomunicipal = inscricaoMunicipalLocal;
        }

        /// <summary>
        /// No check is made; any int, including zero, is stored as the address reference.
        /// </summary>
        public void SetLcd_id(int idLogradouroCidade)
        {           
            lcd_id = idLogradouroCidade;
        }

        public void SetLoc_complemento(string complementoLocal)
        {
            // The complement and the reference point are optional and stored without trimming or
            // checks.
            loc_complemento = complementoLocal;
        }

        public void SetLoc_pontoReferencia(string pontoReferenciaLocal)
        {
            loc_pontoreferencia = pontoReferenciaLocal;
        }

        /// <summary>
        /// The establishment number is required even though the other address fields are optional.
        /// </summary>
        public void SetLoc_numeroEstabelecimento(string numeroEstabelecimentoLocal)
        {
            Guard.ParaNullOuEmBranco(numeroEstabelecimentoLocal, "O número do estabelecimento deve ser informado!");
            loc_numeroestabelecimento = numeroEstabelecimentoLocal;
        }

        public void SetLoc_telefone(string telefoneLocal)
        {
            // The telephone is stored exactly as passed.
            loc_telefone = telefoneLocal;
        }

        public void SetLoc_celular(string celular)
        {
            loc_celular = celular;
        }

        public void SetLoc_email(Email emailLocal)
        {
            // Replaces the stored Email object as a whole. Null is accepted.
            loc_email = emailLocal;
        }

        public void SetLoc_substitutoTributario(bool substitutoTributarioLocal)
        {
            loc_substitutotributario = substitutoTributarioLocal;
        }

        public void SetLoc_ativo(bool localAtivo)
        {
            loc_ativo = localAtivo;
        }

        public void SetLoc_numeroIdentRegistroEmpresa(string numeroIdentidadeRegistroEmpresaLocal)
        {
            loc_numeroidentregistroempresa = numeroIdentidadeRegistroEmpresaLocal;
        }

        public void SetLoc_numeroInscrJuntaComercial(string numeroInscricaoJuntaComercialLocal)
        {
            loc_numeroinscrjuntacomercial = numeroInscricaoJuntaComercialLocal;
        }

        public void SetLoc_dataInscricaoJuntaComercial(DateTime? dataInscricaoJuntaComercialLocal)
        {
            loc_datainscricaojuntacomercial = dataInscricaoJuntaComercialLocal;
        }

        public void SetLoc_responsavelEstabelecimento(string responsavelEstabelecimentoLocal)
        {
            loc_responsavelestabelecimento = responsavelEstabelecimentoLocal;
        }

        public void SetLoc_cpfResponsavel(CPF cpfResponsavelLocal)
        {
            // Setting this does not affect loc_cpf, which is a separate field.
            loc_cpfresponsavel = cpfResponsavelLocal;
        }

        /// <summary>
        /// The parameter is stored in loc_cnaeprincipal.
        /// </summary>
        public void SetLoc_codigoAtividadeEconomica(string codigoAtividadeEconomicaLocal)
        {
            // Calling this overwrites the principal code only. loc_cnaeservico keeps whatever
            // value it was loaded with.
            loc_cnaeprincipal = codigoAtividadeEconomicaLocal;
        }

        /// <summary>
        /// DateTime is a value type, so the inclusion date is always set; default(DateTime) is
        /// accepted as well.
        /// </summary>
        public void SetLoc_dataInclusao(DateTime dataInclusaoLocal)
        {
            loc_datainclusao = dataInclusaoLocal;
        }

        public void SetLoc_numeroInscrSubstTributario(string numeroInscrisaoSubstituicaoTributarioLocal)
        {
            loc_numeroinscrsubsttributario = numeroInscrisaoSubstituicaoTributarioLocal;
        }

        public void SetLoc_matriz(bool localMatriz)
        {
            loc_matriz = localMatriz;
        }

        /// <summary>
        /// The rate is stored as given, null included; no range check is applied.
        /// </summary>
        public void SetLoc_percAliquotaIssqn(decimal? percentualAliquotaIssqnLocal)
        {
            loc_percaliquotaissqn = percentualAliquotaIssqnLocal;
        }

        public void SetLoc_exigibilidadeIssqn(int? exigibilidadeIssqnLocal)
        {
            // Any int or null is stored. No set of allowed values is enforced here.
            loc_exigibilidadeissqn = exigibilidadeIssqnLocal;
        }

        public void SetLoc_incentivoFiscalIssqn(bool localPossuiIncentivoFiscalIssqn)
        {
            loc_incentivofiscalissqn = localPossuiIncentivoFiscalIssqn;
        }

        public void SetLoc_tipoContribuinte(int? tipoContribuinte)
        {
            // Stored as given, including null. The meaning of each number is not checked in this
            // class.
            loc_tipocontribuinte = tipoContribuinte;
        }

        public void SetLoc_centroDistribuicao(bool centroDistribuicao)
        {
            // This flag has no link to loc_matriz. Both can be true at once.
            loc_centrodistribuicao = centroDistribuicao;
        }

        public void SetLoc_NomeFantasiaLocal(string nomefantasiaLocal)
        {
            // The method name differs from the field's spelling, but it writes loc_nomefantasia
            // without checks.
            loc_nomefantasia = nomefantasiaLocal;
        }

        /// <summary>
        /// The array reference is stored as passed, so changes the caller makes to that array later
        /// also show in this branch.
        /// </summary>
        public void SetLoc_logo(byte[] logoLocal)
        {
            loc_logo = logoLocal;
        }

        #endregion
    }
}
