/*
 * Generic page result restricted to reference types. total is set separately, and nothing ties it
 * to the number of items in dados.
 */
using System.Collections.Generic;

namespace MelbeTro.PDV.Desktop.DTO {
    public class RetornoPaginacao<T> where T : class {
        public IEnumerable<T> dados { get; set; }
        public int total { get; set; }
    }
}
