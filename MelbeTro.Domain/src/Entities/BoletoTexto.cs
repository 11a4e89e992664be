/*
 * Holds one ordered line of text that belongs to a boleto. The public constructor passes each
 * value through its setter, and every setter runs a Guard check before it stores the value. The
 * setters stay public, so later changes go through the same checks.
 */
namespace MelbeTro.Domain.Entities
{
    using MelbeTro.Helpers;

    using System.Runtime.Serialization;

    [DataContract]
    public class BoletoTexto : EntidadeSincro
    {
        [DataMember]
        public int bot_id { get; set; }

        [DataMember]
        public long bol_id { get; private set; }

        [DataMember]
        public int bot_ordem { get; private set; }

        [DataMember]
        public string bot_texto { get; private set; }

        /// <summary>
        /// Navigation to the owning boleto; bol_id holds the same link as a plain key.
        /// </summary>
        public virtual Boleto Boleto { get; set; }

        /// <summary>
        /// Creates an instance without running any Guard, so bol_id and bot_ordem stay 0 and
        /// bot_texto stays null.
        /// </summary>
        protected BoletoTexto() { }

        public BoletoTexto(int idBoletoTexto, long idBoleto, int ordem, string texto)
        {
            this.SetBot_Id(idBoletoTexto);
            this.SetBol_Id(idBoleto);
            this.SetBot_Ordem(ordem);
            this.SetBot_Texto(texto);
        }

        public void SetBot_Id(int idBoletoTexto)
        {
            Guard.ParaIdValido(idBoletoTexto, "O código do texto do boleto deve ser informado!");
            this.bot_id = idBoletoTexto;
        }

        public void SetBol_Id(long idBoleto)
        {
            Guard.ParaIdValido(idBoleto, "O código do boleto deve ser informado!");
            this.bol_id = idBoleto;
        }

        public void SetBot_Ordem(int ordem)
        {
            // The position is checked with the same Guard.ParaIdValido call used for ids, not with
            // a range check of its own.
            Guard.ParaIdValido(ordem, "A ordem do boleto deve ser informada!");
            this.bot_ordem = ordem;
        }

        public void SetBot_Texto(string texto)
        {
            // Null, empty and whitespace text are all passed to the same Guard call.
            Guard.ParaNullOuEmBranco(texto, "O texto do boleto deve ser informado!");
            this.bot_texto = texto;
        }
    }
}
