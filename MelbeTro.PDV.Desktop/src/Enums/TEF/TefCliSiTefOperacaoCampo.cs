/*
 * Kinds of field input: text, number, CMC7 or bar code, numbered 0 to 3.
 */
namespace MelbeTro.PDV.Desktop.Enums.TEF {
	public enum TefCliSiTefOperacaoCampo {
		String = 0,
		Double = 1,
		CMC7 = 2,
		BarCode = 3
	}
}
