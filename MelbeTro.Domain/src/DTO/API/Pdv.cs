/*
 * Holds one record of pdv_ values, with Int32 members pdv_disco and pdv_ram alongside strings for
 * the rest, plus an optional TipoPdv from the Enuns namespace.
 */
using System;
using MelbeTro.Domain.Enuns;

namespace MelbeTro.Domain.DTO.API
{
    public class Pdv
    {
        /// <summary>
        /// pdv_id is nullable, so null stays distinct from 0.
        /// </summary>
        public Int64? pdv_id { get; set; }
        public Int32 pdv_configuracao { get; set; }
        public Int32 pdv_numerocaixa { get; set; }
        public String pdv_registro { get; set; }
        public Int32 pdv_disco { get; set; }
        public Int32 pdv_ram { get; set; }
        public String pdv_resolucaotela { get; set; }
        public String pdv_nomecomputador { get; set; }
        public String pdv_cpu { get; set; }
        public String pdv_ipredelocal { get; set; }
        public String pdv_sistemaoperacional { get; set; }
        public TipoPdv? tipoPdv { get; set; }
        public String pdv_versaoatualpdv { get; set; }
    }
}
