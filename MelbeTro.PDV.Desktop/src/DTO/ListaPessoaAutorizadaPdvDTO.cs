/*
 * Extends the PessoaAutorizada entity with one extra string, grp_descricao, that starts null.
 */
using MelbeTro.Data.Local.Entidades;

namespace MelbeTro.PDV.Desktop.DTO
{
    public class ListaPessoaAutorizadaPdvDTO : PessoaAutorizada
    {
        public string grp_descricao { get; set; }
    }
}
