/*
 * Attribute that carries a display name and an optional field name, which defaults to an empty
 * string.
 */
using System;

namespace MelbeTro.Domain.Dataannotations
{
    public class DtoAttribute : Attribute
    {
        public string displayName { get;  }
        public string fieldName { get;  }

        public DtoAttribute(string displayName, string fieldName = "")
        {
            this.displayName = displayName;
            this.fieldName = fieldName;
        }
    }
}
