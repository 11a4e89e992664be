/*
 * Links an item of a plan (itp_id) to an API controller name, so each row records one controller
 * reached through that plan item. Both values are set only through the two Set methods, which run
 * a Guard check before storing. The public constructor calls both Set methods, and the protected
 * constructor leaves both values unset.
 */
using MelbeTro.Helpers;
using System;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class AcessoApi
    {

        [DataMember]
        public int api_id { get; set; }

        [DataMember]
        public Int32 itp_id { get; private set; }

        [DataMember]
        public string api_controller { get; private set; }

        public virtual ItemPlano ItemPlano { get; set; }

        protected AcessoApi() { }

        public AcessoApi(int itemPlanoId, string nomeController)
        {
            this.SetItp_Id(itemPlanoId);
            this.SetApi_Controller(nomeController);
        }

        public void SetItp_Id(int itemPlanoId)
        {
             
            Guard.ParaIdValido(itemPlanoId, "O ID do item do plano é inválido!");
            this.itp_id = itemPlanoId;
        }

        public void SetApi_Controller(string nomeController)
        {
             
            Guard.ParaNullOuEmBranco(nomeController, "O nome da controller da api é inválida!"); 
            this.api_controller = nomeController;
        }
    }
}
