/*
 * Holds one out_ entry for a pes_id, typed by toc_id, with the toc_ description and icon fields
 * copied flat beside it rather than as a nested object.
 */
using MelbeTro.Domain.Dataannotations;
using System.ComponentModel.DataAnnotations;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Domain.DTO
{
    public class PessoaOutroContatoDTO
    {
        public long out_id { get; set; }

        public long pes_id { get; set; }

        public int toc_id { get; set; }

        public string out_descricao { get; set; }

        public bool out_ativo { get; set; }

        public string toc_descricao { get; set; }

        public string toc_icone { get; set; }

        public string toc_iconecor { get; set; }
    }
}
