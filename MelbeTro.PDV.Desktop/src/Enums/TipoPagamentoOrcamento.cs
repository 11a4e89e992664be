/*
 * Quote payment terms with display descriptions; XmlEnum makes XML serialization write "0" or "1"
 * instead of the member name.
 */
using System.ComponentModel;
using System.Xml.Serialization;

namespace MelbeTro.PDV.Desktop.Enums {
	public enum TipoPagamentoOrcamento {
		[XmlEnum("0")]
		[Description(@"Pagamento à Vista")]
		ipVista,

		[XmlEnum("1")]
		[Description(@"Pagamento à Prazo")]
		ipPrazo
	}
}
