/*
 * Names integer field codes for receipts, brand, NSU, amounts, cancellation and NFC-e data; the
 * values are sparse, so a cast from an unlisted code gives no named member.
 */
namespace MelbeTro.PDV.Desktop.Enums.TEF {
	public enum TipoCampoSiTef {
		ModalidadePgto = 100,
		ModalidadePgtoDescicao = 102,
		DataHoraTransacao = 105,
		ComprovanteCliente = 121,
		ComprovanteLoja = 122,
		CodigoBandeira = 132,
		NsuSiTef = 133,
		NsuHostSiTef = 134,
		ValorPagto = 145,
		ValorCancelamento = 146,
		NomeBandeira = 156,
		CodigoRede = 158,
		NumeroPagamentoCupom = 161,
		SenhaSupervisor = 500,
		NumeroParcelas = 505,
		DataCancelamento = 515,
		NumeroDocCancelamento = 516,
		/// <summary>
		/// Codes 950 to 952 group the NFC-e card fields.
		/// </summary>
		CNPJAutorizacaoNFCe = 950,
		BandeiraNFCe = 951,
		NumeroAutorizacaoNFCe = 952,
		EndtoEndId = 4249
	}
}
