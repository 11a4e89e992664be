/*
 * Holds one item of a transfer invoice: product and classification identifiers, quantity and
 * price, optional freight, insurance, discount and other amounts, then groups of tax fields for
 * ICMS, the SN region, IPI, ISSQN, PIS and COFINS. Field prefixes follow those groups (nig_, npi_,
 * nfs_, nis_, nps_, nco_). The notes on each group say which codes they apply to, but the class
 * holds no logic and enforces none of those rules, so every field can be set or left empty
 * regardless of the codes.
 */
namespace MelbeTro.Domain.DTO
{
    public class NotaFiscalTransferenciaItensDTO
    {
        public long nfi_id { get; set; }
        public long pro_id { get; set; }
        public string pro_descricao { get; set; }
        /// <summary>
        /// A non-nullable long, while pis_id and pre_id below are nullable, so an unset icm_id
        /// reads 0 rather than null.
        /// </summary>
        public long icm_id { get; set; }
        public string icm_descricao { get; set; }
        public long? pis_id { get; set; }
        public long? pre_id { get; set; }
        public string cet_codigo { get; set; }
        public int nfi_numeroitem { get; set; }
        public string nfi_ean { get; set; }
        public string pro_ean { get; set; }
        public string nfi_ncm { get; set; }
        public string nfi_extipi { get; set; }
        public string nfi_cfop { get; set; }
        public string cfo_descricao { get; set; }
        public int cfo_id { get; set; }

        /// <summary>
        /// Unidade medida
        /// </summary>
        public string ump_id { get; set; }

        public decimal nfi_qtde { get; set; }
        public decimal nfi_valorunitario { get; set; }
        /// <summary>
        /// Freight, insurance, discount and other amounts are nullable, so null means not given,
        /// which stays distinct from an explicit 0.
        /// </summary>
        public decimal? nfi_valorfrete { get; set; }
        public decimal? nfi_valorseguro { get; set; }
        public decimal? nfi_valordesconto { get; set; }
        public decimal? nfi_valoroutros { get; set; }
        public bool nfi_compoevalornota { get; set; }
        public string nfi_numeropedidocompra { get; set; }
        /// <summary>
        /// A plain int, so it reads 0 when unset, even while nfi_numeropedidocompra is null.
        /// </summary>
        public int nfi_itempedidocompra { get; set; }
        public string nfi_fci { get; set; }
        public string nfi_informacaoadicional { get; set; }
        /// <summary>
        /// Set by the caller; nothing here multiplies nfi_qtde by nfi_valorunitario, so total can
        /// disagree with them if one changes without the other.
        /// </summary>
        public decimal total { get; set; }

        /// <summary>
        /// ICMS -> padrao 00
        /// </summary>
        public string nig_cst { get; set; }
        /// <summary>
        /// Base, rate and value are separate nullable fields, and nothing here computes
        /// nig_valoricms from the other two.
        /// </summary>
        public decimal? nig_valorbc { get; set; }
        /// <summary>
        /// Under the formula noted at nig_modalidadebc, the rate is a percentage divided by 100: an
        /// item of 200.00 at 18 gives 200.00 × 18 / 100 = 36.00.
        /// </summary>
        public decimal? nig_percicms { get; set; }
        public decimal? nig_valoricms { get; set; }

        //Modadalidade BC | Vl_do_item*(pICMS/100)
        public int? nig_modalidadebc { get; set; }
        public decimal? nig_percreducaobc { get; set; }
        public decimal? nig_valoricmsdesonerado { get; set; }
        public int? nig_motivodesoneracao { get; set; }
        /// <summary>
        /// A plain int, unlike the nullable nig_ fields around it, so it always has a value and
        /// defaults to 0.
        /// </summary>
        public int nig_origemmercadoria { get; set; }

        //ICMS-ST apenas ICMS = 10|30|60|70
        public int? nig_modalidadebcst { get; set; }
        public decimal? nig_percicmsst { get; set; }
        public decimal? nig_valoricmsst { get; set; }
        public decimal? nig_percmvast { get; set; }
        public decimal? nig_percreducaobcst { get; set; }
        public decimal? nig_valorbcst { get; set; }
        public decimal? nig_percicmsdiferimento { get; set; }
        public decimal? nig_valoricmsdiferimento { get; set; }
        public decimal? nig_valoricmsoperacao { get; set; }

        //ICMS-ST retido | apenas ICMS = 41
        public decimal? nig_valorbcicmsstretido { get; set; }
        public decimal? nig_valoricmsstretido { get; set; }

        /// <summary>
        /// IPI
        /// </summary>
        public decimal? npi_valorbcipi { get; set; }
        public decimal? npi_percaliquotaipi { get; set; }
        public decimal? npi_valoripi { get; set; }

        /// <summary>
        /// ISSQN | CST's ISS
        /// </summary>
        public decimal? nfs_valorbc { get; set; }
        public decimal? nfs_percissqn { get; set; }
        public decimal? nfs_valorissqn { get; set; }

        public string cst_id { get; set; }

        #region "SN"

        //ICMS = 102|300|400 [Nota do Simples Nacional]
        public int nis_origemmercadoria { get; set; }
        /// <summary>
        /// Kept as text; the notes in this region list values of it such as 201 or 500, but no code
        /// here checks them.
        /// </summary>
        public string nis_csosn { get; set; }
        public decimal? nis_perccreditosn { get; set; }
        public decimal? nis_valorcreditoicmssn { get; set; }

        //ICMS-ST quando csosn=201|202|203|900
        public int? nis_modalidadebcst { get; set; }
        public decimal? nis_percmvast { get; set; }
        public decimal? nis_percreducaobcst { get; set; }
        public decimal? nis_valorbcst { get; set; }
        public decimal? nis_percicmsst { get; set; }
        public decimal? nis_valoricmsst { get; set; }

        //ICMS-ST retido | apenas csosn = 500
        public decimal? nis_valoricmsstretido { get; set; }
        public decimal? nis_valorbcstretido { get; set; }
        public int? nis_modalidadebc { get; set; }
        public decimal? nis_valorbcicms { get; set; }
        public decimal? nis_percreducaobcicms { get; set; }
        public decimal? nis_percicms { get; set; }
        public decimal? nis_valoricms { get; set; }

        #endregion "SN"

        #region "Pis

        //SN|Regime normal
        public string nps_cstpis { get; set; }
        public decimal? nps_valorbcpis { get; set; }
        public decimal? nps_percpis { get; set; }
        public decimal? nps_valorpis { get; set; }
        public decimal? nps_qtdevendida { get; set; }
        public decimal? nps_valoraliquotapis { get; set; }

        #endregion "Pis

        #region "Cofins
        public string nco_cstcofins { get; set; }
        /// <summary>
        /// A plain decimal, unlike the nullable COFINS rate and value beside it and the nullable
        /// PIS base, so an unset base reads 0 and cannot be told apart from an explicit zero.
        /// </summary>
        public decimal nco_valorbccofins { get; set; }
        public decimal? nco_perccofins { get; set; }
        public decimal? nco_valorcofins { get; set; }

        #endregion "Cofins
    }
}
