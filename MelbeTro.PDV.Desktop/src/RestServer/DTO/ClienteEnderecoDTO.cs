/*
 * Carries one client address as plain settable properties. It holds both an int Id/ClienteId pair
 * and the nullable long keys pee_id and pes_id, and attaches no behaviour or validation.
 */
using System;

namespace MelbeTro.PDV.Desktop.RestServer.DTO
{
    public class ClienteEnderecoDTO
    {
        public int Id { get; set; }
        public Nullable<long> pee_id { get; set; }
        public int ClienteId { get; set; }
        public Nullable<long> pes_id { get; set; }
        public int tpe_id { get; set; }
        public Nullable<int> pse_id { get; set; }
        public string pee_cep { get; set; }
        public string pee_cidade { get; set; }
        public string pee_bairro { get; set; }
        public string pee_endereco { get; set; }
        public string pee_numero { get; set; }
        public string pee_complemento { get; set; }
        public string pee_referencia { get; set; }
        public string pee_uf { get; set; }
        /// <summary>
        /// This is a plain bool, so it reads false until something sets it.
        /// </summary>
        public bool pee_enderecoprincipal { get; set; }
    }
}
