/*
 * Holds one rem_ record with its loc_, ban_ and usu_ links, plus usu_nome, ban_logo, ban_descricao
 * and extensaoArquivo as extra fields.
 */
using System;

namespace MelbeTro.Domain.DTO
{
    public class RemessaBoletoDTO
    {
        public Int64 rem_id { get; set; }

        public Int64 loc_id { get; set; }

        /// <summary>
        /// ban_id is a string here, while the other ids are Int64.
        /// </summary>
        public string ban_id { get; set; }

        public Int64 usu_id { get; set; }

        public Int32 rem_sequencia { get; set; }

        public DateTime rem_datageracao { get; set; }

        public string rem_nomearquivoremessa { get; set; }

        public Int32 rem_padraoarquivoremessa { get; set; }

        /// <summary>
        /// rem_valortotal and rem_qtdeboletos are stored values; nothing here computes them.
        /// </summary>
        public decimal rem_valortotal { get; set; }

        public Int32 rem_qtdeboletos { get; set; }

        //Campos de exibição
        public string usu_nome { get; set; }

        /// <summary>
        /// Raw byte array held by reference; null or empty is allowed.
        /// </summary>
        public byte[] ban_logo { get; set; }

        public string ban_descricao { get; set; }

        public string extensaoArquivo { get; set; }
    }
}
