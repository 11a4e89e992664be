/*
 * Holds one percentage per company, month and year. Nothing checks the ranges of month, year or
 * rate.
 */
namespace MelbeTro.Domain.DTO
{
    public class AliquotaSimplesNacionalDTO
    {
        public long asn_id { get; set; }
        public int emp_id { get; set; }
        public int asn_mes { get; set; }
        public int asn_ano { get; set; }
        public decimal asn_percaliquota { get; set; }
    }
}
