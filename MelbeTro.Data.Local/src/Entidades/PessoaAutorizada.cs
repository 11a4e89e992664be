/*
 * Maps a person authorized for a client, with name, CPF, kinship, active flag and a digital code.
 * The constructor sets the client links ClienteId and cli_id and the kinship through grp_id. It
 * leaves GrauParentescoId, pef_id, pea_datainclusao and the keys at their defaults.
 */
using System;
using SQLite;

namespace MelbeTro.Data.Local.Entidades
{
    [Table("PessoaAutorizada")]
    public class PessoaAutorizada
    {
        [PrimaryKey, AutoIncrement]
        public int? Id { get; set; }
        public long? cli_id { get; set; }
        public long? grp_id { get; set; }
        public bool pea_ativo { get; set; }
        public string pea_codigodigital { get; set; }
        [Indexed]
        public long? pea_id { get; set; }
        public string pes_nome { get; set; }
        public long ClienteId { get; set; }
        public long? GrauParentescoId { get; set; }
        /// <summary>
        /// Not set by the constructor, so it keeps DateTime.MinValue until assigned.
        /// </summary>
        public DateTime pea_datainclusao { get; set; }
        public string pef_cpf { get; set; }
        public long pef_id { get; set; }

        public PessoaAutorizada()
        {
        }

        public PessoaAutorizada(long ClienteId, string pes_nome, string pef_cpf, long? grp_id, bool pea_ativo, string pea_codigodigital, long? cli_id)
        {
            this.ClienteId = ClienteId;
            this.pes_nome = pes_nome;
            this.pef_cpf = pef_cpf;
            this.grp_id = grp_id;
            this.pea_ativo = pea_ativo;
            this.pea_codigodigital = pea_codigodigital;
            this.cli_id = cli_id;
        }
    }
}
