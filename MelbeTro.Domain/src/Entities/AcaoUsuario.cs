/*
 * Holds one user action as a MongoEntityBase document: user, company and location ids, entity and
 * action type codes, a timestamp, a title and a description kept as raw bytes.
 */
namespace MelbeTro.Domain.Entities
{
    using MongoDB.Bson;

    using System;

    public class AcaoUsuario : MongoEntityBase
    {
        public long usu_id { get; set; }

        public long emp_id { get; set; }

        public long loc_id { get; set; }

        public long aco_tipoentidade { get; set; }

        public int aco_tipoacao { get; set; }

        public DateTime aco_datahora { get; set; }

        public string aco_titulo { get; set; }

        public byte[] aco_descricao { get; set; }
    }
}
