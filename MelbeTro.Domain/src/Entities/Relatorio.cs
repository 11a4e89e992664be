/*
 * Describes a stored report document: its display name, optional company and local scope, its
 * layout as a JSON string, history text, a production flag, and its data sources and groups.
 */
using System.Collections.Generic;
using MelbeTro.Domain.Enuns;

namespace MelbeTro.Domain.Entities
{
    public class Relatorio : MongoEntityBase
    {
        /// <summary>Nome que vai aparecer na consulta</summary>
        public string Nome { get; set; }
        public int? emp_id { get; set; }
        public long? loc_id { get; set; }

        public string JsonRelatorio { get; set; }
        /// <summary>
        /// Historico deste relatorio
        /// </summary>
        public string historico { get; set; }

        public bool DisponivelProducao { get; set; }

        /// <summary>
        /// Nullable, so an unset value stays distinct from false.
        /// </summary>
        public bool? RelatorioCentroDistribuicao { get; set; }

        public List<DataSourceRelatorios> DataSources { get; set; }

        public List<GrupoRelatorio> Grupos { get; set; }
    }
}
