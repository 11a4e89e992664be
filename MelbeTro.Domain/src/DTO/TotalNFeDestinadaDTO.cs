/*
 * Pairs a CNPJ string with a note count. The parameterless constructor leaves them as null and 0;
 * the other constructor sets both.
 */
namespace MelbeTro.Domain.DTO
{
    public class TotalNFeDestinadaDTO
    {
        public string CNPJ { get; set; }
        public int QuantidadeNotas { get; set; }

        public TotalNFeDestinadaDTO()
        {
        }

        public TotalNFeDestinadaDTO(string cnpj, int qtdeNotas)
        {
            this.CNPJ = cnpj;
            this.QuantidadeNotas = qtdeNotas;
        }
    }
}
