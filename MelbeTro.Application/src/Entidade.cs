/*
 * Pairs a name with an id, both public, settable strings.
 */
namespace MelbeTro.Application
{
    public class Entidade
    {
        public string nome { get; set; }
        public string id { get; set; }
        /// <summary>
        /// Stores both arguments exactly as given, including null.
        /// </summary>
        public Entidade(string nomeEntidade, string nomeId)
        {
            nome = nomeEntidade;
            id = nomeId;
        }
    }
}
