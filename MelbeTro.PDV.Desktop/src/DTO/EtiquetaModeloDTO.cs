/*
 * Label template record: a command string, column count, image string and a description character
 * count.
 */
namespace MelbeTro.PDV.Desktop.DTO
{
    /// <summary>
    /// EtiquetaModeloDTO
    /// </summary>
    public class EtiquetaModeloDTO
    {
        /// <summary>
        /// Int Id kept separate from the nullable long met_id.
        /// </summary>
        public int Id { get; set; }
        public long? met_id { get; set; }
        public string met_descricao { get; set; }
        public string met_comando { get; set; }
        public int met_colunas { get; set; }
        public string met_imagem { get; set; }
        public int met_quantidadecaracteresdescricaoproduto { get; set; }
    }
}
