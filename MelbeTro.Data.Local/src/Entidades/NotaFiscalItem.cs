/*
 * Stores one invoice line in the NotaFiscalItem table, linked to its invoice by NotaFiscalId. Each
 * row holds the product and tax references, the item numbering, fiscal codes such as nfi_cfop and
 * nfi_ncm, the quantity and unit value, optional freight, insurance, discount and other amounts,
 * purchase-order references, and the three IBPT values with their key. Rows are usually built with
 * the constructor that takes 29 arguments.
 */
using System;
using SQLite;

namespace MelbeTro.Data.Local.Entidades
{
    [Table("NotaFiscalItem")]
    public class NotaFiscalItem
    {
        /// <summary>
        /// SQLite assigns Id on insert; the constructor leaves it null.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int? Id { get; set; }
        public long NotaFiscalId { get; set; }
        public string cet_id { get; set; }
        public string nfi_cfop { get; set; }
        public bool nfi_compoevalornota { get; set; }
        public string nfi_fci { get; set; }
        public int? nfi_itempedidocompra { get; set; }
        public string nfi_ncm { get; set; }
        /// <summary>
        /// nfi_numeroitem, nfi_qtde and nfi_valorunitario are non-nullable, so an unset item stores
        /// 0 in each.
        /// </summary>
        public int nfi_numeroitem { get; set; }
        public decimal nfi_qtde { get; set; }
        public string nfi_unidademedida { get; set; }
        public decimal? nfi_valordesconto { get; set; }
        public decimal? nfi_valorfrete { get; set; }
        public decimal? nfi_valoroutros { get; set; }
        public decimal? nfi_valorseguro { get; set; }
        public decimal nfi_valorunitario { get; set; }
        /// <summary>
        /// pro_id and icm_id are nullable columns, but the constructor requires both as long, so an
        /// item built with it always carries them.
        /// </summary>
        public long? pro_id { get; set; }
        public long? icm_id { get; set; }
        public string nfi_ean { get; set; }
        public string nfi_extipi { get; set; }
        public string nfi_informacaoadicional { get; set; }
        public string nfi_numeropedidocompra { get; set; }
        public long? pis_id { get; set; }
        public long? pre_id { get; set; }
        public long? prg_id { get; set; }
        public decimal? nfi_valoribptfederal { get; set; }
        public decimal? nfi_valoribptestadual { get; set; }
        public decimal? nfi_valoribptmunicipal { get; set; }
        public string nfi_chaveibpt { get; set; }
        public long? trb_id { get; set; }

        /// <summary>
        /// sqlite-net needs this constructor to build objects when it reads rows.
        /// </summary>
        public NotaFiscalItem()
        {
        }

        /// <summary>
        /// The argument order follows neither the property order nor a strict grouping: the ids
        /// come first, then the numbering and codes, the quantity and amounts, the purchase-order
        /// data, nfi_fci, the information text, the three IBPT values, their key and trb_id. Many
        /// neighbouring arguments share the decimal? or string type, so a swap compiles without any
        /// warning; named arguments make such calls clearer.
        /// </summary>
        public NotaFiscalItem(long NotaFiscalId, long pro_id, long? prg_id, long icm_id, long? pis_id, long? pre_id, string cet_id, int nfi_numeroitem, string nfi_ean, string nfi_ncm, string nfi_extipi, string nfi_cfop, string nfi_unidademedida, decimal nfi_qtde, decimal nfi_valorunitario, decimal? nfi_valorfrete, decimal? nfi_valorseguro, decimal? nfi_valordesconto, decimal? nfi_valoroutros, bool nfi_compoevalornota, string nfi_numeropedidocompra, int? nfi_itempedidocompra, string nfi_fci, string nfi_informacaoadicional, decimal? nfi_valoribptfederal, decimal? nfi_valoribptestadual, decimal? nfi_valoribptmunicipal, string nfi_chaveibpt, long? trb_id)
        {
            this.NotaFiscalId = NotaFiscalId;
            this.pro_id = pro_id;
            this.prg_id = prg_id;
            this.icm_id = icm_id;
            this.pis_id = pis_id;
            this.pre_id = pre_id;
            this.cet_id = cet_id;
            this.nfi_numeroitem = nfi_numeroitem;
            this.nfi_ean = nfi_ean;
            this.nfi_ncm = nfi_ncm;
            this.nfi_extipi = nfi_extipi;
            this.nfi_cfop = nfi_cfop;
            this.nfi_unidademedida = nfi_unidademedida;
            this.nfi_qtde = nfi_qtde;
            this.nfi_valorunitario = nfi_valorunitario;
            this.nfi_valorfrete = nfi_valorfrete;
            this.nfi_valorseguro = nfi_valorseguro;
            this.nfi_valordesconto = nfi_valordesconto;
            this.nfi_valoroutros = nfi_valoroutros;
            this.nfi_compoevalornota = nfi_compoevalornota;
            this.nfi_numeropedidocompra = nfi_numeropedidocompra;
            this.nfi_itempedidocompra = nfi_itempedidocompra;
            this.nfi_fci = nfi_fci;
            this.nfi_informacaoadicional = nfi_informacaoadicional;
            // The constructor stores the three IBPT values as given and does no arithmetic on
            // them, nor on the quantity or unit value.
            this.nfi_valoribptfederal = nfi_valoribptfederal;
            this.nfi_valoribptestadual = nfi_valoribptestadual;
            this.nfi_valoribptmunicipal = nfi_valoribptmunicipal;
            this.nfi_chaveibpt = nfi_chaveibpt;
            this.trb_id = trb_id;
        }
    }
}
