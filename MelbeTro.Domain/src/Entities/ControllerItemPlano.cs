/*
 * Ties a plan item id to a controller name. Both values are set once, through the constructor's
 * private setters, and each value first passes through its Guard call, which supplies its own
 * message.
 */
using MelbeTro.Helpers;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    [DataContract(IsReference =true)]
    public class ControllerItemPlano
    {
        [DataMember]
        public int cip_id { get; set; }
        [DataMember]
        public int itp_id { get; private set; }
        [DataMember]
        public string cip_controller { get; private set; }

        protected ControllerItemPlano() { }

        public ControllerItemPlano(int idPlanoItemPlano, string controller)
        {
            // The item id is guarded before the controller name, so its Guard call always runs
            // first.
            SetItp_ID(idPlanoItemPlano);
            SetCip_Controller(controller);
        }

        private void SetCip_Controller(string controller)
        {
            Guard.ParaNullOuEmBranco(controller, "A controller não foi informada!");
            this.cip_controller = controller;
        }

        private void SetItp_ID(int idPlanoItemPlano)
        {
            Guard.ParaIdValido(idPlanoItemPlano, "O ID do item do plano está inválido!");
            this.itp_id = idPlanoItemPlano;
        }
    }
}
