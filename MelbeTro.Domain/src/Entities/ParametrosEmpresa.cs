/*
 * Holds one company's configuration values as a data-contract entity. The public constructor
 * passes each of its arguments through a matching SetPar_ or SetEmp_ method. Each of those methods
 * is a single assignment and none reads another field, so the order of the calls does not affect
 * the result. Nullable ImpressaoComprovantes and TipoPrecoUtilizar arguments are cast to int? on
 * the way in. Several fields, such as par_caminhobalanca, par_calculaprecovenda and
 * par_tipocalculomulta, have no constructor parameter. They are filled only by materialization, by
 * deserialization or, where the setter is public, by direct assignment.
 */
using Newtonsoft.Json;
using MelbeTro.Domain.Enuns;
using MelbeTro.Helpers;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    /// <summary>
    /// Company-wide settings kept as one record per company. Optional receipt-printing choices are
    /// stored as nullable int codes, so null means "not configured" rather than any enum member.
    /// </summary>
    [DataContract]
    public class ParametrosEmpresa : EntidadeSincro
    {
        /// <summary>
        /// This has a public setter, unlike most fields here, and the constructor never assigns it,
        /// so a new instance holds 0 until it is set from outside.
        /// </summary>
        [DataMember]
        public int par_id { get; set; }
        /// <summary>
        /// This is an int while the other ids here are long?. SetEmp_Id assigns it without any
        /// Guard call, so 0 or a negative code is stored as given.
        /// </summary>
        [DataMember]
        public int emp_id { get; private set; }
        [DataMember]
        public decimal? par_percentuallimitecredito { get; private set; }
        [DataMember]
        public long? par_contagerencialvalepresente { get; private set; }
        [DataMember]
        public long? ope_id { get; private set; }
        [DataMember]
        public long? par_contagervalepresenteprazo { get; private set; }
        [DataMember]
        public long? par_contagerencialsuprimentopdv { get; private set; }
        [DataMember]
        public long? par_contagerencialsangriapdv { get; private set; }
        /// <summary>
        /// This is a plain bool, so an omitted constructor argument stores false rather than null.
        /// </summary>
        [DataMember]
        public bool par_69 { get; private set; }
        /// <summary>
        /// These are nullable tolerance days, so null and 0 are different stored values, and
        /// nothing in this class decides how readers treat each one.
        /// </summary>
        [DataMember]
        public int? par_diastoleranciaparcela { get; private set; }
        [DataMember]
        public decimal? par_percjuromesparcelavencida { get; private set; }
        [DataMember]
        public int? par_diastoleranciacobrancajuro { get; private set; }
        /// <summary>
        /// This free text is stored unchanged, so null, empty and very long strings are all
        /// accepted.
        /// </summary>
        [DataMember]
        public string par_descritivopromissoria { get; private set; }
        /// <summary>
        /// This is kept apart from par_percentuallimitecredito: nothing here requires a percentage
        /// when this is true or clears it when it is false.
        /// </summary>
        [DataMember]
        public bool par_usalimitecredito { get; private set; }
        [DataMember]
        public long? par_ctgrecebimentoparcela { get; private set; }
        /// <summary>
        /// This has both a public setter and SetPar_MarkupProduto, so the markup can change through
        /// either path with the same effect.
        /// </summary>
        [DataMember]
        public decimal? par_markupproduto { get; set; }
        [DataMember]
        public int? par_diasretornocondicional { get; private set; }
        [DataMember]
        public bool par_usanotapromissoria { get; private set; }
        [DataMember]
        public int? par_viasimpressaonfce { get; private set; }
        /// <summary>
        /// This holds the int value of an ImpressaoComprovantes member, and its paired vias field
        /// is set by a separate method, so either can be set without the other.
        /// </summary>
        [DataMember]
        public int? par_impressaodavls { get; private set; }
        [DataMember]
        public int? par_viasimpressaodavls { get; private set; }
        [DataMember]
        public int? par_impressaocondicional { get; private set; }
        [DataMember]
        public int? par_viasimpressaocondicional { get; private set; }
        [DataMember]
        public int? par_impressaorecbtoparcela { get; private set; }
        [DataMember]
        public int? par_viasimpressaorecbtoparcela { get; private set; }
        [DataMember]
        public int? par_custopadraonftransferencia { get; private set; }
        /// <summary>
        /// With [DataMember] this value is part of the data contract, so it is kept when
        /// the entity is serialized through DataContractSerializer.
        /// </summary>
        [DataMember]
        public bool par_imprimirdescontocadaitem { get; private set; }
        [DataMember]
        public int? par_impressaonfce { get; private set; }
        [DataMember]
        public int? par_impressaocarne { get; private set; }
        [DataMember]
        public int? par_viasimpressaocarne { get; private set; }
        [DataMember]
        public bool par_preferenfetipo2cnpj { get; private set; }
        /// <summary>
        /// No method in this class writes this field. The same is true of the fields from
        /// par_calculaprecovenda to par_tipocoprod, except the four with public setters, so their
        /// values arrive only from materialization or deserialization.
        /// </summary>
        [DataMember]
        public decimal? par_multaparcelavencida { get; private set; }
        /// <summary>
        /// This is a nullable bool, so null is a third state kept apart from false.
        /// </summary>
        [DataMember]
        public bool? par_calculaprecovenda { get; private set; }
        [DataMember]
        public int? par_metodocalculaprecovenda { get; private set; }
        /// <summary>
        /// This and the next three have public setters and no Set method or constructor parameter,
        /// so whoever holds the instance assigns them directly.
        /// </summary>
        [DataMember]
        public string par_caminhobalanca { get; set; }
        [DataMember]
        public int? par_modelobalanca { get; set; }
        [DataMember]
        public int? par_pesoouvalor { get; set; }
        [DataMember]
        public int? par_numerodigitos { get; set; }
        /// <summary>
        /// This is typed as the nullable enum itself, unlike the printing choices, which are kept
        /// as int? codes.
        /// </summary>
        [DataMember]
        public TipoCalculo? par_tipocalculomulta { get; private set; }
        [DataMember]
        public int? par_casasdecimalentrada { get; private set; }
        [DataMember]
        public int? par_casasdecimalsaida { get; private set; }
        /// <summary>
        /// This is a separate field from par_diastoleranciaparcela, which the constructor sets;
        /// this one has no setter in this class.
        /// </summary>
        [DataMember]
        public int? par_diastolparcelavencida { get; private set; }
        [DataMember]
        public int? par_acaoparcelavencida { get; private set; }
        [DataMember]
        public string par_descritivopedidos { get; private set; }
        [DataMember]
        public int? par_tipocoprod { get; private set; }
        /// <summary>
        /// Navigation properties are virtual and carry no [DataMember], so they stay out of the
        /// data contract.
        /// </summary>
        public virtual Empresa Empresa { get; set; }
        public virtual OperacaoFiscal OperacaoFiscal { get; set; }

        /// <summary>
        /// Parameterless constructor for materialization and deserialization only; application code
        /// goes through the public constructor so every value passes its setter.
        /// </summary>
        protected ParametrosEmpresa() { }

        /// <summary>
        /// Only diasToleranciaCobrancaJurosParcelaVencida defaults to 0 rather than null, so an
        /// omitted argument stores zero tolerance days instead of "not configured".
        /// </summary>
        public ParametrosEmpresa(int codigoEmpresa, long? contaGerencialValePresente, long? contaGerencialValePresentePrazo, long? contagerencialSuprimentoPDV, long? contagerencialSangriaPDV, long? operacaoId, decimal? percentualLimiteCredito,
            bool parametro69 = false, int? diasToleranciaParcela = null, decimal? percentualJurosMesParcelaVencida = null, int? diasToleranciaCobrancaJurosParcelaVencida = 0, string descritivoPromissoria = null,
            bool usaLimiteCredito = false, long? ctgRecebimentoParcela = null, decimal? markupProduto = null, int? diasRetornoCondicional = null, bool usaNotaPromissoria = false, ImpressaoComprovantes? impressaoDavLS = null,
            ImpressaoComprovantes? impressaoCondicional = null, int? viasImpressaoCondicional = null, ImpressaoComprovantes? impressaoRecebimentoParcelas = null, int? viasImpressaoRecebimentoParcelas = null,
            TipoPrecoUtilizar? tipoCustoNfTransferencia = null, int? viasImpressaoNfce = null, int? viasImpressaoDavLs = null, bool imprimirdescontocadaitem = false, ImpressaoComprovantes? impressaoNfce = null,
            ImpressaoComprovantes? impressaoCarne = null, int? viasImpressaoCarne = null)
        {
            // None of these setters validates, so any value, including null or negative numbers,
            // is stored as given.
            SetEmp_Id(codigoEmpresa);
            // The positional arguments 2 to 5 are all long?, so swapping two of them compiles and
            // silently stores the values in the wrong fields.
            SetPar_ContaGerencialValePresente(contaGerencialValePresente);
            SetPar_ContaGerencialValePresentePrazo(contaGerencialValePresentePrazo);
            SetPar_ContaGerencialSuprimentoPDV(contagerencialSuprimentoPDV);
            SetPar_ContaGerencialSangriaPDV(contagerencialSangriaPDV);
            SetPar_OperacaoId(operacaoId);
            SetPar_69(parametro69);
            SetPar_PercentualLimiteCredito(percentualLimiteCredito);
            SetPar_DiasToleranciaParcela(diasToleranciaParcela);
            SetPar_PercJuroMesParcelaVencida(percentualJurosMesParcelaVencida);
            // Only the parameter default is 0; an explicit null still reaches the field as null,
            // because the setter does no substitution.
            SetPar_DiasToleranciaCobrancaJuro(diasToleranciaCobrancaJurosParcelaVencida);
            SetPar_DescritivoPromissoria(descritivoPromissoria);
            SetPar_UsaLimiteCredito(usaLimiteCredito);
            SetPar_CtgRecebimentoParcela(ctgRecebimentoParcela);
            SetPar_MarkupProduto(markupProduto);
            SetPar_DiasRetornoCondicional(diasRetornoCondicional);
            SetPar_UsaNotaPromissoria(usaNotaPromissoria);
            // Each ImpressaoComprovantes? argument is cast inside its setter. For example, a null
            // impressaoDavLS leaves par_impressaodavls null, while any member stores whatever
            // integer that member is defined with.
            SetPar_ImpressaoDavLS(impressaoDavLS);
            SetPar_ImpressaoCondicional(impressaoCondicional);
            SetPar_ViasImpressaoCondicional(viasImpressaoCondicional);
            SetPar_ImpressaoRecbtoParcela(impressaoRecebimentoParcelas);
            SetPar_ViasImpressaoRecbtoParcela(viasImpressaoRecebimentoParcelas);
            // tipoCustoNfTransferencia is a TipoPrecoUtilizar, not an ImpressaoComprovantes, even
            // though it sits among the printing arguments.
            SetPar_CustoPadraoNfTransferencia(tipoCustoNfTransferencia);
            SetPar_ViasImpressaoNfce(viasImpressaoNfce);
            SetPar_ViasImpressaoDavls(viasImpressaoDavLs);
            // Stored on a property with [DataMember], so it travels with the serialized
            // entity.
            SetPar_ImprimirDescontoCadaItem(imprimirdescontocadaitem);
            SetPar_ImpressaoNfce(impressaoNfce);
            SetPar_ImpressaoCarne(impressaoCarne);
            SetPar_ViasImpressaoCarne(viasImpressaoCarne);
        }

        /// <summary>
        /// The count is stored as given; null, zero and negative counts are all kept.
        /// </summary>
        public void SetPar_ViasImpressaoDavls(int? viasImpressaoDavLs)
        {
            par_viasimpressaodavls = viasImpressaoDavLs;
        }

        public void SetPar_ViasImpressaoNfce(int? viasImpressaoNfce)
        {
            par_viasimpressaonfce = viasImpressaoNfce;
        }

        /// <summary>
        /// Stores the enum's numeric value; null passes through as null, and any int cast to the
        /// enum is stored unchecked.
        /// </summary>
        public void SetPar_CustoPadraoNfTransferencia(TipoPrecoUtilizar? tipoCustoNfTransferencia)
        {
            par_custopadraonftransferencia = (int?)tipoCustoNfTransferencia;
        }

        public void SetPar_ViasImpressaoRecbtoParcela(int? viasImpressaoRecebimentoParcelas)
        {
            par_viasimpressaorecbtoparcela = viasImpressaoRecebimentoParcelas;
        }

        /// <summary>
        /// A null choice stays null, distinct from the code of any ImpressaoComprovantes member.
        /// </summary>
        public void SetPar_ImpressaoRecbtoParcela(ImpressaoComprovantes? impressaoRecebimentoParcelas)
        {
            par_impressaorecbtoparcela = (int?)impressaoRecebimentoParcelas;
        }

        public void SetPar_ViasImpressaoCondicional(int? viasImpressaoCondicional)
        {
            par_viasimpressaocondicional = viasImpressaoCondicional;
        }

        public void SetPar_ImpressaoCondicional(ImpressaoComprovantes? impressaoCondicional)
        {
            // The cast only turns the nullable enum into its int value; it does not check the
            // value against the defined members.
            par_impressaocondicional = (int?)impressaoCondicional;
        }

        public void SetPar_ImpressaoDavLS(ImpressaoComprovantes? impressaoDavLS)
        {
            par_impressaodavls = (int?)impressaoDavLS;
        }

        public void SetPar_MarkupProduto(decimal? markupProduto)
        {
            // This is the same assignment a caller could make through the public property, so no
            // rule here depends on going through this method.
            par_markupproduto = markupProduto;
        }

        public void SetPar_UsaLimiteCredito(bool usaLimiteCredito)
        {
            par_usalimitecredito = usaLimiteCredito;
        }

        public void SetPar_DescritivoPromissoria(string descritivoPromissoria)
        {
            par_descritivopromissoria = descritivoPromissoria;
        }

        public void SetPar_DiasToleranciaCobrancaJuro(int? diasToleranciaCobrancaJurosParcelaVencida)
        {
            par_diastoleranciacobrancajuro = diasToleranciaCobrancaJurosParcelaVencida;
        }

        public void SetPar_PercJuroMesParcelaVencida(decimal? percentualJurosMesParcelaVencida)
        {
            par_percjuromesparcelavencida = percentualJurosMesParcelaVencida;
        }

        public void SetPar_69(bool parametro69)
        {
            par_69 = parametro69;
        }

        public void SetEmp_Id(int codigoEmpresa)
        {
            emp_id = codigoEmpresa;
        }

        public void SetPar_ContaGerencialValePresente(long? contaGerencialValePresente)
        {
            // Null clears the link, and nothing here checks that a non-null id refers to an
            // existing record.
            par_contagerencialvalepresente = contaGerencialValePresente;
        }

        public void SetPar_ContaGerencialValePresentePrazo(long? contaGerencialValePresentePrazo)
        {
            par_contagervalepresenteprazo = contaGerencialValePresentePrazo;
        }

        public void SetPar_ContaGerencialSuprimentoPDV(long? contagerencialSuprimentoPDV)
        {
            par_contagerencialsuprimentopdv = contagerencialSuprimentoPDV;
        }

        public void SetPar_ContaGerencialSangriaPDV(long? contagerencialSangriaPDV)
        {
            par_contagerencialsangriapdv = contagerencialSangriaPDV;
        }

        public void SetPar_OperacaoId(long? operacaoId)
        {
            // This writes ope_id, the one field here without the par_ prefix, even though the
            // method is named SetPar_.
            ope_id = operacaoId;
        }
        public void SetPar_PercentualLimiteCredito(decimal? percentualLimiteCredito)
        {
            par_percentuallimitecredito = percentualLimiteCredito;
        }

        public void SetPar_DiasToleranciaParcela(int? diasToleranciaParcela)
        {
            par_diastoleranciaparcela = diasToleranciaParcela;
        }

        public void SetPar_CtgRecebimentoParcela(long? ctgRecebimentoParcela)
        {
            par_ctgrecebimentoparcela = ctgRecebimentoParcela;
        }

        public void SetPar_DiasRetornoCondicional(int? diasRetornoCondicional)
        {
            par_diasretornocondicional = diasRetornoCondicional;
        }

        public void SetPar_UsaNotaPromissoria(bool usaNotaPromissoria)
        {
            par_usanotapromissoria = usaNotaPromissoria;
        }

        public void SetPar_ImprimirDescontoCadaItem(bool imprimirDescontoCadaItem)
        {
            par_imprimirdescontocadaitem = imprimirDescontoCadaItem;
        }

        public void SetPar_ImpressaoNfce(ImpressaoComprovantes? impressaoNfce)
        {
            // This uses the same int? cast as the other printing setters. par_impressaonfce and
            // par_viasimpressaonfce are set independently, so a count can be stored while no
            // printing mode is configured.
            par_impressaonfce = (int?)impressaoNfce;
        }

        public void SetPar_ImpressaoCarne(ImpressaoComprovantes? impressaoCarne)
        {
            // A null argument leaves par_impressaocarne null, the same state a materialized row
            // with no value has.
            par_impressaocarne = (int?)impressaoCarne;
        }

        public void SetPar_ViasImpressaoCarne(int? viasImpressaoCarne)
        {
            par_viasimpressaocarne = viasImpressaoCarne;
        }

        /// <summary>
        /// Not called from the constructor, so a new instance keeps false until this is called.
        /// </summary>
        public void SetPar_PreferirNfeTipo2Cnpj(bool preferirNfeTipo2Cnpj)
        {
            // This is a plain bool with no nullable state, so this preference cannot be recorded
            // as not configured, unlike the int? options.
            par_preferenfetipo2cnpj = preferirNfeTipo2Cnpj;
        }
    }
}
