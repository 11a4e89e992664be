/*
 * Extends the ListaPreco entity with its ListaPrecoItem rows; the constructor starts
 * listaPrecoItem as an empty list so callers can add items without a null check.
 */
using System.Collections.Generic;
using MelbeTro.Data.Local.Entidades;

namespace MelbeTro.PDV.Desktop.DTO
{
    public class ListaPrecoDTO : ListaPreco
    {
        public List<ListaPrecoItem> listaPrecoItem { get; set; }

        public ListaPrecoDTO()
        {
            listaPrecoItem = new List<ListaPrecoItem>();
        }
    }
}
