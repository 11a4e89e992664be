/*
 * Mirrors the group permission classes for a single user within a company. PermissaoUsuario
 * derives from MongoEntityBase and keeps the user and company ids, a name and the permissions as
 * one string. The companion classes form a tree of API controllers with methods flagged for
 * access, and of system routes with an access flag and per-element flags.
 */
using System.Collections.Generic;

namespace MelbeTro.Domain.Entities
{
    public class PermissaoUsuario : MongoEntityBase
    {
        public long usu_id { get; set; }
        public int emp_id { get; set; }
        public string pru_nome { get; set; }
        public string pru_permissoes { get; set; }
    }

    public class PermissoesUsuario
    {
        public List<PermissoesUsuarioApi> api { get; set; }
        public List<PermissoesUsuarioSistema> sistema { get; set; }
    }

    public class PermissoesUsuarioApi
    {
        public string controller { get; set; }
        public List<MetodosPermissaoUsuarioApi> metodos { get; set; }
    }
    public class MetodosPermissaoUsuarioApi
    {
        public string nome { get; set; }
        public bool acesso { get; set; }
    }

    public class PermissoesUsuarioSistema
    {
        public string rota { get; set; }
        public bool acesso { get; set; }
        public List<ElementosPermissaoUsuarioSistema> elementos { get; set; }
    }
    public class ElementosPermissaoUsuarioSistema
    {
        public string metodo { get; set; }
        public bool acesso { get; set; }
    }
}
