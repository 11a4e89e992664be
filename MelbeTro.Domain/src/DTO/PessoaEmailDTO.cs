/*
 * Holds one pem_email entry with its pem_ flags; each flag is a plain bool defaulting to false.
 */
using MelbeTro.Domain.Dataannotations;
using System;
using System.ComponentModel.DataAnnotations;

namespace MelbeTro.Domain.DTO
{
    public class PessoaEmailDTO
    {
        public long pem_id { get; set; }

        [Dto("E-mail")]
        public string pem_email { get; set; }

        public bool pem_enviarnfe { get; set; }

        public bool pem_enviarboleto { get; set; }

        public bool pem_enviarpromocao { get; set; }

        public bool pem_enviarcartacobranca { get; set; }

        public bool pem_enviarvencparcela { get; set; }

        public bool pem_emailprincipal { get; set; }

        public bool pem_ativo { get; set; }

        /// <summary>
        /// pes_id is nullable here, unlike pem_id, so the pes_id may be absent while pem_id still
        /// defaults to 0.
        /// </summary>
        public Nullable<long> pes_id { get; set; }
    }
}
