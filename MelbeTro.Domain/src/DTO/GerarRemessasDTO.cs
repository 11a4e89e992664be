/*
 * Bundles header values with an untyped Boletos list, which the constructor starts empty.
 */
using System;
using System.Collections.Generic;

namespace MelbeTro.Domain.DTO
{
    public class GerarRemessasDTO
    {
        public string idBanco { get; set; }
        public string convenio { get; set; }
        public int numeroArquivoRemessa { get; set; }
        public DateTime dataDocumento { get; set; }
        /// <summary>
        /// A plain field. Nothing here sums Boletos into it, so whoever fills the object must keep
        /// both in step.
        /// </summary>
        public decimal valorTotalBoletos { get; set; }
        public string nomeArquivo { get; set; }
        public string extensaoArquivo { get; set; }
        public int padraoRemessa { get; set; }
        public string codigoCedente { get; set; }
        public Int64 codigoBoleto { get; set; }
        public Int64 codigoParcela { get; set; }
        public string contaCorrente { get; set; }
        /// <summary>
        /// List&lt;object&gt; accepts any element, so readers must cast each one back, and a wrong
        /// type fails only at run time.
        /// </summary>
        public List<object> Boletos { get; set; }

        public GerarRemessasDTO()
        {
            Boletos = new List<object>();
        }
    }
}
