namespace MelbeTro.Domain.Entities
{
    /// <summary>
    /// The document is stored through MongoEntityBase. emp_id and loc_id are nullable, so a
    /// template may have no company or local.
    /// </summary>
    public class RelatorioModeloEtiqueta : MongoEntityBase
    {
        /// <summary>
        /// Nome do modelo
        /// </summary>
        public string Nome { get; set; }
        public int? emp_id { get; set; }
        public long? loc_id { get; set; }
        public int QuantidadeColuna { get; set; }

        /// <summary>
        /// Json do HTML dele
        /// </summary>
        public string JsonRelatorio { get; set; }
    }
}
