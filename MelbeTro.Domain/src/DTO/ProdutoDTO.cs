/*
 * Carries one product as a flat object: pro_ fields for the product itself, id and name pairs from
 * many linked prefixes (sgp_, gru_, mar_, ncm_, pis_ and others), iod_ and mva_ values, prices,
 * and an Inventario list. The constructor creates Inventario empty, so callers can enumerate it on
 * any fresh instance; every other reference field starts null.
 */
using MelbeTro.Domain.Dataannotations;
using MelbeTro.Domain.Entities;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace MelbeTro.Domain.DTO
{
    public class ProdutoDTO
    {
        public int emp_id { get; set; }

        public long pro_id { get; set; }

        /// <summary>
        /// Ids here come in three shapes: non-nullable numbers that default to 0 (pro_id, iod_id),
        /// nullable numbers such as sgp_id that can be null, and string ids such as orm_id, tpi_id
        /// and ump_id.
        /// </summary>
        public long? sgp_id { get; set; }

        [Dto("Subgrupo")]
        public string sgp_nome { get; set; }

        public long? gru_id { get; set; }

        [Dto("Grupo")]
        public string gru_nome { get; set; }

        public long? mar_id { get; set; }

        [Dto("Marca")]
        public string mar_nome { get; set; }

        public string orm_id { get; set; }

        public string orm_descricao { get; set; }

        public string tpi_id { get; set; }

        public string tpi_descricao { get; set; }

        public string ump_id { get; set; }

        public string ump_descricao { get; set; }

        /// <summary>
        /// ump_casasdecimais is a plain int, so an unset value reads as 0.
        /// </summary>
        public int ump_casasdecimais { get; set; }

        public int? csv_id { get; set; }

        public string csv_descricao { get; set; }

        public long? ncm_id { get; set; }

        public string ncm_descricao { get; set; }

        [Dto("NCM")]
        public string ncm_codigo { get; set; }

        public decimal? ncm_percentual { get; set; }

        public string cip_saida { get; set; }

        public long? pis_id { get; set; }

        public string pis_descricao { get; set; }

        public int? nat_id { get; set; }

        public string nat_descricao { get; set; }

        public string cei_id { get; set; }

        public string cei_descricao { get; set; }

        [Dto("Código")]
        public long pro_codigo { get; set; }

        [Dto("EAN")]
        public string pro_ean { get; set; }

        public string pro_codigoetiqueta { get; set; }

        [Dto("Descrição")]
        public string pro_descricao { get; set; }

        public string pro_referencia { get; set; }

        public string pro_modelo { get; set; }

        /// <summary>
        /// pro_produto, pro_servico and pro_materiaprima are each bool?, so each has three states
        /// and none constrains the others.
        /// </summary>
        public bool? pro_produto { get; set; }

        public bool? pro_servico { get; set; }

        public bool? pro_materiaprima { get; set; }

        public string pro_observacao { get; set; }

        public bool pro_kitcomposicao { get; set; }

        /// <summary>
        /// dpr_precovenda is non-nullable and defaults to 0, while lpi_valorvenda and the two
        /// PrecoVenda limits are nullable, so a missing price shows as 0 or as null depending on
        /// which field is read.
        /// </summary>
        public decimal dpr_precovenda { get; set; }

        public long? icm_id { get; set; }

        public long iod_id { get; set; }

        public string cst_id { get; set; }

        public string cso_id { get; set; }

        public string iod_uforigem { get; set; }

        public string iod_ufdestino { get; set; }

        public decimal? iod_percicms { get; set; }

        public decimal? iod_percicmsreducaobc { get; set; }

        public decimal? iod_percdiferimentoicms { get; set; }

        public string mva_uforigem { get; set; }

        public string mva_ufdestino { get; set; }

        public decimal? mva_percmva { get; set; }

        public decimal? mva_percaliquotaicms { get; set; }

        public decimal? mva_percaliquotaicmsreducao { get; set; }

        public decimal? mva_ajustado { get; set; }

        public decimal? mva_simplesnacional { get; set; }

        /// <summary>
        /// pro_usabalanca and pro_escalanaorelevante are bool?, while pro_usagrade, pro_eaninvalido
        /// and pro_fabricacaopropria are plain bool defaulting to false.
        /// </summary>
        public bool? pro_usabalanca { get; set; }

        [Dto("Ativo")]
        public bool pro_ativo { get; set; }

        public string cet_id { get; set; }

        public string cet_descricao { get; set; }

        public int? cen_id { get; set; }

        public string cen_ncm { get; set; }

        public decimal? lpi_valorvenda { get; set; }

        /// <summary>
        /// PrecoVendaMinimo and PrecoVendaMaximo are independent nullable fields; the class neither
        /// compares them nor checks dpr_precovenda against them.
        /// </summary>
        public decimal? PrecoVendaMinimo { get; set; }

        public decimal? PrecoVendaMaximo { get; set; }

        public bool pro_usagrade { get; set; }

        public bool pro_eaninvalido { get; set; }

        public bool? pro_escalanaorelevante { get; set; }

        public string pro_cnpjfabricante { get; set; }

        public bool pro_fabricacaopropria { get; set; }

        public DateTime? pro_datainclusao { get; set; }

        public List<InventarioDTO> Inventario { get; set; }

        public ProdutoDTO()
        {
            this.Inventario = new List<InventarioDTO>();
        }
    }
}
