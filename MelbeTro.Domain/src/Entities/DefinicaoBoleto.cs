/*
 * Stores the settings for issuing boletos under one FormaPagamento (fpg_id) and one carteira
 * (crt_id): messages, mora interest, nosso número format and range, protest, fine and baixa rules,
 * remittance file naming and print model. The public constructor passes each of its thirty
 * arguments to a matching setter, in parameter order, so construction and later edits share the
 * same guards. Setters for required codes call Guard.ParaIdValido, ParaValorValido or
 * ParaNullOuEmBranco before assigning, while optional texts and nullable values are stored without
 * checks. Enum arguments are kept as ints in the fields.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using MelbeTro.Domain.Enuns;
using MelbeTro.Helpers;

namespace MelbeTro.Domain.Entities
{
    [DataContractAttribute]
    public class DefinicaoBoleto : EntidadeSincro
    {
        /// <summary>
        /// dbl_id is the only scalar here with a public setter; the scalars after it have private
        /// setters.
        /// </summary>
        [DataMemberAttribute]
        public long dbl_id { get; set; }
        [DataMemberAttribute]
        public long fpg_id { get; private set; }
        [DataMemberAttribute]
        public string dbl_mensagem1 { get; private set; }
        [DataMemberAttribute]
        public string dbl_mensagem2 { get; private set; }
        [DataMemberAttribute]
        public string dbl_mensagem3 { get; private set; }
        [DataMemberAttribute]
        public string dbl_mensagemmora { get; private set; }
        /// <summary>
        /// The type is guarded by ParaIdValido in its setter, but the matching percentage below is
        /// nullable and unguarded, so a type can be stored with no rate.
        /// </summary>
        [DataMemberAttribute]
        public int dbl_tipojuromora { get; private set; }
        [DataMemberAttribute]
        public decimal? dbl_percjuromora { get; private set; }
        [DataMemberAttribute]
        public int dbl_formatonossonumero { get; private set; }
        [DataMemberAttribute]
        public string dbl_numeroconvenio { get; private set; }
        [DataMemberAttribute]
        public string dbl_numerocontrato { get; private set; }
        [DataMemberAttribute]
        public int dbl_formaemissao { get; private set; }
        [DataMemberAttribute]
        public int dbl_distribuicao { get; private set; }
        [DataMemberAttribute]
        public string dbl_aceite { get; private set; }
        [DataMemberAttribute]
        public int dbl_codigoprotesto { get; private set; }
        [DataMemberAttribute]
        public int? dbl_diasparaprotestar { get; private set; }
        [DataMemberAttribute]
        public decimal? dbl_valorminimoprotesto { get; private set; }
        [DataMemberAttribute]
        public int dbl_codigomulta { get; private set; }
        [DataMemberAttribute]
        public int dbl_diasaplicarmulta { get; private set; }
        [DataMemberAttribute]
        public decimal dbl_valormulta { get; private set; }
        [DataMemberAttribute]
        public int dbl_codigobaixa { get; private set; }
        [DataMemberAttribute]
        public int? dbl_diasbaixa { get; private set; }
        [DataMemberAttribute]
        public string dbl_msglocalpagamento { get; private set; }
        /// <summary>
        /// The start and end of the nosso número range are plain strings with no guard, and nothing
        /// here compares them.
        /// </summary>
        [DataMemberAttribute]
        public string dbl_nossonumeroinicial { get; private set; }
        [DataMemberAttribute]
        public string dbl_nossonumerofinal { get; private set; }
        [DataMemberAttribute]
        public int dbl_boletosfaltantes { get; private set; }
        [DataMemberAttribute]
        public string dbl_nomearquivoremessa { get; private set; }
        [DataMemberAttribute]
        public string dbl_extensaoarquivoremessa { get; private set; }
        /// <summary>
        /// Nullable int copy of a PadraoArquivoRemessa value; it is null when the caller passes
        /// null.
        /// </summary>
        [DataMemberAttribute]
        public int? dbl_padraoarquivoremessa { get; private set; }
        [DataMemberAttribute]
        public int crt_id { get; private set; }
        /// <summary>
        /// Int copy of a BoletoModeloImpressao value; the constructor passes Febraban when the
        /// argument is omitted.
        /// </summary>
        [DataMemberAttribute]
        public int dbl_modeloimpressao { get; private set; }
        public int dbl_especiedocumento { get; private set; }

        // Propriedade de navegação
        public virtual FormaPagamento FormaPagamento { get; set; }
        /// <summary>
        /// Navigation properties carry no DataMember, so data-contract serialization includes only
        /// the members marked with it.
        /// </summary>
        public virtual BoletoCarteira BoletoCarteira { get; set; }
        public virtual ICollection<Boleto> Boletos { get; set; }

        /// <summary>
        /// Runs no setter, so guarded fields such as fpg_id and crt_id stay 0 and dbl_aceite stays
        /// null until assigned.
        /// </summary>
        protected DefinicaoBoleto() { }
        public DefinicaoBoleto(long idFormaPagamento,
                               string mensagem1DefinicaoBoleto,
                               string mensagem2DefinicaoBoleto,
                               string mensagem3DefinicaoBoleto,
                               string mensagemMoraDefinicaoBoleto,
                               int tipoJuroMoraDefinicaoBoleto,
                               decimal? percJuroMoraDefinicaoBoleto,
                               int formatoNossoNumeroDefinicaoBoleto,
                               string numeroConvenioDefinicaoBoleto,
                               string numeroContratoDefinicaoBoleto,
                               int formaEmissaoDefinicaoBoleto,
                               int distribuicaoDefinicaoBoleto,
                               string aceiteDefinicaoBoleto,
                               int codigoProtestoDefinicaoBoleto,
                               int? diasParaProtestarDefinicaoBoleto,
                               decimal? valorMinimoProtestoDefinicaoBoleto,
                               int codigoMultaDefinicaoBoleto,
                               int diasAplicarMultaDefinicaoBoleto,
                               decimal valorMultaDefinicaoBoleto,
                               int codigoBaixaDefinicaoBoleto,
                               int? diasBaixaDefinicaoBoleto,
                               string mensagemLocalPagamentoDefinicaoBoleto,
                               string nossoNumeroInicialDefinicaoBoleto,
                               string nossoNumeroFinalDefinicaoBoleto,
                               int boletosFaltantesDefinicaoBoleto,
                               string nomeArquivoRemessa,
                               string extensaoArquivoRemessa,
                               PadraoArquivoRemessa? padraoArquivoRemessa,
                               int codigoCarteira,
                               BoletoModeloImpressao modeloImpressao = BoletoModeloImpressao.Febraban)
        {
            // Setters run in parameter order; if a guard throws, construction stops at that step
            // and the remaining setters do not run.
            SetFpg_Id(idFormaPagamento);
            SetDbl_Mensagem1(mensagem1DefinicaoBoleto);
            SetDbl_Mensagem2(mensagem2DefinicaoBoleto);
            SetDbl_Mensagem3(mensagem3DefinicaoBoleto);
            SetDbl_mensagemMora(mensagemMoraDefinicaoBoleto);
            SetDbl_TipoJuroMora(tipoJuroMoraDefinicaoBoleto);
            SetDbl_percJurMora(percJuroMoraDefinicaoBoleto);
            SetDbl_formatonossoNumero(formatoNossoNumeroDefinicaoBoleto);
            SetDbl_numeroConvenio(numeroConvenioDefinicaoBoleto);
            SetDbl_numeroContrato(numeroContratoDefinicaoBoleto);
            SetDbl_formaEmissao(formaEmissaoDefinicaoBoleto);
            SetDbl_distribuicao(distribuicaoDefinicaoBoleto);
            SetDbl_aceite(aceiteDefinicaoBoleto);
            SetDbl_codigoProtesto(codigoProtestoDefinicaoBoleto);
            SetDbl_diasParaProtestar(diasParaProtestarDefinicaoBoleto);
            SetDbl_valorMinimoProtesto(valorMinimoProtestoDefinicaoBoleto);
            SetDbl_codigoMulta(codigoMultaDefinicaoBoleto);
            SetDbl_diasAplicarMulta(diasAplicarMultaDefinicaoBoleto);
            SetDbl_valorMulta(valorMultaDefinicaoBoleto);
            SetDbl_codigoBaixa(codigoBaixaDefinicaoBoleto);
            SetDbl_diasBaixa(diasBaixaDefinicaoBoleto);
            SetDbl_msgLocalPagamento(mensagemLocalPagamentoDefinicaoBoleto);
            SetDbl_nossoNumeroInicial(nossoNumeroInicialDefinicaoBoleto);
            SetDbl_nossoNumeroFinal(nossoNumeroFinalDefinicaoBoleto);
            SetDbl_boletosFaltantes(boletosFaltantesDefinicaoBoleto);
            SetDbl_nomeArquivoRemessa(nomeArquivoRemessa);
            SetDbl_extensaoArquivoRemessa(extensaoArquivoRemessa);
            SetDbl_padraoArquivoRemessa(padraoArquivoRemessa);
            SetCrt_Id(codigoCarteira);
            SetDbl_modeloImpressao(modeloImpressao);
        }

        /// <summary>
        /// Takes an int, while SetFpg_Id below takes a long to match fpg_id.
        /// </summary>
        public void SetCrt_Id(int codigoCarteira)
        {
            Guard.ParaIdValido(codigoCarteira, "O código da carteira não foi informado!");

            crt_id = codigoCarteira;
        }

        public void SetFpg_Id(long idFormaPagamento)
        {
            // The guard runs first, so a value it rejects by throwing never reaches fpg_id.
            Guard.ParaIdValido(idFormaPagamento, "O código da condição de pagamento não foi informado!");

            fpg_id = idFormaPagamento;
        }

        /// <summary>
        /// The three message setters store any string, null or blank included, with no length or
        /// content check.
        /// </summary>
        public void SetDbl_Mensagem1(string mensagem1DefinicaoBoleto)
        {
            dbl_mensagem1 = mensagem1DefinicaoBoleto;
        }

        public void SetDbl_Mensagem2(string mensagem2DefinicaoBoleto)
        {
            dbl_mensagem2 = mensagem2DefinicaoBoleto;
        }

        public void SetDbl_Mensagem3(string mensagem3DefinicaoBoleto)
        {
            dbl_mensagem3 = mensagem3DefinicaoBoleto;
        }

        public void SetDbl_mensagemMora(string mensagemMoraDefinicaoBoleto)
        {
            dbl_mensagemmora = mensagemMoraDefinicaoBoleto;
        }

        public void SetDbl_TipoJuroMora(int tipoJuroMoraDefinicaoBoleto)
        {
            Guard.ParaIdValido(tipoJuroMoraDefinicaoBoleto, "O tipo de juro não foi informado!");

            dbl_tipojuromora = tipoJuroMoraDefinicaoBoleto;
        }

        /// <summary>
        /// Null and any decimal are stored unchanged; no range check is made on the percentage.
        /// </summary>
        public void SetDbl_percJurMora(decimal? percJuroMoraDefinicaoBoleto)
        {
            dbl_percjuromora = percJuroMoraDefinicaoBoleto;
        }

        public void SetDbl_formatonossoNumero(int formatoNossoNumeroDefinicaoBoleto)
        {
            Guard.ParaIdValido(formatoNossoNumeroDefinicaoBoleto, "O definição do nosso número não foi informada!");

            dbl_formatonossonumero = formatoNossoNumeroDefinicaoBoleto;
        }

        public void SetDbl_numeroConvenio(string numeroConvenioDefinicaoBoleto)
        {
            dbl_numeroconvenio = numeroConvenioDefinicaoBoleto;
        }

        public void SetDbl_numeroContrato(string numeroContratoDefinicaoBoleto)
        {
            dbl_numerocontrato = numeroContratoDefinicaoBoleto;
        }

        public void SetDbl_formaEmissao(int formaEmissaoDefinicaoBoleto)
        {
            Guard.ParaIdValido(formaEmissaoDefinicaoBoleto, "A forma de emissão do boleto não foi informada!");

            dbl_formaemissao = formaEmissaoDefinicaoBoleto;
        }

        public void SetDbl_distribuicao(int distribuicaoDefinicaoBoleto)
        {
            Guard.ParaIdValido(distribuicaoDefinicaoBoleto, "A distribuição da definição de boleto não foi informada!");

            dbl_distribuicao = distribuicaoDefinicaoBoleto;
        }

        /// <summary>
        /// Aceite is the only text in this class that must be non-null and non-blank; every other
        /// string setter stores what it gets.
        /// </summary>
        public void SetDbl_aceite(string aceiteDefinicaoBoleto)
        {
            Guard.ParaNullOuEmBranco(aceiteDefinicaoBoleto, "A definição de aceite não foi informada!");

            dbl_aceite = aceiteDefinicaoBoleto;
        }

        public void SetDbl_codigoProtesto(int codigoProtestoDefinicaoBoleto)
        {
            Guard.ParaIdValido(codigoProtestoDefinicaoBoleto, "O código do protesto não foi informado!");

            dbl_codigoprotesto = codigoProtestoDefinicaoBoleto;
        }

        /// <summary>
        /// Unlike the protest code, the day count is nullable and unchecked, so null is stored as
        /// is.
        /// </summary>
        public void SetDbl_diasParaProtestar(int? diasParaProtestarDefinicaoBoleto)
        {
            dbl_diasparaprotestar = diasParaProtestarDefinicaoBoleto;
        }

        public void SetDbl_valorMinimoProtesto(decimal? valorMinimoProtestoDefinicaoBoleto)
        {
            dbl_valorminimoprotesto = valorMinimoProtestoDefinicaoBoleto;
        }

        public void SetDbl_codigoMulta(int codigoMultaDefinicaoBoleto)
        {
            Guard.ParaIdValido(codigoMultaDefinicaoBoleto, "O código da multa não foi informado!");

            dbl_codigomulta = codigoMultaDefinicaoBoleto;
        }

        /// <summary>
        /// The day count goes through ParaIdValido, the same guard used for ids and codes, not
        /// through a separate range check.
        /// </summary>
        public void SetDbl_diasAplicarMulta(int diasAplicarMultaDefinicaoBoleto)
        {
            Guard.ParaIdValido(diasAplicarMultaDefinicaoBoleto, "O número de dias para aplicação da multa não foi informado!");

            dbl_diasaplicarmulta = diasAplicarMultaDefinicaoBoleto;
        }

        /// <summary>
        /// The only setter here using ParaValorValido; dbl_valormulta is a non-nullable decimal,
        /// whereas the minimum protest value is nullable and unguarded.
        /// </summary>
        public void SetDbl_valorMulta(decimal valorMultaDefinicaoBoleto)
        {
            Guard.ParaValorValido(valorMultaDefinicaoBoleto, "O valor da multa não foi informado!");

            dbl_valormulta = valorMultaDefinicaoBoleto;
        }

        public void SetDbl_codigoBaixa(int codigoBaixaDefinicaoBoleto)
        {
            Guard.ParaIdValido(codigoBaixaDefinicaoBoleto, "O código da baixa não foi informado!");

            dbl_codigobaixa = codigoBaixaDefinicaoBoleto;
        }

        /// <summary>
        /// Like diasParaProtestar, null is accepted and stored as is.
        /// </summary>
        public void SetDbl_diasBaixa(int? diasBaixaDefinicaoBoleto)
        {
            dbl_diasbaixa = diasBaixaDefinicaoBoleto;
        }

        public void SetDbl_msgLocalPagamento(string mensagemLocalPagamentoDefinicaoBoleto)
        {
            dbl_msglocalpagamento = mensagemLocalPagamentoDefinicaoBoleto;
        }

        public void SetDbl_nossoNumeroInicial(string nossoNumeroInicialDefinicaoBoleto)
        {
            dbl_nossonumeroinicial = nossoNumeroInicialDefinicaoBoleto;
        }

        public void SetDbl_nossoNumeroFinal(string nossoNumeroFinalDefinicaoBoleto)
        {
            dbl_nossonumerofinal = nossoNumeroFinalDefinicaoBoleto;
        }

        /// <summary>
        /// Although this is a count, it goes through ParaIdValido, the guard used for ids.
        /// </summary>
        public void SetDbl_boletosFaltantes(int boletosFaltantesDefinicaoBoleto)
        {
            Guard.ParaIdValido(boletosFaltantesDefinicaoBoleto, "Os boletos faltantes não foram informados!");

            dbl_boletosfaltantes = boletosFaltantesDefinicaoBoleto;
        }

        /// <summary>
        /// File name and extension are stored separately and unchecked; nothing in this class joins
        /// them.
        /// </summary>
        public void SetDbl_nomeArquivoRemessa(string nomeArquivoRemessa)
        {
            dbl_nomearquivoremessa = nomeArquivoRemessa;
        }

        public void SetDbl_extensaoArquivoRemessa(string extensaoArquivoRemessa)
        {
            dbl_extensaoarquivoremessa = extensaoArquivoRemessa;
        }

        public void SetDbl_padraoArquivoRemessa(PadraoArquivoRemessa? padraoArquivoRemessa)
        {
            // Casting a nullable enum to int? keeps null as null and otherwise stores the enum's
            // underlying number.
            dbl_padraoarquivoremessa = (int?)padraoArquivoRemessa;
        }

        public void SetDbl_modeloImpressao(BoletoModeloImpressao modeloImpressao)
        {
            // Stores the enum's underlying int; with the constructor's default this is the number
            // of BoletoModeloImpressao.Febraban.
            dbl_modeloimpressao = (int)modeloImpressao;
        }
    }
}
