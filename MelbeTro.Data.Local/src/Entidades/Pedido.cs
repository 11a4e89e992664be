/*
 * Defines the local SQLite row for a sales order: header dates, notes, the person responsible, and
 * a copy of the delivery address in the pes_ fields. The row has an auto-incremented local Id and
 * also the ped_id that is indexed for lookups. The full constructor fills the header but sets
 * neither ped_id, ped_ativo nor Id.
 */
using System;
using SQLite;

namespace MelbeTro.Data.Local.Entidades
{
    [Table("Pedido")]
    public class Pedido
    {
        [PrimaryKey, AutoIncrement]
        public int? Id { get; set; }
        /// <summary>
        /// There are two customer references: ClienteId, a non-nullable int that defaults to 0, and
        /// cli_id, a nullable long. The constructor sets both and relates neither to the other.
        /// </summary>
        public int ClienteId { get; set; }
        public long? cli_id { get; set; }
        public long loc_id { get; set; }
        public bool ped_ativo { get; set; }
        public DateTime ped_datainclusao { get; set; }
        public DateTime? ped_dataprevisaoentrega { get; set; }
        public DateTime? ped_datavalidade { get; set; }
        /// <summary>
        /// The index speeds up lookups by ped_id. The attribute does not make the column unique, so
        /// two rows may share a value.
        /// </summary>
        [Indexed]
        public long ped_id { get; set; }
        public string ped_numero { get; set; }
        public string ped_observacao { get; set; }
        public string ped_responsavelpedido { get; set; }
        public string pes_bairro { get; set; }
        public string pes_cep { get; set; }
        public string pes_cidade { get; set; }
        public string pes_endereco { get; set; }
        public string pes_nroestabelecimento { get; set; }
        public string pes_telefone { get; set; }
        public string pes_uf { get; set; }
        public long stp_id { get; set; }
        public long? ven_id { get; set; }

        public Pedido()
        {
        }

        /// <summary>
        /// ven_id and ped_datavalidade are non-nullable here but nullable on the properties, so an
        /// object built through this constructor always has both set. ped_id stays 0 and ped_ativo
        /// stays false until the caller sets them.
        /// </summary>
        public Pedido(long loc_id, string ped_numero, long? cli_id, int ClienteId, long ven_id, DateTime ped_datainclusao, DateTime ped_datavalidade, DateTime? ped_dataprevisaoentrega, string ped_observacao, string ped_responsavelpedido, string pes_cep, string pes_cidade, string pes_uf, string pes_bairro, string pes_nroestabelecimento, string pes_endereco, string pes_telefone, long stp_id)
        {
            this.loc_id = loc_id;
            this.ped_numero = ped_numero;
            this.cli_id = cli_id;
            this.ClienteId = ClienteId;
            this.ven_id = ven_id;
            this.ped_datainclusao = ped_datainclusao;
            this.ped_datavalidade = ped_datavalidade;
            this.ped_dataprevisaoentrega = ped_dataprevisaoentrega;
            this.ped_observacao = ped_observacao;
            this.ped_responsavelpedido = ped_responsavelpedido;
            this.pes_cep = pes_cep;
            this.pes_cidade = pes_cidade;
            this.pes_uf = pes_uf;
            this.pes_bairro = pes_bairro;
            this.pes_nroestabelecimento = pes_nroestabelecimento;
            this.pes_endereco = pes_endereco;
            this.pes_telefone = pes_telefone;
            this.stp_id = stp_id;
        }
    }
}
