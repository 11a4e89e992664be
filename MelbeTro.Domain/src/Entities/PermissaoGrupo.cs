/*
 * Describes access permissions for a user group within a company. PermissaoGrupo derives from
 * MongoEntityBase and keeps the company and group ids, a name and the permissions as a single
 * string. The other classes form a plain tree. For each API controller they hold named methods
 * with an access flag. For each system route they hold an access flag and elements, each with its
 * own flag.
 */
using System.Collections.Generic;

namespace MelbeTro.Domain.Entities
{
    public class PermissaoGrupo : MongoEntityBase
    {
        public int emp_id { get; set; }
        public long gru_id { get; set; }
        public string prg_nome { get; set; }
        public string prg_permissoes { get; set; }
    }

    public class PermissoesGrupo
    {
        public List<PermissoesGrupoApi> api { get; set; }
        public List<PermissoesGrupoSistema> sistema { get; set; }
    }

    public class PermissoesGrupoApi
    {
        public string controller { get; set; }
        public List<MetodosPermissaoGrupoApi> metodos { get; set; }
    }
    public class MetodosPermissaoGrupoApi
    {
        public string nome { get; set; }
        public bool acesso { get; set; }
    }

    public class PermissoesGrupoSistema
    {
        public string rota { get; set; }
        public bool acesso { get; set; }
        public List<ElementosPermissaoGrupoSistema> elementos { get; set; }
    }
    public class ElementosPermissaoGrupoSistema
    {
        public string metodo { get; set; }
        public bool acesso { get; set; }
    }
}
