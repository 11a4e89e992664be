/*
 * Pairs an entry CFOP with an exit CFOP for a note type and can optionally be tied to a location.
 * Both CFOP strings are required. The enum note type is cast to int and then checked with the id
 * guard.
 */
using MelbeTro.Domain.Enuns;
using MelbeTro.Helpers;

namespace MelbeTro.Domain.Entities
{
    public class CorrelacaoCfop : EntidadeSincro
    {
        public int crr_id { get; set; }
        public string cfop_entrada { get; private set; }
		public string cfop_saida { get; private set; }
        public int crr_tiponota { get; private set; }
		/// <summary>
		/// Nullable with a public setter; SetLocalId stores null or any value without checks.
		/// </summary>
		public long? loc_id { get; set; }
		

		protected CorrelacaoCfop() {}

        public CorrelacaoCfop(string cfopEntrada, string cfopSaida,
			TipoNotaCorrelacaoCFOP tipoNota, long? localId)
		{
			this.SetCfopEntrada(cfopEntrada);
			this.SetCfopSaida(cfopSaida);
			this.SetTipoNota((int)tipoNota);
			this.SetLocalId(localId);
		}


		public void SetCfopEntrada(string cfopEntrada)
		{
			Guard.ParaNullOuEmBranco(cfopEntrada, "CFOP de Entrada é Obrigatório");
			this.cfop_entrada = cfopEntrada;
        }

		public void SetCfopSaida(string cfopSaida)
		{
			Guard.ParaNullOuEmBranco(cfopSaida, "CFOP de Saída é Obrigatório");
			this.cfop_saida = cfopSaida;
        }

		public void SetTipoNota(int tipoNota)
		{
			Guard.ParaIdValido(tipoNota, "O tipo de Nota informado não é válido");
			this.crr_tiponota = tipoNota;
		}

		public void SetLocalId(long? localId)
		{
			this.loc_id = localId;
		}
	}
}
