/*
 * One log row of iic_quantidade and iic_datahora with pro_ and usu_nome labels. Both values are
 * non-nullable and default to 0 and DateTime.MinValue.
 */
using System;

namespace MelbeTro.Domain.DTO
{
    public class LogInventarioContagemDTO
    {
        public long pro_codigo { get; set; }
        public string pro_descricao { get; set; }
        public string grade { get; set; }
        public string usu_nome { get; set; }
        public decimal iic_quantidade { get; set; }
        public DateTime iic_datahora { get; set; }
    }
}
