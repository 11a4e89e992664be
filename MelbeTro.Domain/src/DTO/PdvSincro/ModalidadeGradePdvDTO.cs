/*
 * Grade modality record with a company id, an optional modality code and a description.
 */
namespace MelbeTro.Domain.DTO.PdvSincro
{
    public class ModalidadeGradePdvDTO
    {

        public long mgp_id { get; set; }
        public int emp_id { get; set; }
        public long? mgp_modalidade { get; set; }
        public string mgp_descricao { get; set; }

    }
}
