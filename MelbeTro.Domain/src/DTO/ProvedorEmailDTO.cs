/*
 * Holds pem_ server settings and a provedorUtilizado flag. loc_id is nullable, so a row can carry
 * no loc_ link, and the port is a plain int with no range check.
 */
using System;

namespace MelbeTro.Domain.DTO
{
    public class ProvedorEmailDTO
    {
        public Int64 pem_id { get; set; }

        public Int64? loc_id { get; set; }

        public string pem_nomeprovedor { get; set; }

        public string pem_enderecoservidor { get; set; }

        public int pem_portaservidor { get; set; }

        public bool pem_utilizassl { get; set; }

        public string pem_linkajuda { get; set; }

        public bool provedorUtilizado { get; set; }
    }
}
