/*
 * Maps a conditional sale: number, launch date, return deadline, delivery choice, schedule,
 * address and phone, note, situation and the customer's signature image as bytes. The customer is
 * linked twice, by ClienteId and by the optional cli_id. The constructor copies every column
 * except the generated Id, the signature included.
 */
using System;
using SQLite;

namespace MelbeTro.Data.Local.Entidades
{
    [Table("VendaCondicional")]
    public class VendaCondicional
    {
        [PrimaryKey, AutoIncrement]
        public int? Id { get; set; }
        public long ClienteId { get; set; }
        public long? cli_id { get; set; }
        public long ven_id { get; set; }
        public DateTime vnc_datalancamento { get; set; }
        public string vnc_enderecoentrega { get; set; }
        /// <summary>
        /// Nullable, unlike the launch date and the return deadline, which always carry a value.
        /// </summary>
        public DateTime? vnc_entregaagendada { get; set; }
        /// <summary>
        /// Indexed for lookup and nullable, so a conditional sale can exist locally without this
        /// id.
        /// </summary>
        [Indexed]
        public long? vnc_id { get; set; }
        public byte[] vnc_imagemassinaturacliente { get; set; }
        public bool vnc_levarparacliente { get; set; }
        public string vnc_numero { get; set; }
        public string vnc_observacao { get; set; }
        public DateTime vnc_prazoretorno { get; set; }
        /// <summary>
        /// A plain int, so this type does not restrict which situations are stored.
        /// </summary>
        public int vnc_situacao { get; set; }
        public string vnc_telefonecliente { get; set; }

        public VendaCondicional()
        {
        }

        public VendaCondicional(long? vnc_id, long ven_id, long ClienteId, long? cli_id, string vnc_numero, DateTime vnc_datalancamento, DateTime vnc_prazoretorno, bool vnc_levarparacliente, DateTime? vnc_entregaagendada, string vnc_enderecoentrega, string vnc_telefonecliente, string vnc_observacao, int vnc_situacao, byte[] vnc_imagemassinaturacliente)
        {
            this.vnc_id = vnc_id;
            this.ven_id = ven_id;
            this.ClienteId = ClienteId;
            this.cli_id = cli_id;
            this.vnc_numero = vnc_numero;
            this.vnc_datalancamento = vnc_datalancamento;
            this.vnc_prazoretorno = vnc_prazoretorno;
            this.vnc_levarparacliente = vnc_levarparacliente;
            this.vnc_entregaagendada = vnc_entregaagendada;
            this.vnc_enderecoentrega = vnc_enderecoentrega;
            this.vnc_telefonecliente = vnc_telefonecliente;
            this.vnc_observacao = vnc_observacao;
            this.vnc_situacao = vnc_situacao;
            this.vnc_imagemassinaturacliente = vnc_imagemassinaturacliente;
        }
    }
}
