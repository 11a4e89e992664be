/*
 * Holds a note's header values and decimal totals next to its raw xml text, plus a sender, a list
 * of billing entries with their installments and advances, a carrier, and a list of items that
 * each carry a list of system product entries. Every nested type is declared inside
 * NotaFiscalEntradaXML, so outside code names them as NotaFiscalEntradaXML.RemetenteDTO and so on.
 * No member computes or checks anything, so consistency between the totals, items and installments
 * rests with the code that fills the object.
 */
using System;
using System.Collections.Generic;

namespace MelbeTro.Domain.DTO.API
{
    public class NotaFiscalEntradaXML
    {
        /// <summary>
        /// ntf_numero, ntf_modalidadefrete, ntf_finalidade and ser_numero are non-nullable ints or
        /// longs, so an absent value reads as 0, while ntf_chavenfe and mdf_id stay null.
        /// </summary>
        public long ntf_numero { get; set; }

        public DateTime ntf_dataemissao { get; set; }

        public string ntf_chavenfe { get; set; }

        public int ntf_modalidadefrete { get; set; }

        public int ntf_finalidade { get; set; }

        public int ser_numero { get; set; }

        public string mdf_id { get; set; }

        /// <summary>
        /// The v-prefixed totals are non-nullable decimals that each default to 0, so 0 cannot be
        /// told apart from a missing value.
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
        /// ope_id is a plain long defaulting to 0, while mar_id is nullable.
        /// </summary>
        public long ope_id { get; set; }

        public long? mar_id { get; set; }

        public DateTime ntf_datainclusao { get; set; }

        /// <summary>
        /// The three ForaNota amounts are separate decimals beside vValorFrete, vValorIcmsSt and
        /// vOutrasDespesas, and nothing here adds them together.
        /// </summary>
        public decimal valorFreteForaNota { get; set; }

        public decimal valorICMSSTForaNota { get; set; }

        public decimal valorOutrasDespesasForaNota { get; set; }

        /// <summary>
        /// xml keeps the document text as one string next to the parsed fields; nothing keeps the
        /// two in step.
        /// </summary>
        public string xml { get; set; }

        public RemetenteDTO dadosRemetente { get; set; }

        /// <summary>
        /// dadosFaturamento and dadosItens start null, as do dadosRemetente and dadosTransportador.
        /// </summary>
        public List<FaturamentoNotaEntradaDTO> dadosFaturamento  { get; set; }

        public TransportadorNotaEntradaDTO dadosTransportador { get; set; }

        public List<ItensNotaEntradaDTO> dadosItens { get; set; }

        /// <summary>
        /// All sender values are strings except for_regimetributariofiscal, an int defaulting to 0;
        /// cnpjcpf is a single string, so no digit format is enforced.
        /// </summary>
        public class RemetenteDTO
        {
            public string cnpjcpf { get; set; }
            public int for_regimetributariofiscal { get; set; }
            public string pej_inscricaoestadual { get; set; }
            public string pes_nome  { get; set; }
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
        /// Each billing entry has a required fpg_id, three optional ids, a decimal nfp_valor, and
        /// its own lists of installments and advances.
        /// </summary>
        public class FaturamentoNotaEntradaDTO
        {
            public string numeroFatura { get; set; }
            public long fpg_id { get; set; }
            public long? cpg_id { get; set; }
            public long? ctc_id { get; set; }
            public long? ctg_id { get; set; }
            public decimal nfp_valor { get; set; }     
            /// <summary>
            /// Inside this nested class, Parcelas resolves to the sibling
            /// NotaFiscalEntradaXML.Parcelas, not to a Parcelas at namespace scope.
            /// </summary>
            public List<Parcelas> parcelas { get; set; }
            /// <summary>
            /// Nothing here compares the advances' valorUtilizado amounts or the installment values
            /// with nfp_valor.
            /// </summary>
            public List<Antecipacoes> antecipacoes { get; set; }

        }

        /// <summary>
        /// The carrier holds only strings, so an absent field stays null, and the whole object is
        /// null when dadosTransportador is unset.
        /// </summary>
        public class TransportadorNotaEntradaDTO
        {
            public string cnpjcpf { get; set; }
            public string pes_nome { get; set; }
            public string est_sigla { get; set; }
            public string pej_inscricaoestadual { get; set; }
            public string log_logradouro  { get; set; }
            public string cid_descricao { get; set; }
        }

        /// <summary>
        /// nItem, xCFOP, xOrigem and xCstCsosn are ints defaulting to 0, while quantity and prices
        /// are decimals; nothing checks that xValorTotalProduto equals quantity times unit price.
        /// </summary>
        public class ItensNotaEntradaDTO
        {
            public int nItem { get; set; }
            public string cProd { get; set; }
            public string xProd { get; set; }
            public string xEan { get; set; }
            public string xNcm { get; set; }
            public string xCest { get; set; }
            /// <summary>
            /// xCFOP is an int while nfi_cfop is a string, so leading zeros can survive only in
            /// nfi_cfop, and converting between them is left to callers.
            /// </summary>
            public int xCFOP { get; set; }
            public string xFci { get; set; }
            public decimal xQuantidade { get; set; }
            public decimal xValorUnitarioProduto { get; set; }
            public decimal xValorTotalProduto { get; set; }
            public string xUnidadeMedida { get; set; }
            public int xOrigem { get; set; }
            public int xCstCsosn { get; set; }
            public string nfi_cfop { get; set; }
            /// <summary>
            /// One document item can carry several system entries, each with its own quantity and
            /// unit price, and the list starts null.
            /// </summary>
            public List<ItensSistemaDTO> dadosItensSistema { get; set; }
        }

        /// <summary>
        /// pro_id is a required long and prg_id is optional.
        /// </summary>
        public class ItensSistemaDTO
        {
            public long pro_id { get; set; }
            public long? prg_id { get; set; }
            public string pro_descricao { get; set; }
            public decimal nfi_valorunitario { get; set; }
            public decimal nfi_custoinformado { get; set; }
            public decimal nfi_qtde  { get; set; }
            public string ump_descricao { get; set; }
            /// <summary>
            /// ump_casasdecimais is an int held next to nfi_qtde, and nothing here rounds the
            /// quantity to it.
            /// </summary>
            public int ump_casasdecimais { get; set; }
        }

        /// <summary>
        /// prc_numeroparcela and prc_valor default to 0 and prc_datavencimento to DateTime.MinValue
        /// when unset, while prc_numeroduplicata stays null.
        /// </summary>
        public class Parcelas
        {
            public int prc_numeroparcela { get; set; }
            public DateTime prc_datavencimento { get; set; }
            public string prc_numeroduplicata { get; set; }
            public decimal prc_valor { get; set; }

            /// <summary>
            /// The explicit parameterless constructor does nothing beyond what the implicit one
            /// would.
            /// </summary>
            public Parcelas()
            {

            }
        }

        /// <summary>
        /// Each entry pairs a required acf_id with a decimal valorUtilizado, both defaulting to 0.
        /// </summary>
        public class Antecipacoes
        {
            public long acf_id { get; set; }
            public decimal valorUtilizado { get; set; }
        }
    }

}
