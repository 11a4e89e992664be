namespace MelbeTro.Agents.NFe.WSDL
{
    /// <summary>
    /// SOAP header of the NF-e web services: the state (IBGE code) and the layout version of the
    /// message carried in nfeDadosMsg.
    /// </summary>
    public class nfeCabecMsg
    {
        public string cUF { get; set; }
        public string versaoDados { get; set; }
    }
}
