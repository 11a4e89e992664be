/*
 * Payload for a conditional sale, plus two helper shapes: EnderecoEntregaPdvDto for a delivery
 * address and VendedorPdvDTO for the seller. The main class nests a vendedor, a ClientePdvDTO
 * cliente and an optional address. It also holds a produto list of VendaCondicionalItemPdvDTO
 * items, along with phone, delivery time and notes strings.
 */
using System;
using System.Collections.Generic;

namespace MelbeTro.PDV.Desktop.DTO
{
    public class VendaCondicionalPdvDTO
    {
        /// <summary>
        /// Id and vnc_id are separate nullable ids; nothing here links them.
        /// </summary>
        public long? Id { get; set; }
        public string vnc_observacao { get; set; }
        public string vnc_numero { get; set; }
        /// <summary>
        /// vnc_prazoretorno is non-nullable and reads DateTime.MinValue if unset, while
        /// vnc_entregaagendada is nullable and stays null.
        /// </summary>
        public DateTime vnc_prazoretorno { get; set; }
        public DateTime? vnc_entregaagendada { get; set; }
        public bool vnc_levarparacliente { get; set; }
        public VendedorPdvDTO vendedor { get; set; }
        public ClientePdvDTO cliente { get; set; }
        public string clitelefone { get; set; }
        public string horarioEntrega { get; set; }
        public long? vnc_id { get; set; }
        public EnderecoEntregaPdvDto vnc_enderecoentrega { get; set; }
        /// <summary>
        /// No initializer creates this list, so it is null until assigned.
        /// </summary>
        public List<VendaCondicionalItemPdvDTO> produto { get; set; }
    }

    public class EnderecoEntregaPdvDto
    {
        public long? pee_id { get; set; }
        public string pee_cep { get; set; }
        public string pee_cidade { get; set; }
        public string pee_bairro { get; set; }
        public string pee_endereco { get; set; }
        public string pee_numero { get; set; }
        public string pee_complemento { get; set; }
        public string pee_referencia { get; set; }
        public string pee_uf { get; set; }
    }
    
    public class VendedorPdvDTO
    {
        public long ven_id { get; set; }
        public string ven_nome { get; set; }
    }
}
