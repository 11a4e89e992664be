/*
 * Gathers in one flat record everything about a product that a tax calculation reads: product and
 * unit data, classification codes, origin and destination rates, price and last cost, adjustment
 * percentages and operation flags. Percentages and linked ids are mostly nullable, while prices,
 * counts and flags are plain values that default to 0 or false. Nothing here computes a tax; the
 * class only carries the inputs.
 */
using System;

namespace MelbeTro.Domain.DTO
{
    public class CalculoICMSDTO
    {
        public long pro_id { get; set; }
        public string pro_descricao { get; set; }
        public long pro_codigo { get; set; }
        public string pro_ean { get; set; }
        public bool pro_produto { get; set; }
        public bool pro_servico { get; set; }
        public bool pro_fabricacaopropria { get; set; }
        public string ump_id { get; set; }
        public string ump_descricao { get; set; }
        /// <summary>
        /// Number of decimal places for quantities in this unit; an unset value is 0.
        /// </summary>
        public int ump_casasdecimais { get; set; }
        public string orm_id { get; set; }
        public Nullable<long> ncm_id { get; set; }
        public string ncm_codigo { get; set; }
        /// <summary>
        /// Nullable&lt;decimal&gt; arithmetic is lifted: if ncm_percentual is null, any expression
        /// using it, such as lpi_valorvenda * ncm_percentual / 100, gives null rather than 0.
        /// </summary>
        public Nullable<decimal> ncm_percentual { get; set; }
        public Nullable<long> icm_id { get; set; }
        public string icm_descricao { get; set; }
        public Nullable<long> iod_id { get; set; }
        /// <summary>
        /// cst_id and cso_id are both carried as strings; nothing in this class chooses between
        /// them or requires only one to be set.
        /// </summary>
        public string cst_id { get; set; }
        public string cso_id { get; set; }
        public string iod_uforigem { get; set; }
        public string iod_ufdestino { get; set; }
        /// <summary>
        /// Like the other nullable percentages here, null is distinct from 0m, so a caller that
        /// uses GetValueOrDefault() turns a missing rate into a zero rate.
        /// </summary>
        public Nullable<decimal> iod_percicms { get; set; }
        public Nullable<decimal> iod_percicmsreducaobc { get; set; }
        public Nullable<decimal> iod_percdiferimentoicms { get; set; }
        public string iod_observacao { get; set; }
        public Nullable<long> pis_id { get; set; }
        /// <summary>
        /// Nullable&lt;int&gt; here but a plain int in CfopDTO, so copying to that class needs a
        /// value for null.
        /// </summary>
        public Nullable<int> cfo_id { get; set; }
        public string cfo_descricao { get; set; }
        public string cfo_cfop { get; set; }
        public Nullable<long> ope_id { get; set; }
        public decimal lpi_valorvenda { get; set; }
        public decimal pre_custoultimacompra { get; set; }
        public string mva_uforigem { get; set; }
        public string mva_ufdestino { get; set; }
        public Nullable<decimal> mva_percmva { get; set; }
        public Nullable<decimal> mva_percaliquotaicms { get; set; }
        public Nullable<decimal> mva_percaliquotaicmsreducao { get; set; }
        public Nullable<decimal> mva_ajustado { get; set; }
        public Nullable<decimal> mva_simplesnacional { get; set; }
        public int tip_id { get; set; }
        /// <summary>
        /// The five ope_calcula flags are independent bools; each defaults to false and none of
        /// them implies another.
        /// </summary>
        public bool ope_calculaicms { get; set; }
        public bool ope_calculaissqn { get; set; }
        public bool ope_calculapiscofins { get; set; }
        public bool ope_calculaipi { get; set; }
        public bool ope_calculaicmsst { get; set; }
        public int ope_indicadorpresenca { get; set; }
        public int opc_destinooperacao { get; set; }
        public int opc_categoria { get; set; }
    }
}
