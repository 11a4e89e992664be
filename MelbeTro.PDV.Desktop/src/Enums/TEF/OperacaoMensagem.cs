/*
 * Message actions numbered 0 to 6: OK and yes/no prompts, showing or removing operator and
 * customer text.
 */
namespace MelbeTro.PDV.Desktop.Enums.TEF {
	public enum OperacaoMensagem {
		OK = 0,
		YesNo = 1,
		ExibirMsgOperador = 2,
		RemoverMsgOperador = 3,
		ExibirMsgCliente = 4,
		RemoverMsgCliente = 5,
		DestaqueVia = 6
	}
}
