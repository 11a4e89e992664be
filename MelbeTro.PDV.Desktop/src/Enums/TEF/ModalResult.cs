namespace MelbeTro.PDV.Desktop.Enums.TEF {
	/// <summary>
	/// The operator's answer to a TEF message.
	/// </summary>
	public enum ModalResult {
		None = 0,
		OK = 1,
		Cancel = 2,
		Yes = 6,
		No = 7
	}
}
