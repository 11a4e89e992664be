/*
 * A false/true choice with display labels; Falso is zero, the default.
 */
using System.ComponentModel;

namespace MelbeTro.PDV.Desktop.Enums {
	public enum VerdadeiroFalso {
		[Description("Falso")]
		Falso,
		[Description("Verdadeiro")]
		Verdadeiro
	}
}
