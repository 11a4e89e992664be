using MelbeTro.Data.Local.Entidades;
using MelbeTro.Data.Local.Repositorios;

namespace MelbeTro.PDV.Desktop.AppServices
{
    /// <summary>
    /// Each instance opens its own local database connection through the repository, so instances
    /// are not meant to share state.
    /// </summary>
    public class DefinicaoBoletoAppService
    {
        private RepositorioBase<DefinicaoBoleto> _repositorioDefinicaoBoleto = new RepositorioBase<DefinicaoBoleto>(new Data.Local.BancoDados());

        /// <summary>
        /// Verifica se a forma de pagamento possui uma definição de boleto
        /// </summary>
        /// <param name="codigoFormaPagamento">Código da forma de pagamento</param>
        public bool VerificarDefinicaoBoleto(long codigoFormaPagamento)
        {
            // True when any boleto definition exists for the payment method; a payment method with
            // several definitions still counts once.
            if(_repositorioDefinicaoBoleto.Buscar(db => db.fpg_id == codigoFormaPagamento) != null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Edita nosso número final
        /// </summary>
        /// <param name="codigoDefinicao">Código</param>
        /// <param name="nossoNumeroEditado">Nosso número</param>
        public DefinicaoBoleto EditarNossoNumero(long codigoDefinicao, string nossoNumeroEditado)
        {
            // If no definition has this id, the lookup result is used directly on the next line
            // without a null check.
            var definicaoBoleto = _repositorioDefinicaoBoleto.Buscar(dbl => dbl.dbl_id == codigoDefinicao);
            // Only the final "nosso número" changes; every other field of the definition is saved
            // back unchanged.
            definicaoBoleto.dbl_nossonumerofinal = nossoNumeroEditado;
            _repositorioDefinicaoBoleto.Editar(definicaoBoleto);
            return definicaoBoleto;
        }
    }
}
