/*
 * Invoice item shape for PDV sync. Scalar columns hold the item number, product and tax-rule ids,
 * fiscal codes, quantity and optional amounts. Navigation references lead to the invoice, product,
 * tax rules, stock entry, CEST and per-tax item collections.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Domain.DTO.PdvSincro
{
    /// <summary>
    /// No access modifier, so the class is internal to its assembly.
    /// </summary>
    class NotaFiscalItemPdvDTO
    {

        public long nfi_id { get; set; }
        /// <summary>
        /// Every column after nfi_id has a private setter, and the class has no constructor or
        /// method, so outside code can read these values but never assign them.
        /// </summary>
        public long ntf_id { get; private set; }
        public long? pro_id { get; private set; }
        public long? icm_id { get; private set; }
        public long? pis_id { get; private set; }
        public long? pre_id { get; private set; }
        public string cet_id { get; private set; }
        public int nfi_numeroitem { get; private set; }
        public string nfi_ean { get; private set; }
        public string nfi_ncm { get; private set; }
        public string nfi_extipi { get; private set; }
        public string nfi_cfop { get; private set; }
        public string nfi_unidademedida { get; private set; }
        /// <summary>
        /// Quantity is required, while unit price and the freight, insurance, discount and other
        /// amounts are nullable, so any of those may be absent.
        /// </summary>
        public decimal nfi_qtde { get; private set; }
        public decimal? nfi_valorunitario { get; private set; }
        public decimal? nfi_valorfrete { get; private set; }
        public decimal? nfi_valorseguro { get; private set; }
        public decimal? nfi_valordesconto { get; private set; }
        public decimal? nfi_valoroutros { get; private set; }
        public bool nfi_compoevalornota { get; private set; }
        public string nfi_numeropedidocompra { get; private set; }
        public int? nfi_itempedidocompra { get; private set; }
        public string nfi_fci { get; private set; }
        public string nfi_informacaoadicional { get; private set; }

        /// <summary>
        /// The navigation properties are virtual, so a derived type can override them. None of the
        /// collections is initialized, so each starts as null.
        /// </summary>
        public virtual NotaFiscal NotaFiscal { get; set; }

        public virtual Produto Produto { get; set; }

        public virtual TributacaoIcms TributacaoIcms { get; set; }

        public virtual TributacaoPisCofins TributacaoPisCofins { get; set; }

        public virtual ProdutoEstoque ProdutoEstoque { get; set; }

        public virtual Cest Cest { get; set; }

        public virtual ICollection<NfItemImportacao> NfItensImportacoes { get; set; }

        public virtual ICollection<NfItemExportacao> NfItensExportacoes { get; set; }

        public virtual ICollection<ContaPagarReceber> ContaPagarReceber { get; set; }

        public virtual ICollection<NfItemCofins> NfItemCofins { get; set; }

        public virtual ICollection<NfItemIcms> NfItemIcms { get; set; }

        public virtual ICollection<NfItemIcmsSimples> NfItemIcmsSimples { get; set; }

        public virtual ICollection<NfItemIssqn> NfItemIssqn { get; set; }

        public virtual ICollection<NfItemPis> NfItemPis { get; set; }


    }
}
