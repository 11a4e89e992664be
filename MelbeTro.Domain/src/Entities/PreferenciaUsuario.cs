/*
 * Stores a dashboard type and a pru_dashboardgerencial string per usu_id and loc_id as a
 * MongoEntityBase document, with no checks.
 */
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using MelbeTro.Domain.Enuns;

namespace MelbeTro.Domain.Entities
{
    public class PreferenciaUsuario : MongoEntityBase
    {
        public long usu_id { get; set; }

        public long loc_id { get; set; }

        public TipoDashboard pru_tipodashboard { get; set; }

        public string pru_dashboardgerencial { get; set; }
    }
}
