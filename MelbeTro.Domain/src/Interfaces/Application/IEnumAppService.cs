/*
 * Declares enum lookups by name. They return non-generic IList results, a generic object list with
 * an optional filter, or a type string.
 */
using System.Collections;
using System.Collections.Generic;
using MelbeTro.Domain.Enuns;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IEnumAppService
    {
        IList ListaEnum(string nome);
        IList ListaDataAnnotations(TypeFilters type);
        IList<object> ListaEnumNewSelect(string nome, string filtro = null);
        string RetornaTipoEnum(string nome);
    }
}
