/*
 * Holds the pricing, rating, category and active state of a hotel, which is tied to a person
 * record through pes_id. The constructor calls each setter in turn. No setter runs a Guard, so
 * every id and price is stored as given, except that missing prices become zero.
 */
namespace MelbeTro.Domain.Entities
{
    using MelbeTro.Domain.Enuns;

    public class Hotel
    {
        [System.Runtime.Serialization.DataMember]
        public long hot_id { get; set; }

        [System.Runtime.Serialization.DataMember]
        public long pes_id { get; set; }

        /// <summary>
        /// The type is nullable, but the price setters replace null with 0, so the property is null
        /// only if it is assigned directly.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public decimal? hot_preco_standard { get; set; }

        [System.Runtime.Serialization.DataMember]
        public decimal? hot_preco_duplo { get; set; }

        [System.Runtime.Serialization.DataMember]
        public decimal? hot_preco_triplo { get; set; }

        /// <summary>
        /// Stays nullable: unlike the prices, a missing rating is stored as null.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public int? hot_nota_avaliacao { get; set; }

        /// <summary>
        /// Holds the TipoHotel value cast to int.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public int? hot_tipo_categoria { get; set; }

        [System.Runtime.Serialization.DataMember]
        public bool hot_ativo { get; set; }

        public virtual Pessoa pessoa { get; set; }

        protected Hotel() { }

        public Hotel(long codigoHotel, long codigoPessoa, decimal? precoStandard, decimal? precoDuplo, decimal? precoTriplo, int? notaAvaliacao, TipoHotel tipoCategoria, bool ativo)
        {
            this.SetHot_Id(codigoHotel);
            this.SetPes_Id(codigoPessoa);
            this.SetHot_Preco_Standard(precoStandard);
            this.SetHot_Preco_Duplo(precoDuplo);
            this.SetHot_Preco_Triplo(precoTriplo);
            this.SetHot_Nota_Avaliacao(notaAvaliacao);
            // The enum is cast to int here because the setter takes an int.
            this.SetHot_Tipo_Categoria((int)tipoCategoria);
            this.SetHot_Ativo(ativo);
        }

        public void SetHot_Id(long codigoHotel)
        {
            this.hot_id = codigoHotel;
        }

        public void SetPes_Id(long codigoPessoa)
        {
            this.pes_id = codigoPessoa;
        }

        public void SetHot_Preco_Standard(decimal? precoStandard)
        {
            // A null price becomes 0, for example a null precoStandard is stored as 0m while 120m
            // is stored as 120m; the same rule applies to the double and triple prices below.
            this.hot_preco_standard = precoStandard ?? 0m;
        }

        public void SetHot_Preco_Duplo(decimal? precoDuplo)
        {
            this.hot_preco_duplo = precoDuplo ?? 0m;
        }

        public void SetHot_Preco_Triplo(decimal? precoTriplo)
        {
            this.hot_preco_triplo = precoTriplo ?? 0m;
        }
        public void SetHot_Nota_Avaliacao(int? notaAvaliacao)
        {
            this.hot_nota_avaliacao = notaAvaliacao;
        }

        /// <summary>
        /// Takes any int, so a value that is not a TipoHotel member can be stored by calling it
        /// directly.
        /// </summary>
        public void SetHot_Tipo_Categoria(int tipoCategoria)
        {
            this.hot_tipo_categoria = tipoCategoria;
        }

        public void SetHot_Ativo(bool ativo)
        {
            this.hot_ativo = ativo;
        }
    }
}
