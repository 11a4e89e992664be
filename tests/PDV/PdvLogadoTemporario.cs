using MelbeTro.Data.Local;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Data.Local.Repositorios;
using MelbeTro.PDV.Desktop;
using MelbeTro.PDV.Desktop.DTO;
using MelbeTro.Tests.DataLocal;

namespace MelbeTro.Tests.PDV
{
    /// <summary>
    /// A temporary local database holding this PDV, with the operator MARIA (code 7) logged in.
    /// </summary>
    public abstract class PdvLogadoTemporario : BancoDadosLocalTemporario
    {
        protected PdvLogadoTemporario(Pdv pdv)
        {
            new RepositorioBase<Pdv>(new BancoDados()).Incluir(pdv);
            Program.DadosLogin = new RetornoLogin { codigo = 7, nome = "MARIA" };
        }

        public override void Dispose()
        {
            Program.DadosLogin = null;
            base.Dispose();
        }
    }
}
