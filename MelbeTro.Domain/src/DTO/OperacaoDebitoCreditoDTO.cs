/*
 * A row of odc_ settings with cfo_ and taj_ labels. odc_cfop holds a CFOP value object while
 * cfo_cfop is a separate string, and nothing here keeps the two in step.
 */
using MelbeTro.Domain.ValueObjects;

namespace MelbeTro.Domain.DTO
{
    public class OperacaoDebitoCreditoDTO
    {
        public long odc_id { get; set; }
        public int emp_id { get; set; }
        public string odc_descricao { get; set; }
        public int odc_tipoImposto { get; set; }
        public CFOP odc_cfop { get; set; }
        public string cfo_descricao { get; set; }
        public string cfo_cfop { get; set; }
        public int? taj_id { get; set; }
        public string taj_descricao { get; set; }
        public string taj_codigoajuste { get; set; }
    }
}
