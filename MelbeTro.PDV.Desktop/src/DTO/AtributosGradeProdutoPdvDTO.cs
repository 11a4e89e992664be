/*
 * Plain data holder with a long id, a description string and a boolean flag. GradeProdutoPdvDTO
 * keeps a list of these in its atributos property.
 */
namespace MelbeTro.PDV.Desktop.DTO {
    public class AtributosGradeProdutoPdvDTO {
        public long mgp_id { get; set; }
        public string mgp_descricao { get; set; }
        public bool mgp_imprimenaetiqueta { get; set; }
    }
}
