/*
 * Names card brands by fixed integer codes, with NaoDefenido as zero, the enum's default.
 */
namespace MelbeTro.PDV.Desktop.Enums.TEF {
	public enum BandeiraPadraoSiTef : int {
		NaoDefenido = 0,
		Visa = 1,
		Mastercard = 2,
		AmericanExpress = 4,
		JCB = 11,
		Discovery = 10014,
		Maestro = 20001,
		VisaElectron = 20002,
		Telenet = 20137
	}
}
