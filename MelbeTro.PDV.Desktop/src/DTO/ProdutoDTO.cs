/*
 * Extends the Produto entity from MelbeTro.Data.Local.Entidades with extra fields: prg_id, decimal
 * places, an EAN string, image, scale value and quantity, sale price and grade.
 */
using MelbeTro.Data.Local.Entidades;

namespace MelbeTro.PDV.Desktop.DTO
{
    public class ProdutoDTO : Produto
    {
        public long? prg_id { get; set; }
        /// <summary>
        /// Nullable, so null means no value was supplied, which is distinct from 0.
        /// </summary>
        public int? ump_casasdecimais { get; set; }
        public string prg_ean { get; set; }
        public string imagemProduto { get; set; }
        public decimal valorProdutoBalanca { get; set; }
        public decimal quantidadeProdutoBalanca { get; set; }
        public decimal lpi_valorvenda { get; set; }
        public string grade { get; set; }
    }
}
