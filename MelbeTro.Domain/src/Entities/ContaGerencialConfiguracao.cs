/*
 * Links one managerial account to a destination managerial account under a numeric type. All three
 * values pass through Guard.ParaIdValido in their setters. The constructor applies them in the
 * order account, type, destination rather than in parameter order.
 */
using MelbeTro.Helpers;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
	[DataContract]
	public class ContaGerencialConfiguracao : EntidadeSincro
	{
		[DataMember]
		public long cgc_id { get; private set; }
		[DataMember]
		public long ctg_id { get; private set; }
		/// <summary>
		/// Unlike the other fields this one has a public setter, so assigning it directly skips the
		/// check in SetCgc_Tipo.
		/// </summary>
		[DataMember]
		public int cgc_tipo { get; set; }
		[DataMember]
		public long cgc_contagerencialdestino { get; private set; }


		public virtual ContaGerencial ContaGerencial { get; set; }


		protected ContaGerencialConfiguracao() { }

        public ContaGerencialConfiguracao(int tipoConta, long contaGerencial, long contaGerencialDestino)
        {
            this.SetCtg_Id(contaGerencial);
            this.SetCgc_Tipo(tipoConta);
            this.SetCgc_ContaGerencialDestino(contaGerencialDestino);
        }

        public void SetCgc_Tipo(int tipoConta)
        {
			Guard.ParaIdValido(tipoConta, "O Tipo de Conta deve ser informado!");
			this.cgc_tipo = tipoConta;
		}
		public void SetCtg_Id(long contaGerencial)
		{
			Guard.ParaIdValido(contaGerencial, "A Conta Gerencial deve ser informado!");
			this.ctg_id = contaGerencial;
		}
		public void SetCgc_ContaGerencialDestino(long contaGerencialDestino)
        {
			Guard.ParaIdValido(contaGerencialDestino, "A Conta Gerencial de destino deve ser informada!");
			this.cgc_contagerencialdestino = contaGerencialDestino;
		}
    }
}
