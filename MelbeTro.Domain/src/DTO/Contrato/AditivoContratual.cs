/*
 * Holds one contract amendment with its number, a date kept as text, a description and the
 * contract file as raw bytes.
 */
namespace MelbeTro.Domain.DTO.Contrato
{
    public class AditivoContratual
    {
        public int NumeroAditivo { get; set; }
        public string DataInclusao { get; set; }
        public string Descricao { get; set; }
        public byte[] ArquivoContrato { get; set; }

    }
}
