/*
 * Links a pef_id to a cbo_id with its cbo_descricao; poc_principal marks an entry, and nothing in
 * the class stops several entries from setting it.
 */
using MelbeTro.Domain.Dataannotations;
using System.ComponentModel.DataAnnotations;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Domain.DTO
{
    public class PessoaOcupacaoDTO
    {
        public long poc_id { get; set; }

        public long pef_id { get; set; }

        public int cbo_id { get; set; }

        public bool poc_principal { get; set; }

        public string cbo_descricao { get; set; }
    }
}
