/*
 * Flags for one e-mail entry; all seven pem_ Boolean members are non-nullable, so any flag left
 * unset reads false.
 */
using System;
namespace MelbeTro.Domain.DTO.API
{
    public class PessoaEmail
    {
        /// <summary>
        /// pem_id is nullable, so null is distinct from 0.
        /// </summary>
        public Int64? pem_id { get; set; }
        public String pem_email { get; set; }
        public Boolean pem_enviarnfe { get; set; }
        public Boolean pem_enviarboleto { get; set; }
        public Boolean pem_enviarpromocao { get; set; }
        public Boolean pem_enviarcartacobranca { get; set; }
        public Boolean pem_enviarvencparcela { get; set; }
        public Boolean pem_emailprincipal { get; set; }
        public Boolean pem_ativo { get; set; }
    }
}
