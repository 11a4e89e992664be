/*
 * Holds one ser_ record for a loc_id with its mdf_ id and description; mdf_id is a string, not a
 * number.
 */
using MelbeTro.Domain.Dataannotations;
using System.ComponentModel.DataAnnotations;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Domain.DTO
{
    public class SerieFiscalDTO
    {
        public long ser_id { get; set; }

        public string mdf_id { get; set; }

        public string mdf_descricao { get; set; }

        public long loc_id { get; set; }

        public string ser_serie { get; set; }

        /// <summary>
        /// ser_ultimonumemitido is long? and may be null, while ser_numero is a plain int
        /// defaulting to 0.
        /// </summary>
        public long? ser_ultimonumemitido { get; set; }

        public int ser_emitentedocumento { get; set; }

        public int ser_numero { get; set; }

        public bool ser_ativo { get; set; }
    }
}
