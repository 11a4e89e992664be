/*
 * Enumerates payment types, each with a display label in Description and, for most, an XmlEnum
 * text that XmlSerializer writes in place of the member name. Members are declared out of numeric
 * order, so each value is known by its number, not its position.
 */
using System.ComponentModel;
using System.Xml.Serialization;

namespace MelbeTro.Domain.Enuns
{
    /// <summary>
    /// Tipo de pagamento da forma de pagamento (fpg_tipopagamento) e do grupo detPag da NF-e: o número é o código tPag da NF-e.
    /// </summary>
    public enum FormaPagamento
    {
        /// <summary>
        /// XmlEnum keeps the two-digit form, so value 1 is written as "01".
        /// </summary>
        [XmlEnum("01"), Description("Dinheiro")]
        Dinheiro = 1,
        [XmlEnum("02"), Description("Cheque")]
        Cheque = 2,
        /// <summary>
        /// Cartao has no XmlEnum, so XmlSerializer writes the member name "Cartao" instead of a
        /// code. PagarMe, Mundipagg, FormaPagamentoAntecipacao, PagSeguro, Alelo, CarteiraDigital
        /// and Cashless behave the same way.
        /// </summary>
        [Description("Cartão")]
        Cartao = 24,
        [XmlEnum("99"), Description("Outros")]
        Outros = 99,
        [XmlEnum("03"), Description("Cartão de crédito")]
        CartaoCredito = 3,
        [Description("Pagar.me")]
        PagarMe = 6,
        [Description("Mundipagg")]
        Mundipagg = 7,
        [Description("Antecipação")]
        FormaPagamentoAntecipacao = 8,
        [Description("PagSeguro")]
        PagSeguro = 9,
        [XmlEnum("11"), Description("Vale refeição")]
        Vr = 11,
        [XmlEnum("10"), Description("Ticket")]
        Ticket = 10,
        [Description("Alelo")]
        Alelo = 21,
        [Description("Carteira digital")]
        CarteiraDigital = 23,
        [XmlEnum("15"), Description("Boleto bancário")]
        BoletoBancario = 15,
        [Description("Cashless")]
        Cashless = 25,
        [XmlEnum("04"), Description("Cartão de débito")]
        CartaoDebito = 4,
        [XmlEnum("05"), Description("Crédito loja")]
        CreditoLoja = 5,
        [XmlEnum("14"), Description("Duplicata mercantil")]
        DuplicataMercantil = 14,
        [XmlEnum("17"), Description("PIX")]
        Pix = 17,
        [XmlEnum("16"), Description("Depósito bancário")]
        Deposito = 16,
        [XmlEnum("18"), Description("Transferência bancária")]
        Transferencia = 18,
        [XmlEnum("90"), Description("Sem pagamento")]
        SemPagamento = 90
    }
}
