using MelbeTro.Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Compartilhado.InformacoesIbsCbs;
using MelbeTro.Domain.Enuns;

namespace MelbeTro.Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Compartilhado
{
    /// <summary>
    /// IBS e CBS do item (grupo UB, reforma tributária).
    /// </summary>
    public class IBSCBS
    {
        public CSTIBSCBS CST { get; set; }

        public string cClassTrib { get; set; }

        public gIBSCBS gIBSCBS { get; set; }
    }
}
