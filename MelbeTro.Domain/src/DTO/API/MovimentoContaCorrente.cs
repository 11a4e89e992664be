/*
 * Carries one current-account movement with the ids it links to, its amounts and, for compound
 * postings, nested movements. Origin and destination accounts travel in small wrapper objects that
 * hold only an id, alongside the plain ctc_id and ctg_id fields.
 */
using System;
using System.Collections.Generic;

namespace MelbeTro.Domain.DTO.API
{
    /// <summary>
    /// Lançamento de conta corrente (entrada, saída, transferência ou lançamento de caixa com
    /// partidas).
    /// </summary>
    public class MovimentoContaCorrente
    {
        public long? mcc_id { get; set; }
        public long? loc_id { get; set; }
        public long? ctc_id { get; set; }
        public long? ctg_id { get; set; }
        public long? pes_id { get; set; }
        public long? his_id { get; set; }
        public int? tpd_id { get; set; }
        public long? nfp_id { get; set; }
        public long? ntf_id { get; set; }
        public long? prc_id { get; set; }
        public long? orc_id { get; set; }
        public long? anm_id { get; set; }
        public long? pdm_id { get; set; }
        public decimal? pdm_valor { get; set; }
        /// <summary>
        /// A plain int with no range check in this type.
        /// </summary>
        public int mcc_entradasaida { get; set; }
        /// <summary>
        /// Not nullable, so it reads 0 when never set, whereas the juros, multa and desconto
        /// amounts stay null.
        /// </summary>
        public decimal mcc_valor { get; set; }
        public decimal? mcc_valorjuros { get; set; }
        public decimal? mcc_valormulta { get; set; }
        public decimal? mcc_valordesconto { get; set; }
        public DateTime? mcc_datahora { get; set; }
        public string mcc_complemento { get; set; }
        public string mcc_numerodocumento { get; set; }
        public string cpr_numerodocumento { get; set; }
        public bool? mcc_quitadoantecipacao { get; set; }
        public bool mcc_naomovimentacaixa { get; set; }
        public long? mcc_transferencia { get; set; }
        public ContaCorrenteOrigemDestino ctcorigem { get; set; }
        public ContaCorrenteOrigemDestino ctcdestino { get; set; }
        public ContaGerencialOrigemDestino ctgorigem { get; set; }
        public ContaGerencialOrigemDestino ctgdestino { get; set; }
        /// <summary>
        /// Self-nested: each partida is a full MovimentoContaCorrente and may carry its own
        /// partidas, so code walking them must handle any depth and a null list.
        /// </summary>
        public List<MovimentoContaCorrente> partidas { get; set; }
    }

    /// <summary>
    /// Wrapper holding just a nullable ctc_id; ctcorigem and ctcdestino share this type, as the
    /// gerencial pair shares the one below.
    /// </summary>
    public class ContaCorrenteOrigemDestino
    {
        public long? ctc_id { get; set; }
    }

    public class ContaGerencialOrigemDestino
    {
        public long? ctg_id { get; set; }
    }
}
