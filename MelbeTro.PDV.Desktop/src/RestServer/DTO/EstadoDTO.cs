/*
 * State record with name, abbreviation and IBGE code. pse_id matches the country id used in
 * PaisDTO.
 */
using System;

namespace MelbeTro.PDV.Desktop.RestServer.DTO
{
    public class EstadoDTO
    {
        public int? Id { get; set; }
        public int? est_id { get; set; }
        public string est_nome { get; set; }
        public string est_sigla { get; set; }
        public string est_codigoibge { get; set; }
        public int? pse_id { get; set; }
    }
}
