/*
 * Name and value strings, both null until set.
 */
namespace MelbeTro.Domain.Entities.Cobranca.Enderecador.Pix
{
    public class InfoAdicional
    {
        public string Nome { get; set; }
        public string Valor { get; set; }
    }
}
