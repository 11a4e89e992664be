/*
 * One message with an optional vnc_id and an array of receiver numbers.
 */
namespace MelbeTro.PDV.Desktop.DTO
{
    public class EnvioWhatsCondicionalDTO
    {
        public long? vnc_id { get; set; }
        public string[] numerosReceptor { get; set; }
        public string mensagem { get; set; }
    }
}
