using MelbeTro.Domain.Entities.NFe;

namespace MelbeTro.Domain.Services.NFe
{
    public static class ExtNfeProc
    {
        /// <summary>
        /// Lê o nfeProc (NF-e com o protocolo) do seu XML. O objeto informado é só o que o chamador
        /// tem à mão; o retorno é o lido.
        /// </summary>
        public static nfeProc CarregarDeXmlString(this nfeProc nfeProc, string xmlString)
        {
            return FuncoesXml.XmlStringParaClasse<nfeProc>(xmlString);
        }
    }
}
