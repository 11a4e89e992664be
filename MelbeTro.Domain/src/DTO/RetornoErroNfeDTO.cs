/*
 * Flat record that pairs a crn_ code, motivo and solucao with strings naming an entity, an
 * attribute and an input field, plus a group of newSelect strings. Every member except crn_codigo
 * is a string and starts null; crn_codigo reads 0 when unset.
 */
namespace MelbeTro.Domain.DTO
{
    public class RetornoErroNfeDTO
    {
        public int crn_codigo { get; set; }
        public string crn_motivo { get; set; }
        public string crn_solucao { get; set; }
        public string nomeEntidadeAlterar { get; set; }
        public string nomeAtributoAlterar { get; set; }
        public string tipoCampo { get; set; }
        public string classeDiv { get; set; }
        public string placeHolderInput { get; set; }
        public string descricaoCampo { get; set; }
        public string nomeCampo { get; set; }
        /// <summary>
        /// valorCampo and valorCampoComplementar are strings whatever tipoCampo holds.
        /// </summary>
        public string valorCampo { get; set; }
        public string descricaoCampoComplementar { get; set; }
        public string valorCampoComplementar { get; set; }
        public string newSelectApiDados { get; set; }
        public string newSelectMetodoApi { get; set; }
        public string newSelectCampoCodigo { get; set; }
        public string newSelectCampoDescricao { get; set; }
        public string newSelectLinhasAdicionais { get; set; }
        public string newSelectParametroFiltro { get; set; }
    }
}
