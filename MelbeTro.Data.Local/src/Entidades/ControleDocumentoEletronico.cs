/*
 * Maps the ControleDocumentoEletronico table, storing per row an access key, a protocol, the
 * status code cde_cstat and its reason text cde_xmotivo.
 */
using System;
using SQLite;

namespace MelbeTro.Data.Local.Entidades
{
    [Table("ControleDocumentoEletronico")]
    public class ControleDocumentoEletronico
    {
        [PrimaryKey, AutoIncrement]
        public int? Id { get; set; }
        public string cde_chaveacesso { get; set; }
        public long cde_cstat { get; set; }
        public string cde_protocolo { get; set; }
        public string cde_xmotivo { get; set; }
        public long? cde_id { get; set; }
    }
}
