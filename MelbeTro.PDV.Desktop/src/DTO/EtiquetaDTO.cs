/*
 * Label print request: product rows plus template and printer codes, extra text, installment count
 * and two flags.
 */
using System.Collections.Generic;

namespace MelbeTro.PDV.Desktop.DTO
{
    public class EtiquetaDTO
    {
        /// <summary>
        /// Not created here, so dadosProduto is null until a caller assigns a list.
        /// </summary>
        public List<EtiquetaDadosProdutoDTO> dadosProduto { get; set; }
        public int codigoModeloEtiqueta { get; set; }
        public int codigoImpressora { get; set; }
        public string informacaoAdicional { get; set; }
        public int quantidadeParcelas { get; set; }
        public bool possuiEntrada { get; set; }
        public bool impressoraCompartilhada { get; set; }
    }
}
