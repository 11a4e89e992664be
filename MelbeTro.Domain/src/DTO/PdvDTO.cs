/*
 * Holds one point-of-sale registration: the linked user, configuration and cash register number,
 * registration text, date and activation flag, details about the host machine, and optional ser_
 * and ctc_ fields.
 */
using System;

namespace MelbeTro.Domain.DTO
{
    public class PdvDTO
    {
        public long pdv_id { get; set; }
        public long usu_id { get; set; }
        public string usu_nome { get; set; }
        public string usu_email { get; set; }
        public int pdv_configuracao { get; set; }
        public int? pdv_numerocaixa { get; set; }

        // Informações de registro do sistema
        public string pdv_registro { get; set; }
        public DateTime pdv_dataregistro { get; set; }
        public bool pdv_ativado { get; set; }

        // Outras informações
        public string pdv_nomecomputador { get; set; }
        public string pdv_ipredelocal { get; set; }
        public string pdv_cpu { get; set; }
        /// <summary>
        /// RAM and disk are plain ints, so missing values read 0; this class sets no unit for them.
        /// </summary>
        public int pdv_ram { get; set; }
        public int pdv_disco { get; set; }
        public string pdv_resolucaotela { get; set; }

        public string pdv_sistemaoperacional { get; set; }

        /// <summary>
        /// Dados obrigatorios quando for usado um pdv
        /// </summary>
        public long? ser_id { get; set; }
        public string ser_serie { get; set; }
        public long? ctc_id { get; set; }
        public string ctc_descricao { get; set; }
    }
}
