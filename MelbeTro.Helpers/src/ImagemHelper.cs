using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;

namespace MelbeTro.Helpers
{
    /// <summary>Images sent by the screens as base64 (or data URLs): decoding, resizing and encoding.</summary>
    public static class ImagemHelper
    {
        public static Image Base64ToImage(string base64)
        {
            var bytes = Convert.FromBase64String(Base64Helper.GetFileContentFromBase64String(base64));
            using (var memoria = new MemoryStream(bytes))
                return new Bitmap(Image.FromStream(memoria));
        }

        public static string ImageToBase64(Image imagem, ImageFormat formato)
        {
            using (var memoria = new MemoryStream())
            {
                imagem.Save(memoria, formato);
                return Convert.ToBase64String(memoria.ToArray());
            }
        }

        /// <summary>The image shrunk, keeping its proportions, to fit larguraMaxima × alturaMaxima; a smaller image keeps its size.</summary>
        public static Image ResizeImage(Image imagem, int larguraMaxima, int alturaMaxima)
        {
            var escala = Math.Min(1d, Math.Min((double)larguraMaxima / imagem.Width, (double)alturaMaxima / imagem.Height));
            var largura = Math.Max(1, (int)Math.Round(imagem.Width * escala));
            var altura = Math.Max(1, (int)Math.Round(imagem.Height * escala));

            var resultado = new Bitmap(largura, altura);
            using (var grafico = Graphics.FromImage(resultado))
            {
                grafico.CompositingQuality = CompositingQuality.HighQuality;
                grafico.InterpolationMode = InterpolationMode.HighQualityBicubic;
                grafico.SmoothingMode = SmoothingMode.HighQuality;
                grafico.DrawImage(imagem, 0, 0, largura, altura);
            }
            return resultado;
        }

        /// <summary>
        /// The bytes of an uploaded image (base64 or data URL) shrunk to fit tamanhoMaximo pixels
        /// on each side, in its own format (PNG or GIF), JPEG otherwise.
        /// </summary>
        public static byte[] compactaImagem(string base64, string tipo, int tamanhoMaximo)
        {
            using (var imagem = Base64ToImage(base64))
            using (var reduzida = ResizeImage(imagem, tamanhoMaximo, tamanhoMaximo))
            using (var memoria = new MemoryStream())
            {
                reduzida.Save(memoria, FormatoDoTipo(tipo));
                return memoria.ToArray();
            }
        }

        /// <summary>The image bytes as a data URL ("data:image/png;base64,..."), ready for an img tag.</summary>
        public static string converteByteToBase64(byte[] imagem)
        {
            return "data:" + TipoDosBytes(imagem) + ";base64," + Convert.ToBase64String(imagem);
        }

        /// <summary>The bytes of an image sent as base64 or data URL.</summary>
        public static byte[] converteBase64ToByte(string base64, string tipo)
        {
            return Convert.FromBase64String(Base64Helper.GetFileContentFromBase64String(base64));
        }

        private static ImageFormat FormatoDoTipo(string tipo)
        {
            switch ((tipo ?? string.Empty).ToLower())
            {
                case "image/png": return ImageFormat.Png;
                case "image/gif": return ImageFormat.Gif;
                default: return ImageFormat.Jpeg;
            }
        }

        private static string TipoDosBytes(byte[] imagem)
        {
            if (imagem.Length > 3 && imagem.Take(4).SequenceEqual(new byte[] { 0x89, 0x50, 0x4E, 0x47 }))
                return "image/png";
            if (imagem.Length > 2 && imagem[0] == 0x47 && imagem[1] == 0x49 && imagem[2] == 0x46)
                return "image/gif";
            return "image/jpeg";
        }
    }
}
