/*
 * Top-level commission query result for one seller: totals, the date range as text, and per-item
 * rows in ComissaoVendedores, which the constructor starts empty.
 */
using System.Collections.Generic;

namespace MelbeTro.Domain.DTO
{
   public class ConsultaComissaoDTO
    {
        public ConsultaComissaoDTO()
        {
            ComissaoVendedores = new List<ComissaoVendedoresDTO>();
        }
        public long ven_id { get; set; }
        public string pes_nome { get; set; }
        public decimal valorTotalVenda { get; set; }
        /// <summary>
        /// Stored totals; they are not summed from ComissaoVendedores, so a caller filling the list
        /// must set them too.
        /// </summary>
        public decimal valorTotalComissao { get; set; }
        /// <summary>
        /// The range is held as strings, so no date format or ordering of start before end is
        /// enforced here.
        /// </summary>
        public string dataInicial { get; set; }
        public string dataFinal { get; set; }

        public List<ComissaoVendedoresDTO> ComissaoVendedores { get; set; }
   }
}
