/*
 * Pairs the numeric cgc_tipo and cgc_contagerencialdestino with a string field named after each.
 * Nothing here keeps a number and its string in step.
 */
namespace MelbeTro.Domain.DTO
{
    public class ContaGerencialConfiguracaoDTO
    {
        public long cgc_id { get; set; }
        public long ctg_id { get; set; }
        public int cgc_tipo { get; set; }
        public long cgc_contagerencialdestino { get; set; }
        public string cgc_descricaoTipo { get; set; }
        public string cgc_descricaocontadestino { get; set; }
    }
}
