/*
 * Transaction states in order: started, awaiting confirmation, confirmed; Iniciado is the default.
 */
namespace MelbeTro.PDV.Desktop.Enums.TEF {
	public enum StatusTransacao {
		Iniciado = 0,
		PendenteParaConfirmacao = 1,
		Confirmada = 2
	}
}
