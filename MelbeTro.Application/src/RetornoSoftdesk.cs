/*
 * Plain property holders describing a response that carries a message and an object. The object
 * holds codigo and codigo_integracao values for itself, its client and its Filial.
 */
namespace MelbeTro.Application
{
    internal class ObjetoRetornoSoftdesk
    {
        public string codigo { get; set; }
        public string codigo_integracao { get; set; }
        public ClienteSoftdesk cliente { get; set; }
        public Filial filial { get; set; }
    }
    internal class ClienteSoftdesk
    {
        public string codigo { get; set; }
        public string codigo_integracao { get; set; }
    }
    internal class Filial
    {
        public string codigo { get; set; }
        public string codigo_integracao { get; set; }
    }
    /// <summary>
    /// Top-level shape: mensagem plus the nested objeto holding the code pairs.
    /// </summary>
    internal class RetornoSoftdesk
    {
        public string mensagem { get; set; }
        public ObjetoRetornoSoftdesk objeto { get; set; }
    }
}
