/*
 * Optional ids, a number string, a nullable status, a description and an optional control-document
 * id.
 */
namespace MelbeTro.PDV.Desktop.DTO
{
    public class ReciboManutencaoDTO
    {
        public long? ser_id { get; set; }
        public long? pdv_id { get; set; }
        public string rec_numero { get; set; }
        public int? rec_statusdoceletronico { get; set; }
        public string rec_decricaofinanceiro { get; set; }
        public int? ControleDocEletronicoId { get; set; }
    }
}
