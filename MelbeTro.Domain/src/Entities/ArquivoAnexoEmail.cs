/*
 * Plain holder for an email attachment's name, type and bytes, with no validation.
 */
namespace MelbeTro.Domain.Entities
{
    public class ArquivoAnexoEmail
    {
        #region [PROPRIEDADES]

        public string Nome { get; set; }
        public string Tipo { get; set; }
        public byte[] Conteudo { get; set; } 

        #endregion
    }
}
