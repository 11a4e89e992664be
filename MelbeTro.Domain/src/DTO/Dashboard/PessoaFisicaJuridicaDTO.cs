/*
 * Holds one decimal total keyed by the fisica_juridica string label.
 */
namespace MelbeTro.Domain.DTO.Dashboard
{
    public class PessoaFisicaJuridicaDTO
    {
        public decimal total { get; set; }
        public string fisica_juridica { get; set; }
    }
}
