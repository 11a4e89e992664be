namespace MelbeTro.PDV.Desktop.Enums {
	/// <summary>
	/// Which copy of a card payment receipt is printed.
	/// </summary>
	public enum ImpressaoComprovantePagto {
		Loja,
		Cliente
	}
}
