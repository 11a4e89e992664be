/*
 * Holds one pen_ entry for a pef_id, with pse_id and pse_nome carried alongside;
 * pen_dataentradapais is nullable, so it may be null while pen_naturalizadobrasil defaults to
 * false.
 */
using System;
using MelbeTro.Domain.Dataannotations;
using System.ComponentModel.DataAnnotations;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Domain.DTO
{
    public class PessoaNacionalidadeDTO
    {
        public long pen_id { get; set; }

        public int pse_id { get; set; }

        public long pef_id { get; set; }

        public DateTime? pen_dataentradapais { get; set; }

        public string pen_observacao { get; set; }

        public bool pen_naturalizadobrasil { get; set; }

        public string pse_nome { get; set; }
    }
}
