/*
 * Describes a price list with its header fields and three child collections for items, sellers and
 * clients. The constructor creates all three lists empty, so entries can be added to a new
 * instance without null checks. The public setters still allow a list to be replaced with null.
 */
using System;
using System.Collections.Generic;

namespace MelbeTro.Domain.DTO
{
    public class ListaPrecoDTO
    {
        public long ltp_id { get; set; }
        public int emp_id { get; set; }
        public long? loc_id { get; set; }
        public string loc_descricao { get; set; }
        public string ltp_nome { get; set; }
        public DateTime? ltp_datainicial { get; set; }
        public DateTime? ltp_datafinal { get; set; }
        public bool ltp_principal { get; set; }
        public bool ltp_consideradescontopgto { get; set; }
        public bool ltp_ativa { get; set; }
        public List<ListaPrecoItemDTO> ItensLista { get; set; }
        public List<ListaPrecoVendedoresDTO> VendedorLista { get; set; }
        public List<ListaPrecoClienteDTO> ClienteLista { get; set; }
        public ListaPrecoDTO()
        {
            ItensLista = new List<ListaPrecoItemDTO>();
            VendedorLista = new List<ListaPrecoVendedoresDTO>();
            ClienteLista = new List<ListaPrecoClienteDTO>();
        }
    }
}
