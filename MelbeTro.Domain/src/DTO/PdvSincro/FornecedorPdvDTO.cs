/*
 * Supplier record for PDV sync that joins the supplier id and code with the person's name and the
 * company's CNPJ, trade name and state registration.
 */
namespace MelbeTro.Domain.DTO.PdvSincro
{
    public class FornecedorPdvDTO
    {


        public long for_id { get; set; }
        public long pes_id { get; set; }
        public string pes_nome { get; set; }
        public long for_codigo { get; set; }
        public string pej_cnpj { get; set; }
        public string pej_nomefantasia { get; set; }
        public string pej_inscricaoestadual { get; set; }

    }
}
