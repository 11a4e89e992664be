/*
 * Plain data holder for one product grade entry. It carries a list of AtributosGradeProdutoPdvDTO.
 */
using System.Collections.Generic;

namespace MelbeTro.PDV.Desktop.DTO
{
    public class GradeProdutoPdvDTO
    {
        public long prg_id { get; set; }
        public long pro_id { get; set; }
        public string ean { get; set; }
        public string etiqueta { get; set; }
        /// <summary>
        /// Nullable, so null is distinct from a value of 0.
        /// </summary>
        public decimal? valorVenda { get; set; }
        public bool ativa { get; set; }
        public long mgp_id { get; set; }
        /// <summary>
        /// Not initialized, so it stays null until assigned.
        /// </summary>
        public List<AtributosGradeProdutoPdvDTO> atributos { get; set; }
    }
}
