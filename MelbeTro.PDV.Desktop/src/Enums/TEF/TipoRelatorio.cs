/*
 * Two report kinds: Gerencial as the default zero and Vinculado as one.
 */
namespace MelbeTro.PDV.Desktop.Enums.TEF {
	public enum TipoRelatorio {
		Gerencial = 0,
		Vinculado = 1
	}
}
