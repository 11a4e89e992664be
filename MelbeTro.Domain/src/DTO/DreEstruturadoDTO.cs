/*
 * Flat row whose nivel and podeSelecionar are set by whoever builds the list. dre_pai is nullable
 * while dre_id is not, so code following dre_pai links must stop on null.
 */
using MelbeTro.Domain.Enuns;

namespace MelbeTro.Domain.DTO
{
    public class DreEstruturadoDTO
    {

        public long dre_id { get; set; }
        public long? dre_pai { get; set; }
        public string dre_codigoestruturado { get; set; }
        public string dre_descricao { get; set; }
        public int dre_analiticosintetico { get; set; }

        public int nivel { get; set; }
        public bool podeSelecionar { get; set; }
    }
}
