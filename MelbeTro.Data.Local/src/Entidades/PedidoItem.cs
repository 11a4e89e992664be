/*
 * Defines the local SQLite row for one order item: quantity, unit price and total, optional
 * adjustments, ICMS base, rate and value, costs, NCM codes, and descriptions copied from the
 * product and its group. It holds two order references of different types: PedidoId, an int? like
 * the local Pedido.Id, and ped_id, a long like Pedido.ped_id. The full constructor sets PedidoId
 * but not ped_id. Every amount is stored as given, and nothing in the class computes one value
 * from another.
 */
using System;
using SQLite;

namespace MelbeTro.Data.Local.Entidades
{
    [Table("PedidoItem")]
    public class PedidoItem
    {
        [PrimaryKey, AutoIncrement]
        public int? Id { get; set; }
        public decimal? pdi_basecalculoicms { get; set; }
        /// <summary>
        /// The index serves lookups by pdi_id. The constructor never sets it, so it reads 0 until a
        /// caller assigns it.
        /// </summary>
        [Indexed]
        public long pdi_id { get; set; }
        public decimal? pdi_percentualicms { get; set; }
        public decimal? pdi_qtdeentregue { get; set; }
        /// <summary>
        /// Quantity, unit price and total are non-nullable. For 2 × 10.00 less a 1.00 discount,
        /// pdi_valortotal holds whatever the caller passed; 19.00 is not worked out here.
        /// </summary>
        public decimal pdi_quantidade { get; set; }
        /// <summary>
        /// The surcharge, discount, freight, ICMS and other-expense amounts are nullable, so "not
        /// given" (null) differs from 0.
        /// </summary>
        public decimal? pdi_valoracrescimo { get; set; }
        public decimal? pdi_valordesconto { get; set; }
        public decimal? pdi_valorfrete { get; set; }
        public decimal? pdi_valoricms { get; set; }
        public decimal? pdi_valoroutrasdespesas { get; set; }
        public decimal pdi_valortotal { get; set; }
        public decimal pdi_valorunitario { get; set; }
        public int? PedidoId { get; set; }
        public long? ltp_id { get; set; }
        public string ltp_nome { get; set; }
        public decimal? pdi_custoatual { get; set; }
        public decimal? pdi_customedio { get; set; }
        public string pdi_ncm { get; set; }
        public string pdi_ncmext { get; set; }
        public int? pdi_nroitemordemcompra { get; set; }
        public string pdi_nroordemcompra { get; set; }
        public string pdi_observacao { get; set; }
        public decimal? pdi_qtdedevolvido { get; set; }
        public decimal? pdi_valorseguro { get; set; }
        /// <summary>
        /// ped_id is not one of the constructor's parameters, so it keeps 0 unless it is set
        /// afterwards.
        /// </summary>
        public long ped_id { get; set; }
        public long? prg_id { get; set; }
        public long pro_id { get; set; }
        public string pro_descricao { get; set; }
        public string mgp_descricao { get; set; }
        public int? pdi_numeroitem { get; set; }

        public PedidoItem()
        {
        }

        /// <summary>
        /// Sets every property except Id, pdi_id and ped_id, each copied from the argument of the
        /// same name.
        /// </summary>
        public PedidoItem(int? PedidoId, long pro_id, decimal pdi_quantidade, decimal pdi_valorunitario, decimal? pdi_valoracrescimo, decimal? pdi_valordesconto, decimal pdi_valortotal, decimal? pdi_custoatual, decimal? pdi_customedio, string pdi_nroordemcompra, int? pdi_nroitemordemcompra, decimal? pdi_basecalculoicms, decimal? pdi_percentualicms, decimal? pdi_valoricms, string pdi_ncm, string pdi_ncmext, decimal? pdi_valorfrete, decimal? pdi_valorseguro, decimal? pdi_valoroutrasdespesas, string pdi_observacao, long? prg_id, string pro_descricao, string mgp_descricao, decimal? pdi_qtdeentregue, decimal? pdi_qtdedevolvido, int? pdi_numeroitem, long? ltp_id, string ltp_nome)
        {
            this.PedidoId = PedidoId;
            this.pro_id = pro_id;
            this.pdi_quantidade = pdi_quantidade;
            this.pdi_valorunitario = pdi_valorunitario;
            this.pdi_valoracrescimo = pdi_valoracrescimo;
            this.pdi_valordesconto = pdi_valordesconto;
            this.pdi_valortotal = pdi_valortotal;
            this.pdi_custoatual = pdi_custoatual;
            this.pdi_customedio = pdi_customedio;
            this.pdi_nroordemcompra = pdi_nroordemcompra;
            this.pdi_nroitemordemcompra = pdi_nroitemordemcompra;
            this.pdi_basecalculoicms = pdi_basecalculoicms;
            this.pdi_percentualicms = pdi_percentualicms;
            this.pdi_valoricms = pdi_valoricms;
            this.pdi_ncm = pdi_ncm;
            this.pdi_ncmext = pdi_ncmext;
            this.pdi_valorfrete = pdi_valorfrete;
            this.pdi_valorseguro = pdi_valorseguro;
            this.pdi_valoroutrasdespesas = pdi_valoroutrasdespesas;
            this.pdi_observacao = pdi_observacao;
            this.prg_id = prg_id;
            this.pro_descricao = pro_descricao;
            this.mgp_descricao = mgp_descricao;
            this.pdi_qtdeentregue = pdi_qtdeentregue;
            this.pdi_qtdedevolvido = pdi_qtdedevolvido;
            this.pdi_numeroitem = pdi_numeroitem;
            this.ltp_id = ltp_id;
            this.ltp_nome = ltp_nome;
        }
    }
}
