/*
 * Names a group of modules, gives it an icon, and links it to its GrupoMenu entries. The name goes
 * through Guard.ParaNullOuEmBranco in SetGmo_Nome, whether it is set in the constructor or later.
 * The icon is stored as given and may be null.
 */
using MelbeTro.Helpers;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    [DataContract(IsReference = true)]
    public class GrupoModulo
    {
        [DataMember]
        public int gmo_id { get; set; }

        [DataMember]
        public string gmo_nome { get; private set; }

        [DataMember]
        public string gmo_icone { get; private set; }

        
        public virtual ICollection<GrupoMenu> GrupoMenus { get; set; }

        protected GrupoModulo()
        {
        }

        public GrupoModulo(string nome, string icone)
        {
            SetGmo_Nome(nome);
            SetGmo_Icone(icone);
        }

        
        public void SetGmo_Nome(string nome)
        {
            Guard.ParaNullOuEmBranco(nome, "O nome do Grupo Módulo é obrigatório!");
            this.gmo_nome = nome;
        }

        public void SetGmo_Icone(string icone) => this.gmo_icone = icone;
    }
}
