using MelbeTro.Helpers;
using System;
using System.Collections.Generic;

namespace MelbeTro.Domain.Entities
{
    /// <summary>
    /// Tabela de controle dos recebimentos relacionados a cada parcela
    /// </summary>
    public class RecebimentoCartao : EntidadeSincro
    {
        #region Propriedades

        /// <summary>
        /// Codigo Unico do controle de recebimento de parcela
        /// </summary>
        public Int64 rcc_id { get; set; }

        /// <summary>
        /// Codigo do Local de venda onde a cobrança foi efetivada
        /// </summary>
        public Int64 loc_id { get; set; }

        /// <summary>
        /// Codigo da Nota Fiscal onde a cobrança foi efetivada
        /// </summary>
        public Int64? ntf_id { get; set; }

        /// <summary>
        /// Codigo da parcela que esta sendo paga neste momento
        /// </summary>
        public Int64 bce_id { get; set; }

        /// <summary>
        /// Numero da parcela que será gerada ao receber a unidade da parcela.
        /// </summary>
        public Int32 rcc_parcelarecebimento { get; set; }

        /// <summary>
        /// Codigo do forma de pagamento utilizado para efetivar a venda
        /// </summary>
        public Int64? nfp_id { get; set; }

        /// <summary>
        /// Codigo da forma de pagamento utilizada quando gera a NOta
        /// </summary>
        public Int64? fpg_id { get; set; }

        /// <summary>
        /// Codifo do prazo que o cliente comprou
        /// </summary>
        public Int64? cpg_id { get; set; }

        /// <summary>
        /// valor utilizado na transação
        /// </summary>
        public decimal rcc_valor { get; set; }

        /// <summary>
        /// codigo de referencia da compra do cliente
        /// </summary>
        public string rcc_nsu { get; set; }

        /// <summary>
        /// Informação da data que deve ser recebido
        /// </summary>
        public DateTime rcc_previsaorecebimento { get; set; }

        public DateTime rcc_datalancamento { get; set; }

        /// <summary>
        /// informação se a transação ja foi conciliada ou não
        /// </summary>
        public bool rcc_conciliado { get; set; }

        /// <summary>
        /// Adquirente./Cielo/Rede/mercadopago/pagseguro
        /// </summary>
 
        public Int64? adq_id { get; set; }


        public Boolean? rcc_estornado { get; set; }
        



        /// <summary>
        /// Dados da Filial ou Local que foi efetivada a venda
        /// </summary>
        public virtual Local Local { get; set; }

        /// <summary>
        /// Informaçãoes da NF para possibilitar Rastreabilidade
        /// </summary>
        public virtual NotaFiscal NotaFiscal { get; set; }

        /// <summary>
        /// informações da bandeira/forma de pagamento utilizado na venda
        /// </summary>
        public virtual BandeiraCartaoEmpresa BandeiraCartaoEmpresa { get; set; }

        /// <summary>
        /// informações da bandeira/forma de pagamento utilizado na venda
        /// </summary>
        public virtual NotaFiscalFormaPgto NotaFiscalFormaPgto { get; set; }

        /// <summary>
        /// informações da bandeira/forma de pagamento utilizado na venda
        /// </summary>
        public virtual AdquirenteCartao AdquirenteCartao { get; set; }

        /// <summary>
        /// Informações da forma de pagamento utilizada na venda
        /// </summary>
        public virtual FormaPagamento FormaPagamento { get; set; }

        /// <summary>
        /// informações do prazo da venda
        /// </summary>
        public virtual CondicaoPagamento CondicaoPagamento { get; set; }

        /// <summary>
        /// Referencia dos Historico de tentativa de conciliação realizada
        /// </summary>
        public virtual ICollection<HistoricoConciliacaoCartao> HistoricoConciliacaoCartoes { get; set; }

        /// <summary>
        /// Refencia as parcelas cobradas nesta transação
        /// </summary>
        public virtual ICollection<Parcela> Parcelas { get; set; }

        #endregion

        #region Constructors

        protected RecebimentoCartao()
        {
            /* Construtor padrão */
        }

        /// <summary>
        /// Required values are checked before any field is written: local, card brand, instalment
        /// number and amount. The NSU, the invoice and the payment references may be null. When no
        /// launch date or forecast date is given, the current time is used for each.
        /// </summary>
        public RecebimentoCartao(Int64 codigoLocal, Int64? notaFiscalId, Int64 bandeiraCartaoEmpresaId, Int32 numeroParcelaRecebimento, Decimal valor, String nsuTransacao, DateTime? previsaoRecebimento, Boolean conciliado = false,
            Int64? notaFiscalFormaPgtoId = null, Int64? codigoFormaPagamento = null, Int64? codigoCondicaoPagamento = null, DateTime? dataLancamento = null, Int64? idAdquirente = null, Boolean estornado = false)
        {
            SetLoc_id(codigoLocal);
            SetNtf_id(notaFiscalId);
            SetBce_id(bandeiraCartaoEmpresaId);
            SetRcc_parcelaRecebimento(numeroParcelaRecebimento);
            SetRcc_valor(valor);
            SetRcc_nsu(nsuTransacao);
            SetRcc_previsaoRecebimento(previsaoRecebimento);
            SetRcc_conciliado(conciliado);
            SetNfp_id(notaFiscalFormaPgtoId);
            SetFpg_id(codigoFormaPagamento);
            SetCpg_id(codigoCondicaoPagamento);
            SetRcc_dataLancamento(dataLancamento);
            SetAdq_id(idAdquirente);
            SetRcc_estornado(estornado);
        }

        #endregion

        #region Métodos    
        public void SetRcc_dataLancamento(DateTime? dataLancamento)
        {
            // A supplied date is converted with ToLocalTime, so a value of Kind Local stays as it
            // is, a Utc value is shifted to local time, and an Unspecified value is treated as
            // UTC. When no date is given, the current local time is used.
            rcc_datalancamento = dataLancamento != null ? dataLancamento.Value.ToLocalTime() : DateTime.Now.ToLocalTime();
        }

        public void SetCpg_id(Int64? codigoCondicaoPagamento)
        {
            cpg_id = codigoCondicaoPagamento;
        }

        public void SetFpg_id(Int64? codigoFormaPagamento)
        {
            fpg_id = codigoFormaPagamento;
        }

        public void SetRcc_conciliado(Boolean conciliado)
        {
            rcc_conciliado = conciliado;
        }

        /// <summary>
        /// A missing forecast date falls back to the current time. Unlike the launch date, a
        /// supplied forecast date is stored without any time zone conversion.
        /// </summary>
        public void SetRcc_previsaoRecebimento(DateTime? previsaoRecebimento)
        {
            rcc_previsaorecebimento = previsaoRecebimento != null ? previsaoRecebimento.Value : DateTime.Now;
        }

        public void SetRcc_nsu(String nsuTransacao)
        {
            rcc_nsu = nsuTransacao;
        }

        /// <summary>
        /// The amount goes through Guard.ParaValorValido before it is stored.
        /// </summary>
        public void SetRcc_valor(Decimal valor)
        {
            Guard.ParaValorValido(valor, "O valor da transação deve ser informado!");
            rcc_valor = valor;
        }

        /// <summary>
        /// The int is widened to decimal so the same amount check used for rcc_valor applies to the
        /// instalment number.
        /// </summary>
        public void SetRcc_parcelaRecebimento(Int32 numeroParcelaRecebimento)
        {
            Guard.ParaValorValido((decimal)numeroParcelaRecebimento, "O numero da parcela deste recebimento deve ser informado!");
            rcc_parcelarecebimento = numeroParcelaRecebimento;
        }

        /// <summary>
        /// The card brand id must pass Guard.ParaIdValido, unlike the nullable references, which
        /// are stored as given.
        /// </summary>
        public void SetBce_id(Int64 bandeiraCartaoEmpresaId)
        {
            Guard.ParaIdValido(bandeiraCartaoEmpresaId, "O codigo da bandeira do cartão utilizado deve ser informada!");
            bce_id = bandeiraCartaoEmpresaId;
        }

        public void SetNtf_id(Int64? notaFiscalId)
        {
            ntf_id = notaFiscalId;
        }

        /// <summary>
        /// The local id must pass Guard.ParaIdValido because loc_id is not nullable.
        /// </summary>
        public void SetLoc_id(Int64 codigoLocal)
        {
            Guard.ParaIdValido(codigoLocal, "O codigo do local/filial onde esta sendo realizada a transação deve ser informado!");
            loc_id = codigoLocal;
        }

        public void SetNfp_id(Int64? notaFiscalFormaPgtoId)
        {
            nfp_id = notaFiscalFormaPgtoId;
        }

        public void SetAdq_id(Int64? idAdquirente)
        {
            adq_id = idAdquirente;
        }

        /// <summary>
        /// The parameter is a non-null Boolean, so the nullable column is only null on instances
        /// built through the protected constructor.
        /// </summary>
        public void SetRcc_estornado(Boolean estornado) 
        {
            rcc_estornado = estornado;
        }
        #endregion
    }
}
