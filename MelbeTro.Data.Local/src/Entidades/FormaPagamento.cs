/*
 * Maps a payment method to the table FormaPagamento, keyed by an fpg_id the caller supplies. It
 * nests two enums that name values of its int column fpg_tipopagamento, and since sqlite-net maps
 * only properties, the enums add no columns.
 */
using System;
using SQLite;

namespace MelbeTro.Data.Local.Entidades
{
    [Table("FormaPagamento")]
    public class FormaPagamento
    {
        [PrimaryKey]
        public long fpg_id { get; set; }
        public long? ctc_id { get; set; }
        public bool fpg_ativo { get; set; }
        public string fpg_descricao { get; set; }
        public bool fpg_padraosistema { get; set; }
        public bool fpg_quitacaoantecipacao { get; set; }
        public int? fpg_tipointegracao { get; set; }
        public int fpg_tipopagamento { get; set; }
        public long? loc_id { get; set; }
        public int? fpg_codigofuncaotef { get; set; }
        public long? fpg_condicaopadrao { get; set; }
        public decimal? fpg_descontopadrao { get; set; }
        public bool fpg_emiteboleto { get; set; }
        public bool fpg_imprimecarne { get; set; }
        public bool fpg_principal { get; set; }
        public int fpg_tipoavistaaprazo { get; set; }
        public bool? fpg_usatef { get; set; }
        public bool Pix { get; set; }

        /// <summary>Valores de fpg_tipopagamento (os códigos do meio de pagamento da NF-e).</summary>
        public enum TiposFormaPagamento
        {
            /// <summary>
            /// The numbers are not contiguous, so casting an arbitrary fpg_tipopagamento such as 7
            /// gives a value with no named member, and Enum.IsDefined returns false for it.
            /// </summary>
            Dinheiro = 1,
            Cheque = 2,
            CartaoCredito = 3,
            CartaoDebito = 4,
            CreditoLoja = 5,
            ValePresente = 12,
            BoletoCaixa104 = 15,
            Outros = 99,
            Ciashop = 100,
            ValePresenteCiashop = 101,
            LinxPayCreditoLoja = 102
        }

        /// <summary>
        /// This enum repeats the first five members of TiposFormaPagamento with the same numbers.
        /// Converting through int, as in (TiposFormaPagamento)(int)tipopagamento.Cheque, therefore
        /// yields TiposFormaPagamento.Cheque (2).
        /// </summary>
        public enum tipopagamento
        {
            Dinheiro = 1,
            Cheque = 2,
            CartaoCredito = 3,
            CartaoDebito = 4,
            CreditoLoja = 5
        }
    }
}
