/*
 * Plain data holder with a long id, a text description and a three-state flag; it has no behavior
 * of its own.
 */
using System;

namespace MelbeTro.Domain.DTO
{
    public class AtributosGradeProdutoDTO
    {
        public long mgp_id { get; set; }
        public string mgp_descricao { get; set; }
        /// <summary>
        /// Nullable&lt;bool&gt; has three states (null, true, false), so callers must decide how to
        /// treat null before testing the flag.
        /// </summary>
        public Nullable<bool> mgp_imprimenaetiqueta { get; set; }
    }
}
