/*
 * One extra filter: a field name, a CondicaoFiltroCampoAdicional condition, and filter and type
 * strings.
 */
using MelbeTro.Domain.Enuns;

namespace MelbeTro.Domain.DTO
{
    public class FiltrosAdicionais
    {
        public string campo { get; set; }
        public CondicaoFiltroCampoAdicional condicao { get; set; }
        public string filtro { get; set; }
        public string tipo { get; set; }
    }
}
