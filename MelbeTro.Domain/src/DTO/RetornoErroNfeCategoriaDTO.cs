/*
 * Groups RetornoErroNfeDTO entries under a categoria name and an ordemCategoria int; the
 * constructor starts listaErroNfe empty, and nothing here sorts by ordemCategoria.
 */
using System.Collections.Generic;

namespace MelbeTro.Domain.DTO
{
    public class RetornoErroNfeCategoriaDTO        
    {
        public string categoria { get; set; }
        public int ordemCategoria { get; set; }
        public List<RetornoErroNfeDTO> listaErroNfe { get; set; }

        public RetornoErroNfeCategoriaDTO()
        {
            listaErroNfe = new List<RetornoErroNfeDTO>();
        }
    }
}
