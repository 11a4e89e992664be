/*
 * Holds a product image document in MongoDB: company and product ids, an optional prg_id, a
 * sequence number, a main-image flag, and the image as text and as raw bytes.
 */
namespace MelbeTro.Domain.Entities
{
    using MongoDB.Bson;

    public class ProdutoImagem : MongoEntityBase
    {
        public int emp_id { get; set; }

        public long pro_id { get; set; }

        public long? prg_id { get; set; }

        public int sequencia { get; set; }

        public bool principal { get; set; }

        public string conteudoImagem { get; set; }

        public byte[] imagem { get; set; }
    }
}
