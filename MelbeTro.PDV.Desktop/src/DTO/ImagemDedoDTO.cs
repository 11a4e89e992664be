/*
 * Pairs a ControliD.RetCode with an image byte buffer and its width and height.
 */
namespace MelbeTro.PDV.Desktop.DTO
{
    public class ImagemDedoDTO
    {
        public ControliD.RetCode ret { get; set; }
        public byte[] imageBuf { get; set; }
        public uint width { get; set; }
        public uint height { get; set; }
    }
}
