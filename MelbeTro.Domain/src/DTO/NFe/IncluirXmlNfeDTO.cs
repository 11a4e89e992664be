/*
 * Pairs an NF-e access key with its distribution XML, both kept as plain strings.
 */
namespace MelbeTro.Domain.DTO.NFe
{
    public class IncluirXmlNfeDTO
  {
    public string chaveNfe {get; set; }
    public string xmlDistribuicaoNfe {get; set; }
  }
}
