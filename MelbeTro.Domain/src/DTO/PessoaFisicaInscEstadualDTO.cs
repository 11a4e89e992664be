/*
 * Links a pie_ value to a pef_id and a pee_id.
 */
using MelbeTro.Domain.Dataannotations;
using System.ComponentModel.DataAnnotations;
using MelbeTro.Domain.Entities;


namespace MelbeTro.Domain.DTO
{
    public class PessoaFisicaInscEstadualDTO
    {
        public int pie_id { get; set; }

        public string pie_inscricaoestadual { get; set; }

        public long pef_id { get; set; }

        /// <summary>
        /// pee_id is int here but long in PessoaEnderecoDTO, so assigning from there needs an
        /// explicit cast.
        /// </summary>
        public int pee_id { get; set; }

        public bool pie_ativa { get; set; }

    }
}
