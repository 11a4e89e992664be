/*
 * Attachment entity derived from MongoEntityBase that holds a file name, a type and the raw
 * content bytes, all public and unvalidated.
 */
#region Usings


#endregion

namespace MelbeTro.Domain.Entities
{
    public class AnexoChamado : MongoEntityBase
    {
        #region Propriedades

            public string nomeArquivo { get; set; }
            public string tipoArquivo { get; set; }
            public byte[] conteudoArquivo { get; set; }

        #endregion

        public AnexoChamado() { }
    }
}
