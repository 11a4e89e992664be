/*
 * Label model as the interface sends it; met_id, the column count and the description length limit
 * may be absent.
 */
namespace MelbeTro.Domain.DTO.API
{
    public class ModeloEtiqueta
    {
        public long? met_id { get; set; }
        public int emp_id { get; set; }
        public string met_descricao { get; set; }
        public string met_comando { get; set; }
        public int? met_colunas { get; set; }
        public int? met_quantidadecaracteresdescricaoproduto { get; set; }
    }
}
