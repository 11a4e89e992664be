/*
 * Records a CNPJ or CPF number authorized for a local, storing only its digits after checking
 * them. The public constructor runs both setters, so the resulting object holds a checked local ID
 * and number; the protected parameterless constructor skips those checks.
 */
#region

using MelbeTro.Domain.ValueObjects;
using MelbeTro.Helpers;
using System.Runtime.Serialization;

#endregion

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class AutorizacaoXmlNfe : EntidadeSincro
    {
        [DataMember]
        public long axn_id { get; set; }
        [DataMember]
        public int loc_id { get; private set; }
        [DataMember]
        public string axn_cnpjcpf { get; private set; }

        public virtual Local Local { get; set; }

        protected AutorizacaoXmlNfe()
        {
        }

        public AutorizacaoXmlNfe(int localId, string cnpjCpfAutorizado)
        {
            SetLoc_Id(localId);
            SetAxn_CnpjCpf(cnpjCpfAutorizado);
        }

        public void SetLoc_Id(int localId)
        {
            Guard.ParaIdValido(localId, "O ID do local é inválido!");

            loc_id = localId;
        }

        public void SetAxn_CnpjCpf(string cnpjCpfAutorizado)
        {
            Guard.ParaNullOuEmBrancoMensagemPadrao(cnpjCpfAutorizado, "CNPJ ou CPF");

            // Only digits are kept, so a punctuated input with 11 digits takes the CPF branch by
            // its digit count.
            cnpjCpfAutorizado = TextoHelper.RetornaNumeros(cnpjCpfAutorizado);

            if (cnpjCpfAutorizado.Length == 14)
            {
                // The instance is discarded; only constructing it matters, and if that throws,
                // axn_cnpjcpf keeps its earlier value.
                new CNPJ(cnpjCpfAutorizado);
            }
            else if (cnpjCpfAutorizado.Length == 11)
            {
                new CPF(cnpjCpfAutorizado);
            }
            else
            {
                // Any other digit count ends here, leaving the stored number unchanged.
                throw new System.Exception("Numero de caracteres do CNPJ ou CPF inválido!");
            }

            axn_cnpjcpf = cnpjCpfAutorizado;
        }
    }
}
