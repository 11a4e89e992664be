using System;

namespace MelbeTro.Domain.Entities
{
    /// <summary>
    /// Tabela de controle das parcelas existentes nos recebimentos feitos ex(Parcelas que seram cobradas por ocasião de uma venda em cartão crédito)
    /// </summary>
    public class RecebimentoCartaoParcela : EntidadeSincro
    {
        #region Propriedades

        /// <summary>
        /// Codigo unico do relacionamento
        /// </summary>
        public Int64 rcp_id { get; set; }

        /// <summary>
        /// Codigo do controle do recebimento que esta sendo cobrado
        /// </summary>
        public Int64 rcc_id { get; set; }

        /// <summary>
        /// Codigo da parcela a ser cobrada
        /// </summary>
        public Int64 prc_id { get; set; }

        public decimal rcp_valor { get; set; }

        public Decimal? rcp_valorjuros { get; set; }

        public Decimal? rcp_valormulta { get; set; }

        public Decimal? rcp_valordesconto { get; set; }

        public Int64? rec_id { get; set; }

        #endregion

        #region Referencias

        /// <summary>
        /// Informações do recebimento com cartão ao qual esta referenciada esta parcela
        /// </summary>
        public virtual RecebimentoCartao RecebimentoCartao { get; set; }

        /// <summary>
        /// Informações da parcela cobrada com cartão
        /// </summary>
        public virtual Parcela Parcela { get; set; }

        /// <summary>
        /// Informações do recibo criado para esta parcela
        /// </summary>
        public virtual Recibo Recibo { get; set; }

        #endregion

        /// <summary>
        /// The parameterless constructor is public here, so an instance can be created with every
        /// field at its default.
        /// </summary>
        public RecebimentoCartaoParcela()
        { }

        /// <summary>
        /// None of these setters performs a check. A zero id or a negative value is stored as
        /// given, and juros, multa, desconto and recibo default to null.
        /// </summary>
        public RecebimentoCartaoParcela(Int64 codigoRecebimentoCartao, Int64 codigoParcela, decimal valor, Decimal? valorJuros = null, Decimal? valorMulta = null, Decimal? valorDesconto = null, Int64? IdRecibo = null)
        {
            SetRcc_id(codigoRecebimentoCartao);
            SetPrc_id(codigoParcela);
            SetRcp_valor(valor);
            SetRcp_valorJuros(valorJuros);
            SetRcp_valorMulta(valorMulta);
            SetRcp_valorDesconto(valorDesconto);
            SetRcp_IdRecibo(IdRecibo);
        }

        #region Métodos

        public void SetRcc_id(Int64 codigoRecebimentoCartao)
        {
            rcc_id = codigoRecebimentoCartao;
        }

        public void SetPrc_id(Int64 codigoParcela)
        {
            prc_id = codigoParcela;
        }

        public void SetRcp_valor(Decimal valor)
        {
            rcp_valor = valor;
        }

        public void SetRcp_valorJuros(Decimal? valorJuros)
        {
            rcp_valorjuros = valorJuros;
        }

        public void SetRcp_valorMulta(Decimal? valorMulta)
        {
            rcp_valormulta = valorMulta;
        }

        public void SetRcp_valorDesconto(Decimal? valorDesconto)
        {
            rcp_valordesconto = valorDesconto;
        }

        /// <summary>
        /// rec_id stays null until a receipt is linked to this instalment.
        /// </summary>
        public void SetRcp_IdRecibo(Int64? IdRecibo)
        {
            rec_id = IdRecibo;
        }

        #endregion
    }
}
