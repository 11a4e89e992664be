/*
 * Pairs a file name with its raw bytes so that one file of a batch can be passed around as one
 * object.
 */
namespace MelbeTro.Domain.DTO
{
    public class BytesLoteXmlNFeDTO
    {
        public string nomeArquivo { get; set; }
        /// <summary>
        /// Assigning this property stores a reference to the array, so later writes to that array
        /// are seen through this object.
        /// </summary>
        public  byte[] bufferArquivo { get; set; }
    }
}
