/*
 * Groups the settings of a boleto definition tied to a FormaPagamento through fpg_id: message
 * lines, interest and fine values, agreement and contract numbers, a nosso-numero range, protest
 * and write-off days, and print and remittance options. Most coded options are wrapped in small
 * classes declared below, each with a single key field, so each travels as a nested object rather
 * than a bare value.
 */
namespace MelbeTro.Domain.DTO.API
{
    public class DefinicaoBoleto
    {
        public long dbl_id { get; set; }

        public long fpg_id { get; set; }

        public string dbl_mensagem1 { get; set; }

        public string dbl_mensagem2 { get; set; }

        public string dbl_mensagem3 { get; set; }

        public string dbl_mensagemmora { get; set; }

        /// <summary>
        /// dbl_percjuromora and dbl_valormulta are plain decimals and read 0 when unset, while
        /// dbl_valorminimoprotesto is nullable.
        /// </summary>
        public decimal dbl_percjuromora { get; set; }

        public string dbl_numeroconvenio { get; set; }

        public string dbl_numerocontrato { get; set; }

        public int dbl_boletosfaltantes { get; set; }

        /// <summary>
        /// Both ends of the nosso-numero range are strings, so leading zeros are kept and no
        /// arithmetic is done on them here.
        /// </summary>
        public string dbl_nossonumerofinal { get; set; }

        public int? dbl_diasbaixa { get; set; }

        public int dbl_diasaplicarmulta { get; set; }

        public decimal? dbl_valorminimoprotesto { get; set; }

        public int? dbl_diasparaprotestar { get; set; }

        public string dbl_msglocalpagamento { get; set; }

        public string dbl_nossonumeroinicial { get; set; }

        public decimal dbl_valormulta { get; set; }

        public int dbl_modeloimpressao { get; set; }

        public TipoJuroMora dbl_tipojuromora { get; set; }

        public FormatoNossoNumero dbl_formatonossonumero { get; set; }

        public FormaEmissao dbl_formaemissao { get; set; }

        public DefinicaoBoletoCarteira carteira { get; set; }

        public DefinicaoBoletoAceite dbl_aceite { get; set; }

        public DefinicaoBoletoDistribuicao dbl_distribuicao { get; set; }

        public DenificaoBoletoCodigoProtesto dbl_codigoprotesto { get; set; }

        public DefinicaoBoletoCodigoMulta dbl_codigomulta { get; set; }

        public DefinicaoBoletoCodigoBaixa dbl_codigobaixa { get; set; }

        public DefinicaoBoletoPadraoArquivoRemessa dbl_padraoarquivoremessa { get; set; }
    }

    public class TipoJuroMora
    {
        public int key { get; set; }
    }

    /// <summary>
    /// Unlike the key wrappers, this one carries cvn_id, and DefinicaoBoletoCarteira below carries
    /// crt_id.
    /// </summary>
    public class FormatoNossoNumero
    {
        public int cvn_id { get; set; }
    }

    public class FormaEmissao
    {
        public int key { get; set; }
    }

    public class DefinicaoBoletoCarteira
    {
        public int crt_id { get; set; }
    }

    /// <summary>
    /// The only wrapper whose key is a string rather than an int.
    /// </summary>
    public class DefinicaoBoletoAceite
    {
        public string key { get; set; }
    }

    public class DefinicaoBoletoDistribuicao
    {
        public int key { get; set; }
    }

    public class DenificaoBoletoCodigoProtesto
    {
        public int key { get; set; }
    }

    public class DefinicaoBoletoCodigoMulta
    {
        public int key { get; set; }
    }

    public class DefinicaoBoletoCodigoBaixa
    {
        public int key { get; set; }
    }

    public class DefinicaoBoletoPadraoArquivoRemessa
    {
        public int key { get; set; }
    }

}
