/*
 * Plain carrier of npi_-prefixed IPI fields: producer CNPJ, CST, base, rate, value, seal count and
 * codes. Every numeric field is nullable.
 */
namespace MelbeTro.Domain.DTO
{
    public class IpiDTO
    {
        public string npi_cnpjprodutor { get; set; }
        public string npi_cstipi { get; set; }
        public decimal? npi_valorbcipi { get; set; }
        public decimal? npi_percaliquotaipi { get; set; }
        public decimal? npi_valoripi { get; set; }
        public int? npi_qtdeselos { get; set; }
        public string npi_codigoselocontrole { get; set; }
        public string npi_codigoenquadramento { get; set; }
    }
}
