/*
 * Models an incoming NF-e in one tree: header numbers, dates and key, the totals as decimals and
 * the raw xml, then the sender, billing entries, carrier and items as nested public types. Each
 * item can hold several system products in dadosItensSistema. None of the lists or child objects
 * is created by a constructor, so every one is null until a caller assigns it. The class holds
 * data only and computes none of its totals.
 */
using System;
using System.Collections.Generic;
using MelbeTro.Domain.DTO.API;

namespace MelbeTro.Domain.DTO
{
    public class NotaFiscalEntradaDTO
    {
        /// <summary>
        /// Number and issue date are plain values; unset they read as 0 and DateTime.MinValue.
        /// </summary>
        public long ntf_numero { get; set; }  
        public DateTime ntf_dataemissao { get; set; }  
        public string ntf_chavenfe { get; set; }
        public int ntf_modalidadefrete { get; set; }
        public int ntf_finalidade { get; set; }
        /// <summary>
        /// Series as an int here, while other DTOs hold ser_serie as a string, so leading zeros are
        /// not kept.
        /// </summary>
        public int ser_numero { get; set; }
        public long for_id { get; set; }
        public string mdf_id { get; set; }
        /// <summary>
        /// Totals are stored as given from the note; nothing here checks that vValorTotalNfe
        /// matches the sum of products, freight, insurance, other costs and taxes minus discount.
        /// </summary>
        public decimal vDesconto { get; set; }
        public decimal vOutrasDespesas { get; set; }
        public decimal vValorFrete { get; set; }
        public decimal vValorSeguro { get; set; }
        public decimal vValorTotalNfe { get; set; }
        public decimal vValorTotalProdutos { get; set; }
        public decimal vBaseCalculoIcms { get; set; }
        public decimal vValorIcms { get; set; }
        public decimal vValorIpi { get; set; }
        public decimal vBaseCalculoIcmsSt { get; set; }
        public decimal vValorIcmsSt { get; set; }
        public decimal vValorCofins { get; set; }
        public decimal vValorPis { get; set; }
        /// <summary>
        /// The full xml text is held next to the parsed fields; nothing keeps the two consistent.
        /// </summary>
        public string xml { get; set; }

        /// <summary>
        /// Null until assigned, like dadosTransportador; read it only after a null check.
        /// </summary>
        public RemetenteDTO dadosRemetente { get; set; }
        /// <summary>
        /// A list, so one note may carry several billing entries, each with its own parcelas.
        /// </summary>
        public List<FaturamentoNotaEntradaDTO> dadosFaturamento { get; set; }
        public TransportadorNotaEntradaDTO dadosTransportador { get; set; }
        public List<ItensNotaEntradaDTO> dadosItens { get; set; }

        /// <summary>
        /// Sender identity and address, all strings except an int tax-regime code.
        /// </summary>
        public class RemetenteDTO
        {
            /// <summary>
            /// One string for either document; the class does not tell CPF and CNPJ apart.
            /// </summary>
            public string cnpjcpf { get; set; }
            public int for_regimetributariofiscal { get; set; }
            public string pej_inscricaoestadual { get; set; }
            public string pes_nome { get; set; }
            public string psc_numero { get; set; }
            public string pej_nomefantasia { get; set; }
            public string cep_cep { get; set; }
            public string log_logradouro { get; set; }
            public string bai_bairro { get; set; }
            public string pee_numero { get; set; }
            public string pee_complemento { get; set; }
            public string cid_descricao { get; set; }
            public string est_sigla { get; set; }
            public string pse_nome { get; set; }
        }
        /// <summary>
        /// One billing entry: number, payment type codes, value and its installments.
        /// </summary>
        public class FaturamentoNotaEntradaDTO
        { 
            public string numeroFatura { get; set; }
            public int fpg_tipopagamento { get; set; }
            public int fpg_tipoavistaaprazo { get; set; }
            public decimal nfp_valor { get; set; }
            /// <summary>
            /// Parcelas is a type from MelbeTro.Domain.DTO.API; the list is null until assigned.
            /// </summary>
            public List<Parcelas> parcelas { get; set; }
        }
        /// <summary>
        /// Carrier identity and location as plain strings.
        /// </summary>
        public class TransportadorNotaEntradaDTO
        {
            public string cnpjcpf { get; set; }
            public string pes_nome { get; set; }
            public string est_sigla { get; set; }
            public string pej_inscricaoestadual { get; set; }
            public string log_logradouro { get; set; }
            public string cid_descricao { get; set; }
        }
        /// <summary>
        /// One note line as read from the document, with the system products matched to it.
        /// </summary>
        public class ItensNotaEntradaDTO
        {
            public int nItem { get; set; }
            public string cProd { get; set; }
            public string xProd { get; set; }
            public string xEan { get; set; }
            public string xNcm { get; set; }
            public string xCest { get; set; }
            public string xFci { get; set; }
            public string xCnpjFabricante { get; set; }
            /// <summary>
            /// xCFOP is an int while nfi_cfop is a string; the two are separate and not
            /// synchronized.
            /// </summary>
            public int xCFOP { get; set; }
            public decimal xQuantidade { get; set; }
            public decimal xValorUnitarioProduto { get; set; }
            public decimal xValorTotalProduto { get; set; }
            public string xUnidadeMedida { get; set; }
            /// <summary>
            /// xOrigem and xCstCsosn are ints, so leading zeros in the source text are lost; for
            /// example "060" and "60" both become 60.
            /// </summary>
            public int xOrigem { get; set; }
            public int xCstCsosn { get; set; }
            public string nfi_cfop { get; set; }

            /// <summary>
            /// Null until assigned; one note line can map to several system products, each with its
            /// own quantity.
            /// </summary>
            public List<ItensSistemaDTO> dadosItensSistema { get; set; }
        }
        /// <summary>
        /// A system product matched to a note line: ids, code, description, grade text, quantity
        /// and unit.
        /// </summary>
        public class ItensSistemaDTO
        {
            public long pro_id { get; set; }
            public long pro_codigo { get; set; }
            /// <summary>
            /// Null when the match is to the product itself rather than a grade item.
            /// </summary>
            public long? prg_id { get; set; }
            public string pro_descricao { get; set; }
            public string descricaoGrade { get; set; }
            /// <summary>
            /// Quantity in the system unit, which can differ from xQuantidade in the line's own
            /// unit; ump_casasdecimais gives its decimal places.
            /// </summary>
            public decimal nfi_qtde { get; set; }
            public string ump_descricao { get; set; }
            public int ump_casasdecimais { get; set; }
        }
    }
}
