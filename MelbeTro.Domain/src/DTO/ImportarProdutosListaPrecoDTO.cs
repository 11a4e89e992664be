/*
 * Request shape that names a source and a destination list by required Int64 ids. The nullable
 * filters are null when not given, and filtroAdicional is free text.
 */
using System;

namespace MelbeTro.Domain.DTO
{
    public class ImportarProdutosListaPrecoDTO
    {
        public Int64 listaPrecoOrigemId { get; set; }
        public Int64 listaPrecoDestinoId { get; set; }
        public Int64? marcaId { get; set; }
        public Int64? grupoId { get; set; }
        public Int64? subGrupoId { get; set; }
        public string filtroAdicional { get; set; }
    }
}
