namespace MelbeTro.PDV.Desktop.Enums {
	/// <summary>
	/// Integration of a payment method (FormaPagamento.fpg_tipointegracao). TEF and Stone keep the
	/// numbers of Data.Local's FormaPagtoTipoIntegracao; Payer's QR code takes Payer's number.
	/// </summary>
	public enum TipoIntegracaoPagamento {
		TEF = 1,
		Stone = 2,
		PayerQrcode = 3,
		PayerAprovacoesPOS = 8
	}
}
