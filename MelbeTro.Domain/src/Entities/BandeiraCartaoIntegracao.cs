/*
 * Stores bci_codigoretbandeira for a card brand (bnd_id) and an IntegracaoPagamentos type, using
 * explicit backing fields and no validation. The only constructor is protected, so code outside
 * the class hierarchy cannot create instances with new.
 */
using MelbeTro.Domain.Enuns;

namespace MelbeTro.Domain.Entities
{
    public class BandeiraCartaoIntegracao : EntidadeSincro
    {

        #region [Propriedades]

        private long _bci_id;
        public long bci_id
        {
            get { return _bci_id; }
            set { _bci_id = value; }
        }
        private int _bnd_id;
        public int bnd_id
        {
            get { return _bnd_id; }
            set { _bnd_id = value; }
        }
        private IntegracaoPagamentos _bci_tipointegracao;
        public IntegracaoPagamentos bci_tipointegracao
        {
            get { return _bci_tipointegracao; }
            set { _bci_tipointegracao = value; }
        }
        /// <summary>
        /// A string, so codes with letters or leading zeros keep their exact form.
        /// </summary>
        private string _bci_codigoretbandeira;
        public string bci_codigoretbandeira
        {
            get { return _bci_codigoretbandeira; }
            set { _bci_codigoretbandeira = value; }
        }
        public virtual BandeiraCartao BandeiraCartao { get; set; }

        #endregion

        #region [Construtores]

        protected BandeiraCartaoIntegracao()
        {

        }

        #endregion
    }
}
