/*
 * Holds one TEF call's integer return, both receipt texts, the transaction status and the parsed
 * Resposta.
 */
namespace MelbeTro.PDV.Desktop.Entidades.TEF
{    public class TEF
    {
        public int RetInt { get; set; }

        //bobina cliente
        public string viaCliente { get; set; }

        //bobina loja
        public string viaLoja { get; set; }

        public int statusTransacao { get; set; }

        public Resposta resposta { get; set; }


    }
}
