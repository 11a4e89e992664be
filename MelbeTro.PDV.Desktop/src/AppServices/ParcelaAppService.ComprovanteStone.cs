/*
 * Builds a plain-text Stone card payment receipt from a stored payment integration record. Card
 * type, brand, NSU and authorization come from the record's JSON. Date, amount and installments
 * come from the record's own fields.
 */
using Newtonsoft.Json;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.PDV.Desktop.DTO.Stone;
using MelbeTro.PDV.Desktop.Enums;
using System.Text;


namespace MelbeTro.PDV.Desktop.AppServices
{
    public partial class ParcelaAppService
    {
        private string MontarComprovanteStone(
            MelbeTro.Data.Local.Entidades.IntegraPagto integraPgto,
            MelbeTro.PDV.Desktop.Enums.ImpressaoComprovantePagto tipoVia = MelbeTro.PDV.Desktop.Enums.ImpressaoComprovantePagto.Cliente)
        {
            // A blank JSON or a JSON that deserializes to null yields null rather than a receipt.
            if (string.IsNullOrWhiteSpace(integraPgto.imp_json))
                return null;

            var stone = Newtonsoft.Json.JsonConvert
                .DeserializeObject<MelbeTro.PDV.Desktop.DTO.Stone.StoneResponseDTO>(integraPgto.imp_json);

            if (stone == null)
                return null;

            var sb = new System.Text.StringBuilder();

            sb.AppendLine("======== COMPROVANTE ========");
            // Only Loja prints the store copy; any other value prints the client copy.
            sb.AppendLine(tipoVia == MelbeTro.PDV.Desktop.Enums.ImpressaoComprovantePagto.Loja
                ? "         VIA LOJA"
                : "       VIA CLIENTE");
            sb.AppendLine("=============================");
            sb.AppendLine();

            sb.AppendLine("ADQUIRENTE : STONE");
            sb.AppendLine();

            sb.AppendLine(string.Format("DATA/HORA : {0:dd/MM/yyyy HH:mm:ss}", integraPgto.imp_datainclusao));
            sb.AppendLine();

            sb.AppendLine("FORMA PGTO: " + stone.TIPO);
            sb.AppendLine("BANDEIRA  : " + stone.BANDEIRA);
            // The N2 format follows the current thread culture, so 1234.5 prints as "1.234,50"
            // under pt-BR.
            sb.AppendLine(string.Format("VALOR     : R$ {0:N2}", integraPgto.imp_valor));

            // A null, 0 or 1 installment count prints as À VISTA; 3 prints "3x".
            if (integraPgto.imp_qtdeparcelas.HasValue && integraPgto.imp_qtdeparcelas > 1)
                sb.AppendLine(string.Format("PARCELAS  : {0}x", integraPgto.imp_qtdeparcelas));
            else
                sb.AppendLine("PARCELAS  : À VISTA");

            sb.AppendLine();

            sb.AppendLine("NSU       : " + stone.NSU);
            sb.AppendLine("AUTORIZ.  : " + stone.AUTORIZACAO);

            // The card line is omitted when RAW is null or its pan is blank.
            if (!string.IsNullOrWhiteSpace(stone?.RAW?.pan))
                sb.AppendLine("CARTÃO    : " + stone.RAW.pan);

            sb.AppendLine();
            sb.AppendLine("Transação aprovada.");

            return sb.ToString();
        }
    }
}
