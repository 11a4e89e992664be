/*
 * Holds a Cst Pis/Cofins code and its description. The description has a private setter and is
 * assigned only in SetCpc_CstPisCofinsDescricao, which the constructor also calls, so every
 * assignment passes the same null-or-blank guard.
 */
using System.Runtime.Serialization;
using MelbeTro.Helpers;

namespace MelbeTro.Domain.Entities
{
    [DataContractAttribute]
    public class CstPisCofins : EntidadeSincro
    {
        [DataMemberAttribute]
        public string cpc_id { get; set; }

        [DataMemberAttribute]
        public string cpc_descricao { get; private set; }


        protected CstPisCofins() { }
        public CstPisCofins(string cstPisCofinsDescricao)
        {
            SetCpc_CstPisCofinsDescricao(cstPisCofinsDescricao);
        }

        public void SetCpc_CstPisCofinsDescricao(string cstPisCofinsDescricao)
        {
            Guard.ParaNullOuEmBranco(cstPisCofinsDescricao, "A Descrição do Cst Pis/Cofins não foi informada !");

            cpc_descricao = cstPisCofinsDescricao;
        }
    }
    
}
