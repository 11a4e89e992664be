namespace MelbeTro.Domain.Entities
{
    /// <summary>
    /// Grupo de relatórios (documento MongoDB). emp_id e loc_id zerados marcam um grupo padrão do
    /// sistema.
    /// </summary>
    public class GrupoRelatorio : MongoEntityBase
    {
        public string Nome { get; set; }
        public int emp_id { get; set; }
        public long? loc_id { get; set; }
    }
}
