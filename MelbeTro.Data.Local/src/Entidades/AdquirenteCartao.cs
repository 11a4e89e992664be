/*
 * SQLite-mapped AdquirenteCartao row. The local auto-increment Id is kept apart from adq_id, which
 * is nullable and indexed so lookups by it avoid a full table scan.
 */
using System;
using SQLite;

namespace MelbeTro.Data.Local.Entidades
{
    [Table("AdquirenteCartao")]
    public class AdquirenteCartao
    {
        [PrimaryKey, AutoIncrement]
        public int? Id { get; set; }
        public string adq_cnpj { get; set; }
        [Indexed]
        public long? adq_id { get; set; }
        public string adq_nome { get; set; }
        public bool adq_ativo { get; set; }

        public AdquirenteCartao()
        {
        }

        /// <summary>
        /// Fills every column except Id, which stays null until SQLite assigns it on insert.
        /// </summary>
        public AdquirenteCartao(long? adq_id, string adq_nome, string adq_cnpj, bool adq_ativo)
        {
            this.adq_id = adq_id;
            this.adq_nome = adq_nome;
            this.adq_cnpj = adq_cnpj;
            this.adq_ativo = adq_ativo;
        }
    }
}
