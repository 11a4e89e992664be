/*
 * Holds one order as a flat, mutable record with no logic. Order fields sit beside status,
 * customer and address fields, so one object carries a joined row without nested types.
 */
using System;

namespace MelbeTro.Domain.DTO.BuscaGlobal
{
    public class PedidoDTO
    {
        /// <summary>
        /// ped_id is nullable, so an instance can exist without a key and stays null if unset.
        /// ped_numero is a plain long and defaults to 0 instead.
        /// </summary>
        public long? ped_id { get; set; }
        public long ped_numero { get; set; }
        public DateTime? ped_datainclusao { get; set; }
        public DateTime? ped_dataprevisaoentrega { get; set; }
        public DateTime? ped_datavalidade { get; set; }
        public bool ped_ativo { get; set; }
        /// <summary>
        /// The item count and total are nullable, so an unset value stays null, which is not the
        /// same as zero.
        /// </summary>
        public int? pdi_qtditem { get; set; }
        public decimal? ped_valortotal { get; set; }
        public long? stp_id { get; set; }
        public string stp_descricao { get; set; }
        public string stp_corstatus { get; set; }
        public long? cli_id { get; set; }
        public long? pes_id { get; set; }
        public string pes_nome { get; set; }
        public string pej_cnpj { get; set; }
        public string pef_cpf { get; set; }
        public string pes_endereco { get; set; }
        public string pes_nroestabelecimento { get; set; }
        public string pes_bairro { get; set; }
        public string pes_cep { get; set; }
        public string pes_cidade { get; set; }
        public string pes_uf { get; set; }
        public string pes_telefone { get; set; }
    }
}
