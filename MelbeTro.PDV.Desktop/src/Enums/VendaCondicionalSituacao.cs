/*
 * Conditional sale states whose Description labels can differ from the member names.
 */
using System.ComponentModel;

namespace MelbeTro.PDV.Desktop.Enums {
	public enum VendaCondicionalSituacao {
		[Description(@"Pendente")]
		Pendente = 0,
		[Description(@"Entregue ao Cliente")]
		EntregueAoCliente = 1,
		/// <summary>
		/// The label reads as a completed sale.
		/// </summary>
		[Description(@"Venda Realizada")]
		RetornoComVenda = 2,
		[Description(@"Devolvida")]
		RetornoSemVenda = 3
	}
}
