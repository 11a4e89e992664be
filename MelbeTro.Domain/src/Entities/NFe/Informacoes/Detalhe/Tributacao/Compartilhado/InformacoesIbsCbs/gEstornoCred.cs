/*
 * Two amounts that apply ValorHelper.Arredondar with 2 only in the getter, unlike the neighbouring
 * classes.
 */
namespace MelbeTro.Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Compartilhado.InformacoesIbsCbs
{
    using MelbeTro.Helpers;

    public class gEstornoCred
    {
        private decimal _vIBSEstCred;
        private decimal _vCBSEstCred;

        public decimal vIBSEstCred
        {
            get { return ValorHelper.Arredondar(this._vIBSEstCred, 2); }
            // Stored exactly as given, so the backing field may hold a value that the getter
            // returns differently.
            set { this._vIBSEstCred = value; }
        }

        public decimal vCBSEstCred
        {
            get { return ValorHelper.Arredondar(this._vCBSEstCred, 2); }
            set { this._vCBSEstCred = value ; }
        }
    }
}
