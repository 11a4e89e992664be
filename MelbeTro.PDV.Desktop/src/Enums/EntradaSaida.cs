namespace MelbeTro.PDV.Desktop.Enums {
	/// <summary>
	/// Direction of an advance (acf_entradasaida): 1 money in, 2 money out.
	/// </summary>
	public enum EntradaSaida {
		Entrada = 1,
		Saida = 2
	}
}
