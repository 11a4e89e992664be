/*
 * Holds one chat attachment as a name, a type string and its content, in both a byte array and a
 * string form.
 */
namespace MelbeTro.Domain.DTO
{
    public class ChatAnexosDTO
    {
        public string anx_nome { get; set; }
        public byte[] anx_anexo { get; set; }
        /// <summary>
        /// anexo and anx_anexo are separate properties; nothing in this class keeps them in step.
        /// </summary>
        public string anexo { get; set; }
        public string anx_tipoanexo { get; set; }
    }
}
