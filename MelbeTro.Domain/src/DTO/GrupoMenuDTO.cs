/*
 * Describes a menu tree. A GrupoMenuDTO holds display fields, access and open flags, and an
 * ordemMenu position. Its subMenu lists ItemMenuDTO entries, and each of those holds its own
 * subMenu of further items to any depth. Both constructors start subMenu as an empty list.
 */
using System.Collections.Generic;

namespace MelbeTro.Domain.DTO
{
    public class GrupoMenuDTO
    {
        public GrupoMenuDTO()
        {
            subMenu = new List<ItemMenuDTO>();
        }

        public string titulo { get; set; }
        public string pagina { get; set; }
        public string classe { get; set; }
        public string classeAberta { get; set; }
        public string icone { get; set; }
        public bool acessoMenu { get; set; }
        public bool abrirMenu { get; set; }
        public int ordemMenu { get; set; }
        public List<ItemMenuDTO> subMenu { get; set; }
    }


    public class ItemMenuDTO
    {
        public ItemMenuDTO()
        {
            subMenu = new List<ItemMenuDTO>();
        }


        public int itm_id { get; set; }
        public int pgn_id { get; set; }
        public string titulo { get; set; }
        public string pagina { get; set; }
        public string classe { get; set; }
        public string classeAberta { get; set; }
        public string icone { get; set; }
        public string itemSelecionado { get; set; }


        public bool abrirSubMenu { get; set; }
        /// <summary>
        /// This list refers to the same type, so code that walks the menu must recurse; an empty
        /// list marks a leaf.
        /// </summary>
        public List<ItemMenuDTO> subMenu { get; set; }
    }
}
