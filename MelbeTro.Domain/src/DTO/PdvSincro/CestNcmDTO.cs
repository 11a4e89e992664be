/*
 * Links a CEST code id to one NCM code string.
 */
namespace MelbeTro.Domain.DTO.PdvSincro
{
    public class CestNcmDTO
    {

        public string cet_id { get; set; }
        public int cen_id { get; set; }
        public string cen_ncm { get; set; }

    }
}
