/*
 * Represents one current-account movement. The public constructor sends each argument through its
 * matching setter, so building an instance applies the same checks as calling those setters later.
 * Only a few setters validate. loc_id, mcc_valor and mcc_entradasaida always go through a Guard
 * call. ctg_id, prc_id and orc_id are checked only when a value is present. Every other setter
 * stores its argument as given. The protected parameterless constructor lets Entity Framework
 * create instances without running any of these checks.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using MelbeTro.Helpers;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Enuns;

namespace MelbeTro.Domain.Entities
{
    /// <summary>
    /// DataContract serialization is opt-in, so only members marked DataMember are written out; the
    /// navigation properties below carry no such attribute and stay out of the serialized form.
    /// </summary>
    [DataContract]
    public class MovimentoContaCorrente : EntidadeSincro
    {
        /// <summary>
        /// The constructor never assigns mcc_id, so a new instance keeps the default 0 until
        /// something sets it through this public setter.
        /// </summary>
        [DataMember]
        public long mcc_id { get; set; }
        [DataMember]
        public long? ctc_id { get; private set; }
        [DataMember]
        public long loc_id { get; private set; }
        [DataMember]
        public long? ctg_id { get; private set; }
        [DataMember]
        public int? tpd_id { get; private set; }
        [DataMember]
        public long? prc_id { get; private set; }
        [DataMember]
        public long? fpg_id { get; private set; }
        [DataMember]
        public long? cpg_id { get; private set; }
        [DataMember]
        public long? pes_id { get; private set; }
        [DataMember]
        public DateTime mcc_datahora { get; private set; }
        [DataMember]
        public decimal mcc_valor { get; private set; }
        [DataMember]
        public decimal? mcc_valorjuros { get; private set; }
        [DataMember]
        public decimal? mcc_valormulta { get; private set; }
        [DataMember]
        public decimal? mcc_valordesconto { get; private set; }
        [DataMember]
        public string mcc_complemento { get; private set; }
        /// <summary>
        /// Holds the integer value of the TipoMovimentacaoFinanceira passed to the constructor, not
        /// the enum itself.
        /// </summary>
        [DataMember]
        public int mcc_entradasaida { get; private set; }
        [DataMember]
        public bool mcc_conciliado { get; private set; }
        [DataMember]
        public string mcc_numerodocumento { get; private set; }
        [DataMember]
        public long? ntf_id { get; private set; }
        /// <summary>
        /// Unlike most fields, this one has a public setter and is written directly rather than
        /// through a Set method; the constructor always starts it at false.
        /// </summary>
        [DataMember]
        public bool mcc_estornado { get; set; }
        /// <summary>
        /// Holds the id of another movement; SetMcc_MovimentoEstornado stores it without any check.
        /// </summary>
        [DataMember]
        public long? mcc_movimentoestornado { get; private set; }
        /// <summary>
        /// Has a public setter as well as SetMcc_Transferencia; neither path validates the value.
        /// </summary>
        [DataMember]
        public long? mcc_transferencia { get; set; }
        [DataMember]
        public long? nfp_id { get; private set; }
        [DataMember]
        public bool? mcc_quitadoantecipacao { get; private set; }
        [DataMember]
        public long? his_id { get; private set; }
        [DataMember]
        public long? pdm_id { get; private set; }
        [DataMember]
        public long? orc_id { get; private set; }
        /// <summary>
        /// This property has no DataMember attribute, so DataContract serialization leaves it out,
        /// although the constructor still fills it through SetAnm_Id.
        /// </summary>
        public long? anm_id { get; private set; }
        [DataMember]
        public bool mcc_naomovimentacaixa { get; private set; }
        [DataMember]
        public long? rec_id { get; private set; }
        [DataMember]
        public long? usu_id { get; private set; }

        #region Relacionamentos

        /// <summary>
        /// The navigation properties are virtual so Entity Framework can override them in proxies
        /// for lazy loading; nothing in this class assigns them.
        /// </summary>
        public virtual ContaCorrente ContaCorrente { get; set; }
        public virtual Local Local { get; set; }
        public virtual ContaGerencial ContaGerencial { get; set; }
        public virtual TipoDocumento TipoDocumento { get; set; }
        public virtual Pessoa Pessoa { get; set; }
        public virtual NotaFiscalFormaPgto NotaFiscalFormaPgto { get; set; }
        public virtual Parcela Parcela { get; set; }
        public virtual FormaPagamento FormaPagamento { get; set; }
        public virtual CondicaoPagamento CondicaoPagamento { get; set; }
        public virtual Historico Historico { get; set; }
        public virtual PartidaDobradaMovimento PartidaDobradaMovimento { get; set; }
        public virtual OrdemCompra OrdemCompra { get; set; }
        public virtual Usuario Usuario { get; set; }

        /// <summary>
        /// The constructors here do not initialize these collections, so they stay null on a new
        /// instance until something assigns them.
        /// </summary>
        public virtual ICollection<Cheque> Cheques { get; set; }
        public virtual ICollection<CaucaoTitulo> CaucaoTitulos { get; set; }
        public virtual ICollection<OcorrenciaCheque> OcorrenciaCheques { get; set; }
        public virtual ICollection<AntecipacaoClienteFornecedor> AntecipacoesClientesFornecedores { get; set; }

        public virtual Recibo Recibo { get; set; }

        #endregion

        /// <summary>
        /// Construtor protegido para o Entity Framework
        /// </summary>
        protected MovimentoContaCorrente()
        {
        }

        /// <summary>
        /// Cria uma nova instância da classe MovimentoContaCorrente.
        /// </summary>
        public MovimentoContaCorrente(
                long? idContaCorrente,
                long idLocal,
                long? idContaGerencial,
                int? idTipodeDocumento,
                long? idPessoa,
                long? idParcela,
                DateTime datahora,
                decimal valor,
                decimal? valorJuros,
                decimal? valorMulta,
                decimal? valorDesconto,
                string complemento,
                TipoMovimentacaoFinanceira entradasaida,
                bool conciliado,
                string numeroDocumento,
                long? codigoNotaFiscal,
                long? transferencia,
                long? idNotaFormaPagamento,
                bool? quitadoAntecipacao,
                long? historico,
                long? partida = null,
                long? formaPagamento = null,
                long? condicaoPagamento = null,
                long? idOrdemCompra = null,
                long? idMovimentoAntecipacao = null,
                long? idMovimentoEstornado = null,
                bool naomovimentacaixa = false,
                long? idRecibo = null
    )
        {
            // Setters run in argument order, so when several arguments fail their Guard checks,
            // the earliest check in this sequence is reached first.
            this.SetCtc_Id(idContaCorrente);
            this.SetLoc_Id(idLocal);
            this.SetCtg_Id(idContaGerencial);
            this.SetTpd_Id(idTipodeDocumento);
            this.SetPrc_Id(idParcela);
            this.SetPes_Id(idPessoa);
            this.SetMcc_DataHora(datahora);
            this.SetMcc_Valor(valor);
            this.SetMcc_ValorJuros(valorJuros);
            this.SetMcc_ValorMulta(valorMulta);
            this.SetMcc_ValorDesconto(valorDesconto);
            this.SetMcc_Complemento(complemento);
            // The enum is cast to int here so that SetMcc_EntradaSaida can validate it with the
            // same id check used for keys.
            this.SetMcc_EntradaSaida((int)entradasaida);
            this.SetMcc_Conciliado(conciliado);
            this.SetMcc_NumeroDocumento(numeroDocumento);
            this.SetNtf_Id(codigoNotaFiscal);
            this.SetMcc_Transferencia(transferencia);
            // No setter is used here; every new movement starts as not reversed, whatever the
            // other arguments are.
            this.mcc_estornado = false;
            this.SetNfp_id(idNotaFormaPagamento);
            this.SetMcc_QuitadoAntecipacao(quitadoAntecipacao);
            this.SetHis_Id(historico);
            this.SetPdm_Id(partida);
            this.SetFpg_Id(formaPagamento);
            this.SetCpg_Id(condicaoPagamento);
            this.SetOrc_Id(idOrdemCompra);
            this.SetAnm_Id(idMovimentoAntecipacao);
            this.SetMcc_MovimentoEstornado(idMovimentoEstornado);
            this.SetMcc_NaoMovimentaCaixa(naomovimentacaixa);
            // The recibo id lands in rec_id; SetMcc_Recibo stores it without a check.
            this.SetMcc_Recibo(idRecibo);
        }

        public void SetMcc_MovimentoEstornado(long? idMovimentoEstornado)
        {
            this.mcc_movimentoestornado = idMovimentoEstornado;
        }

        public void SetOrc_Id(long? idOrdemCompra)
        {
            // A null argument skips both the check and the assignment, so an order id set earlier
            // stays in place; for example, SetOrc_Id(5) followed by SetOrc_Id(null) still leaves
            // orc_id at 5.
            if (idOrdemCompra.HasValue)
            {
                Guard.ParaIdValido(idOrdemCompra.Value, "A Ordem de Compra informada é inválida!");
                this.orc_id = idOrdemCompra;
            }
        }

        public void SetCpg_Id(long? condicaoPagamento)
        {
            this.cpg_id = condicaoPagamento;
        }

        public void SetFpg_Id(long? formaPagamento)
        {
            this.fpg_id = formaPagamento;
        }

        public void SetCtc_Id(long? idContaCorrente)
        {
            this.ctc_id = idContaCorrente;
        }

        public void SetLoc_Id(long idLocal)
        {
            // The local id is the only non-nullable foreign key here, and it is always passed to
            // ParaIdValido before being stored.
            Guard.ParaIdValido(idLocal, "O código do local não foi informado!");
            this.loc_id = idLocal;
        }

        public void SetCtg_Id(long? idContaGerencial)
        {
            // Only a present value is checked, but the assignment runs either way, so passing null
            // clears ctg_id; this differs from SetOrc_Id.
            if (idContaGerencial.HasValue)
            {
                Guard.ParaIdValido(idContaGerencial.Value, "O código da conta gerencial não foi informado!");
            }
            this.ctg_id = idContaGerencial;
        }

        public void SetTpd_Id(int? idTipodeDocumento)
        {
            this.tpd_id = idTipodeDocumento;
        }

        public void SetPes_Id(long? idPessoa)
        {
            this.pes_id = idPessoa;
        }

        public void SetPrc_Id(long? idParcela)
        {
            // Follows the same pattern as SetCtg_Id: a null skips the check and clears prc_id.
            if (idParcela.HasValue)
            {
                Guard.ParaIdValido(idParcela.Value, "O código da parcela não foi informado!");
            }
            this.prc_id = idParcela;
        }

        public void SetMcc_DataHora(DateTime datahora)
        {
            this.mcc_datahora = datahora;
        }

        public void SetMcc_Valor(decimal valor)
        {
            // Only the main amount is validated; interest, fine and discount are stored as given,
            // including null.
            Guard.ParaValorValido(valor, "O valor do lançamento não foi informado!");
            this.mcc_valor = valor;
        }

        public void SetMcc_ValorJuros(decimal? valorJuros)
        {
            this.mcc_valorjuros = valorJuros;
        }

        public void SetMcc_ValorMulta(decimal? valorMulta)
        {
            this.mcc_valormulta = valorMulta;
        }

        public void SetMcc_ValorDesconto(decimal? valorDesconto)
        {
            this.mcc_valordesconto = valorDesconto;
        }

        public void SetMcc_Complemento(string complemento)
        {
            this.mcc_complemento = complemento;
        }

        public void SetMcc_EntradaSaida(int entradasaida)
        {
            // The id check is reused on the movement-direction code, so this value must pass the
            // same rule as a key.
            Guard.ParaIdValido(entradasaida, "O tipo de lançamento entrada ou saída não foi informado!");
            this.mcc_entradasaida = entradasaida;
        }

        public void SetMcc_Conciliado(bool conciliado)
        {
            this.mcc_conciliado = conciliado;
        }

        public void SetMcc_NumeroDocumento(string numeroDocumento)
        {
            this.mcc_numerodocumento = numeroDocumento;
        }

        public void SetNtf_Id(long? codigoNotaFiscal)
        {
            this.ntf_id = codigoNotaFiscal;
        }

        public void SetMcc_Transferencia(long? transferncia)
        {
            this.mcc_transferencia = transferncia;
        }

        public void SetNfp_id(long? idNotaFormaPagamento)
        {
            this.nfp_id = idNotaFormaPagamento;
        }

        public void SetMcc_QuitadoAntecipacao(bool? quitadoAntecipacao)
        {
            this.mcc_quitadoantecipacao = quitadoAntecipacao;
        }

        public void SetHis_Id(long? historico)
        {
            this.his_id = historico;
        }

        public void SetPdm_Id(long? partida)
        {
            this.pdm_id = partida;
        }

        public void SetAnm_Id(long? idMovimentoAntecipacao)
        {
            this.anm_id = idMovimentoAntecipacao;
        }

        public void SetMcc_NaoMovimentaCaixa(bool naoMovimentaCaixa)
        {
            this.mcc_naomovimentacaixa = naoMovimentaCaixa;
        }

        public void SetMcc_Recibo(long? idRecibo)
        {
            this.rec_id = idRecibo;
        }
    }
}
