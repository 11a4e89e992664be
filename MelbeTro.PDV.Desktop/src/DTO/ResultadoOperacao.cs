/*
 * Outcome holder with a message and an error code.
 */
namespace MelbeTro.PDV.Desktop.DTO
{
    public class ResultadoOperacao
    {
        /// <summary>
        /// Defaults to true, so a new instance reports success until set false.
        /// </summary>
        public bool Sucesso { get; set; } = true;
        public string Mensagem { get; set; }
        public string CodigoErro { get; set; }
    }
}
