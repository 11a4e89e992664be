/*
 * Carries an Int64 pes_id paired with a string pef_cpf, and has no logic.
 */
using System;

namespace MelbeTro.Domain.DTO
{
    public class ClienteCpfDTO
    {
        public Int64 pes_id { get; set; }
        public string pef_cpf { get; set; }
    }
}
