/*
 * Holds one notification stored through MongoEntityBase: a usu_id, an optional loc_id, a
 * timestamp, description text, integer type code, icon and action strings.
 */
using System;

namespace MelbeTro.Domain.Entities
{
  public class Notificacao : MongoEntityBase
  {
    public long usu_id { get; set; }

    public Nullable<long> loc_id { get; set; }

    public string not_descricao { get; set; }

    public DateTime not_datahora { get; set; }

    public int not_tipo { get; set; }

    public string not_icone { get; set; }

    public string not_acao { get; set; }
  }
}
