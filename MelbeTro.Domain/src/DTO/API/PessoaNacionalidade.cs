/*
 * pse_id is a plain Int32, reading 0 when unset, while pais.pse_id is nullable; the two are not
 * linked.
 */
using System;
namespace MelbeTro.Domain.DTO.API
{
    public class PessoaNacionalidade
    {
        public Boolean pen_naturalizadobrasil { get; set; }
        public String pen_observacao { get; set; }
        public DateTime? pen_dataentradapais { get; set; }
        public Int32 pse_id { get; set; }
        public Pais pais { get; set; }
    }

}
