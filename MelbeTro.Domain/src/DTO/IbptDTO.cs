/*
 * One rate row keyed by the codigo and ex strings, with four decimal rates, a validity range and
 * source strings.
 */
using System;

namespace MelbeTro.Domain.DTO
{
    public class IbptDTO
    {
        public string codigo { get; set; }
        public string ex { get; set; }
        public int tipo { get; set; }
        public string descricao { get; set; }
        public decimal nacionalfederal { get; set; }
        public decimal importadosfederal { get; set; }
        public decimal estadual { get; set; }
        public decimal municipal { get; set; }
        /// <summary>
        /// Both bounds are non-nullable DateTime. Nothing here checks that vigenciainicio is not
        /// after vigenciafim.
        /// </summary>
        public DateTime vigenciainicio { get; set; }
        public DateTime vigenciafim { get; set; }
        public string chave { get; set; }
        public string versao { get; set; }
        public string fonte { get; set; }
    }
}
