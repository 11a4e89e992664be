/*
 * Holds one plan's pla_ fields and its ItemPlano list. The constructor starts that list empty, so
 * items can be added straight away.
 */
using System.Collections.Generic;

namespace MelbeTro.Domain.DTO
{
    /// <summary>
    /// Classe para listar os planos, seus itens e os recursos de cada item
    /// </summary>
    public class PlanoDTO
    {
        public int pla_id { get; set; }
        public string pla_nome { get; set; }
        public string pla_descricao { get; set; }
        /// <summary>
        /// pla_valor is a required decimal, while pla_precoanterior is nullable, so a plan can
        /// exist without that second price.
        /// </summary>
        public decimal pla_valor { get; set; }
        public int pla_numeropdvs { get; set; }
        public bool pla_matrizfilial { get; set; }
        public bool pla_ativo { get; set; }
        public string pla_textocontrato { get; set; }
        public string pla_corbanner { get; set; }
        public bool pla_possuiteste { get; set; }
        public List<ItemPlanoDTO> ItemPlano { get; set; }
        public string pla_icone { get; set; }
        /// <summary>
        /// Nullable bool, so null is a third state distinct from false.
        /// </summary>
        public bool? pla_recomendado { get; set; }
        public decimal? pla_precoanterior { get; set; }
        public string pla_diferenciais { get; set; }
        public string pla_recursos { get; set; }
        /// <summary>
        /// Plain int that reads 0 when unset.
        /// </summary>
        public int pla_nivel { get; set; }

        public PlanoDTO()
        {
            ItemPlano = new List<ItemPlanoDTO>();
        }
    }
}
