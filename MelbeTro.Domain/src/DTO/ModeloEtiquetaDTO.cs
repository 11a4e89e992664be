/*
 * Holds a met_comando string with int met_colunas and a character count. Nothing here trims
 * descriptions to that count.
 */
namespace MelbeTro.Domain.DTO
{
    public class ModeloEtiquetaDTO
    {
        public long met_id { get; set; }

        public int emp_id { get; set; }

        public string met_descricao { get; set; }

        public string met_comando { get; set; }

        public int met_colunas { get; set; }

        public int met_quantidadecaracteresdescricaoproduto { get; set; }
    }
}
