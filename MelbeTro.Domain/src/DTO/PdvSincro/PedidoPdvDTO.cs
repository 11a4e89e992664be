/*
 * Carries one order row to the point-of-sale sync as a flat property bag with no logic of its own.
 * Nullable types mark the values that may be absent. Non-nullable members such as stp_id,
 * ped_ativo or ped_modalidadefrete hold their default (0 or false) until assigned, so a missing
 * value cannot be told apart from a real zero.
 */
using System;

namespace MelbeTro.Domain.DTO.PdvSincro
{
    /// <summary>
    /// Pedido enviado ao PDV na sincronização: as colunas da tabela Pedido (select Pedido.*).
    /// </summary>
    public class PedidoPdvDTO
    {
        public long ped_id { get; set; }
        public long loc_id { get; set; }
        public long ped_numero { get; set; }
        public long? cli_id { get; set; }
        public long? ven_id { get; set; }
        /// <summary>
        /// ped_datainclusao is the only non-nullable date here; the delivery forecast, validity and
        /// sync dates may all be null.
        /// </summary>
        public DateTime ped_datainclusao { get; set; }
        public DateTime? ped_dataprevisaoentrega { get; set; }
        public DateTime? ped_datavalidade { get; set; }
        public string ped_observacao { get; set; }
        public string ped_responsavelpedido { get; set; }
        public string pes_cep { get; set; }
        public string pes_cidade { get; set; }
        public string pes_uf { get; set; }
        public string pes_bairro { get; set; }
        public string pes_nroestabelecimento { get; set; }
        public string pes_endereco { get; set; }
        public string pes_telefone { get; set; }
        public long stp_id { get; set; }
        public long? trn_id { get; set; }
        public long? trv_id { get; set; }
        public bool ped_ativo { get; set; }
        public long? ped_precoutilizado { get; set; }
        public long? loc_id_transferencia { get; set; }
        public long? ope_id { get; set; }
        public int ped_modalidadefrete { get; set; }
        public int ped_tipodocumento { get; set; }
        public long? int_id { get; set; }
        public DateTime? data_sincro { get; set; }
    }
}
