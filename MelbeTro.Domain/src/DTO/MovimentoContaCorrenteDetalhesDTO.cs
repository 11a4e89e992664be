/*
 * Holds a subset of MovimentoContaCorrenteDTO's fields, with the same names and types, keyed by
 * mcc_id. The juros, multa and desconto values stay null when absent.
 */
namespace MelbeTro.Domain.DTO
{
    public class MovimentoContaCorrenteDetalhesDTO
    {
        public long mcc_id { get; set; }
        public long? pes_id { get; set; }
        public string pes_nome { get; set; }
        public decimal? mcc_valorjuros { get; set; }
        public decimal? mcc_valormulta { get; set; }
        public decimal? mcc_valordesconto { get; set; }
        public string mcc_complemento { get; set; }
        public string mcc_numerodocumento { get; set; }
    }
}
