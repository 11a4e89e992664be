/*
 * Groups a conditional's user and number fields, a ClienteDTO and a list of PreVendaItemDTO items,
 * plus free-text contact details.
 */
using System.Collections.Generic;

namespace MelbeTro.PDV.Desktop.RestServer.DTO
{
    public class CondicionalDTO
    {
        public string usu_nome { get; set; }
        public long usu_id { get; set; }
        public string numero { get; set; }

        public ClienteDTO cliente { get; set; }
        public List<PreVendaItemDTO> itens { get; set; }

        public string telefone { get; set; }
        public string observacao { get; set; }
        /// <summary>
        /// The date is kept as a string, and nothing here checks its format.
        /// </summary>
        public string dataRetorno { get; set; }
        public string assinaturaCliente { get; set; }
    }
}
