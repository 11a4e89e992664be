/*
 * Decodes base64 product images read through MongoDbRepository into System.Drawing images, and
 * offers a static helper that scales an image to fit a box. teste loads the ProdutoImagemTeste
 * records for a fixed pro_id, decodes each conteudoImagem with LoadBase64 into a local list, and
 * then returns true.
 */
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;

namespace MelbeTro.Application
{
    public class ProdutoImagemAppService : IProdutoImagemAppService
    {
        private MelbeTroContext _contexto;
        public ProdutoImagemAppService(MelbeTroContext contexto = null)
        {
            _contexto = (contexto != null) ? contexto : new MelbeTroContext();
        }

        public bool teste()
        {
            // Every matching record's conteudoImagem must be valid base64, because each one is
            // decoded in the loop and a bad string throws FormatException out of the method.
            var imagens = new MongoDbRepository<ProdutoImagemTeste>().BuscarPor(i => i.pro_id == 688956);


            IList<System.Drawing.Image> imageList = new List<System.Drawing.Image>();

            foreach (var img in imagens)
            {
                var imagemDTO = new ImagemProdutoDTO();
                imagemDTO.arquivo = "data:image/png;base64," + img.conteudoImagem;
                imagemDTO.principal = img.principal;
                System.Drawing.Image image = LoadBase64(img.conteudoImagem);
                imageList.Add(image);
            }

            return true;
        }


        static System.Drawing.Image LoadBase64(string base64)
        {
            System.Drawing.Image image;
            // The base64 text becomes bytes and Image.FromStream builds the image from them. The
            // memory stream is disposed when the using block ends.
            using (var memoryStream = new MemoryStream(Convert.FromBase64String(base64)))
            {
                image = System.Drawing.Image.FromStream(memoryStream);
            }

            return image;
        }

        /// <summary>
        /// Scales both sides by one factor, so the aspect ratio is kept and the result fits inside
        /// size. The smaller ratio wins: for an 800x600 image and a 400x400 box, width gives 0.5
        /// and height 0.667, so 0.5 is used and the bitmap is 400x300. The products are truncated
        /// to int, and the caller owns the returned Bitmap.
        /// </summary>
        static System.Drawing.Image resizeImage(System.Drawing.Image imgToResize, System.Drawing.Size size)
        {
            int sourceWidth = imgToResize.Width;
            int sourceHeight = imgToResize.Height;

            float nPercent = 0;
            float nPercentW = 0;
            float nPercentH = 0;

            nPercentW = ((float)size.Width / (float)sourceWidth);
            nPercentH = ((float)size.Height / (float)sourceHeight);

            if (nPercentH < nPercentW)
            {
                nPercent = nPercentH;
            }
            else
            {
                nPercent = nPercentW;
            }

            int destWidth = (int)(sourceWidth * nPercent);
            int destHeight = (int)(sourceHeight * nPercent);

            Bitmap b = new Bitmap(destWidth, destHeight);
            Graphics g = Graphics.FromImage(b);
            g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;

            g.DrawImage(imgToResize, 0, 0, destWidth, destHeight);
            g.Dispose();

            return b;

        }


    }
}
