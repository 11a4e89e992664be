/*
 * Holds a city lookup result as nested objects: a state object with an IBGE code and name, a city
 * object with an IBGE code, plus flat city, CEP and state strings.
 */
namespace MelbeTro.Domain.DTO
{
    public class estadoInfo
    {
        public string codigo_ibge { get; set; }
        public string nome { get; set; }
    }
    public class cidadeInfo
    {
        public string codigo_ibge { get; set; }
    }
    public class DadosCidadeDTO
    {
        public string cidade { get; set; }
        /// <summary>
        /// estado_info and cidade_info are not created by any constructor here, so they are null
        /// until assigned and must be checked before reading codigo_ibge.
        /// </summary>
        public estadoInfo estado_info { get; set; }
        public string cep { get; set; }
        public cidadeInfo cidade_info { get; set; }
        public string estado { get; set; }
    }
}
