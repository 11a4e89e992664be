/*
 * Carries the inputs of one price adjustment: the target listaPrecoId, an int update type, an
 * amount and three optional id filters plus a free-text filter. It only holds values; nothing here
 * validates or applies them.
 */
using System;

namespace MelbeTro.Domain.DTO
{
    public class AtualizacaoPrecoDTO
    {
        public long listaPrecoId { get; set; }
        public int tipoAtualizacaoPreco { get; set; }
        public decimal reajustarValor { get; set; }
        /// <summary>
        /// marcaId, grupoId and subGrupoId may each be null independently of the others; nothing in
        /// this class requires any of them to be set or ties one to another.
        /// </summary>
        public Nullable<long> marcaId { get; set; }
        public Nullable<long> grupoId { get; set; }
        public Nullable<long> subGrupoId { get; set; }
        public string filtroAdicional { get; set; }
    }
}
