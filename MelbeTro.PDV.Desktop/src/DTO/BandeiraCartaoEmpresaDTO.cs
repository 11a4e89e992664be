/*
 * Card flag configuration tied to a loc_id and ctc_id, with acquirer data, separate receipt delays
 * and default fees for debit and credit, and an active flag.
 */
namespace MelbeTro.PDV.Desktop.DTO
{
    public class BandeiraCartaoEmpresaDTO
    {
        public long bce_id { get; set; }
        public long loc_id { get; set; }
        public long ctc_id { get; set; }
        public int bnd_id{ get; set; }
        public string bnd_nome { get; set; }
        public byte[] bnd_logo { get; set; }
        public int bnd_tbandnfe { get; set; }
        public string bce_cnpjcredenciadora { get; set; }
        public string bce_nomecredenciadora { get; set; }
        public int bce_nrodiasrecebimentodebito { get; set; }
        public decimal bce_taxapadraodebito { get; set; }
        public int bce_nrodiasrecebimentocredito { get; set; }
        public decimal bce_taxapadraocredito { get; set; }
        public bool bce_ativo { get; set; }
    }
}
