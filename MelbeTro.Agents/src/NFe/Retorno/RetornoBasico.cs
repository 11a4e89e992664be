namespace MelbeTro.Agents.NFe.Retorno
{
    /// <summary>
    /// What one NF-e web service call sent and got back: the message sent, the reply message, the
    /// whole SOAP reply and the reply read into its schema class.
    /// </summary>
    public class RetornoBasico
    {
        public RetornoBasico(string envioStr, string retornoStr, string retornoCompletaStr, object retorno)
        {
            EnvioStr = envioStr;
            RetornoStr = retornoStr;
            RetornoCompletoStr = retornoCompletaStr;
            Retorno = retorno;
        }

        public string EnvioStr { get; protected set; }
        public string RetornoStr { get; protected set; }
        public string RetornoCompletoStr { get; protected set; }
        public object Retorno { get; protected set; }
    }
}
