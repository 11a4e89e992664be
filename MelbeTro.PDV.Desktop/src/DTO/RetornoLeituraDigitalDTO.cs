/*
 * Plain data holder that pairs a RetCode from the ControliD library with image data. It holds that
 * data both as a string and as a byte array, plus a quality value and unsigned width and height.
 * Nothing here keeps base64 and imageBuf in step.
 */
using ControliD;

namespace MelbeTro.PDV.Desktop.DTO
{
    public class RetornoLeituraDigitalDTO
    {
        public RetCode retCode { get; set; }
        public string base64 { get; set; }
        public int quality { get; set; }
        public byte[] imageBuf { get; set; }
        public uint width { get; set; }
        public uint height { get; set; }
    }
}
