/*
 * Holds one client row for reports, pairing client fields (cli_ prefix) with the linked person's
 * fields (pes_ prefix). Each Display attribute gives the caption a view or report shows for that
 * property; cli_id has no Display attribute and so no caption.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace MelbeTro.Domain.DTO.Reports
{
    public class ClienteDTO
    {
        public long cli_id { get; set; }

        [Display(Name = "Cod.: Interno")]
        public long cli_codigo { get; set; }

        [Display(Name = "Protestar")]
        public bool cli_naoprotestar { get; set; }

        /// <summary>
        /// Nullable, like the two credit dates below, so a client can have no credit limit or
        /// credit period.
        /// </summary>
        [Display(Name = "Valor Limite")]
        public decimal? cli_valorlimitecredito { get; set; }

        [Display(Name = "Inicio Crédito")]
        public DateTime? cli_datainiciallimitecred { get; set; }

        [Display(Name = "Fim Crédito")]
        public DateTime? cli_datafinallimitecred { get; set; }

        [Display(Name = "Observações")]
        public string cli_observacao { get; set; }

        [Display(Name = "Regime")]
        public int? cli_regimetributariofiscal { get; set; }

        [Display(Name = "Ativo")]
        public bool cli_ativo { get; set; }

        [Display(Name = "Calc.Retenção")]
        public bool cli_calcularetencao { get; set; }

        [Display(Name = "S/ Vista")]
        public bool cli_vendasomenteavista { get; set; }

        /// <summary>
        /// Its caption names the client, but the value is the person key, not cli_id.
        /// </summary>
        [Display(Name = "Cliente")]
        public long pes_id { get; set; }

        [Display(Name = "Razão Social")]
        public string pes_nome { get; set; }

        [Display(Name = "Tipo Pessoa")]
        public int pes_fisicajuridica { get; set; }

        [Display(Name = "NºExterior")]
        public string pes_idestrangeiro { get; set; }
    }
}
