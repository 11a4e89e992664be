/*
 * RecebimentoCartaoDTO wraps the RecebimentoCartao entity with a list of
 * RecebimentoCartaoParcelaDTO entries, and both of its constructors start that list empty.
 * RecebimentoCartaoParcelaDTO has two constructors that fill different subsets: one sets amounts
 * with nulls turned into 0, and the other sets only the three ids and leaves the amounts at 0.
 */
using MelbeTro.Data.Local.Entidades;
using System.Collections.Generic;

namespace MelbeTro.PDV.Desktop.DTO
{
    public class RecebimentoCartaoDTO : RecebimentoCartao
    {
        public List<RecebimentoCartaoParcelaDTO> recebimentoCartaoParcela { get; set; }

        /// <summary>
        /// Copies fields one by one from the argument, so passing null throws a
        /// NullReferenceException on the first access, and any RecebimentoCartao member not
        /// assigned below keeps its default value in the copy.
        /// </summary>
        public RecebimentoCartaoDTO(RecebimentoCartao recebimentoCartao)
        {
            this.rcc_id = recebimentoCartao.rcc_id;
            this.loc_id = recebimentoCartao.loc_id;
            this.ntf_id = recebimentoCartao.ntf_id;
            this.NotaFiscalId = recebimentoCartao.NotaFiscalId;
            this.bce_id = recebimentoCartao.bce_id;
            this.rcc_parcelarecebimento = recebimentoCartao.rcc_parcelarecebimento;
            this.rcc_valor = recebimentoCartao.rcc_valor;
            this.rcc_nsu = recebimentoCartao.rcc_nsu;
            this.rcc_previsaorecebimento = recebimentoCartao.rcc_previsaorecebimento;
            this.rcc_conciliado = recebimentoCartao.rcc_conciliado;
            this.nfp_id = recebimentoCartao.nfp_id;
            this.notaFiscalFormaPgtoId = recebimentoCartao.notaFiscalFormaPgtoId;
            this.fpg_id = recebimentoCartao.fpg_id;
            this.cpg_id = recebimentoCartao.cpg_id;
            this.rcc_datalancamento = recebimentoCartao.rcc_datalancamento;
            this.adq_id = recebimentoCartao.adq_id;
            this.Id = recebimentoCartao.Id;
            this.recebimentoCartaoParcela = new List<RecebimentoCartaoParcelaDTO>();
        }

        public RecebimentoCartaoDTO()
        {
            this.recebimentoCartaoParcela = new List<RecebimentoCartaoParcelaDTO>();
        }
    }

    public class RecebimentoCartaoParcelaDTO
    {
        public long? recebimentoCartaoId { get; set; }
        public long? recebimentoCartaoParcelaId { get; set; }
        public long? prc_id { get; set; }
        public decimal rcp_valor { get; set; }
        public decimal rcp_valorjuros { get; set; }
        public decimal rcp_valormulta { get; set; }
        public decimal rcp_valordesconto { get; set; }

        /// <summary>
        /// Id is optional and defaults to null; recebimentoCartaoId is never set by this
        /// constructor and stays null.
        /// </summary>
        public RecebimentoCartaoParcelaDTO(long? codigoParcela, decimal valor, decimal? valorJuros, decimal? valorMulta, decimal? valorDesconto, int? Id = null)
        {
            this.prc_id = codigoParcela;
            this.rcp_valor = valor;
            // Null adjustments become 0: for example, valorJuros null and valorMulta 2.50 give
            // rcp_valorjuros 0 and rcp_valormulta 2.50, so the non-nullable fields can no longer
            // tell null from 0.
            this.rcp_valorjuros = valorJuros != null ? valorJuros.Value : 0;
            this.rcp_valormulta = valorMulta != null ? valorMulta.Value : 0;
            this.rcp_valordesconto = valorDesconto != null ? valorDesconto.Value : 0;
            this.recebimentoCartaoParcelaId = Id;
        }

        /// <summary>
        /// Sets only ids; rcp_valor and the three adjustment amounts keep their default of 0.
        /// </summary>
        public RecebimentoCartaoParcelaDTO(long? recebimentoCartaoId, long? recebimentoCartaoParcelaId, long? codigoParcela)
        {
            this.recebimentoCartaoId = recebimentoCartaoId;
            this.recebimentoCartaoParcelaId = recebimentoCartaoParcelaId;
            this.prc_id = codigoParcela;
        }
    }
}
