/*
 * Salesperson with its own ven_id, plus the usu_id and usu_nome of the linked user and an active
 * flag.
 */
namespace MelbeTro.PDV.Desktop.RestServer.DTO
{
    public class VendedorDTO
    {
        public int? Id { get; set; }
        public long ven_id { get; set; }
        public long usu_id { get; set; }
        public string ven_nome { get; set; }
        public bool ven_ativo { get; set; }
        public string usu_nome { get; set; }
    }
}
