/*
 * Describes an NF-e numbering range, from numeroInicial to numeroFinal in the series ser_id, with
 * a justification text.
 */
namespace MelbeTro.Domain.DTO.NFe
{
    public class InutilizacaoNFeDTO
  {
        public long ser_id { get; set; }

        public int numeroInicial { get; set; }

        public int numeroFinal { get; set; }

        public string justificativa { get; set; }
  }
}
