/*
 * Wraps one OcorrenciaCheque entity together with a ctc_id. The property shares its type's name,
 * which C# allows.
 */
using MelbeTro.Domain.Entities;
using System;

namespace MelbeTro.Domain.DTO
{
    public class IncluirOcorrenciaChequeDTO
    {
        public OcorrenciaCheque OcorrenciaCheque { get; set; }
        public Int64 ctc_id { get; set; }
    }
}
