/*
 * Card-brand entity whose id, name, logo, bnd_tbandnfe code and active flag are plain properties
 * over explicit private fields. It links to per-company and per-integration records. The only
 * constructor is protected, so code outside the class hierarchy cannot create instances with new.
 * Nothing here validates the values.
 */
using System.Collections.Generic;

namespace MelbeTro.Domain.Entities
{
    public class BandeiraCartao : EntidadeSincro
    {

        #region [Propriedades]
        private int _bnd_id;
        public int bnd_id
        {
            get { return _bnd_id; }
            set { _bnd_id = value; }
        }
        private string _bnd_nome;
        public string bnd_nome
        {
            get { return _bnd_nome; }
            set { _bnd_nome = value; }
        }
        private byte[] _bnd_logo;
        public byte[] bnd_logo
        {
            get { return _bnd_logo; }
            set { _bnd_logo = value; }
        }
        /// <summary>
        /// An int kept separately from bnd_id; nothing in this class converts between the two.
        /// </summary>
        private int _bnd_tbandnfe;
        public int bnd_tbandnfe
        {
            get { return _bnd_tbandnfe; }
            set { _bnd_tbandnfe = value; }
        }
        private bool _bnd_ativo;
        public bool bnd_ativo
        {
            get { return _bnd_ativo; }
            set { _bnd_ativo = value; }
        }

        public virtual ICollection<BandeiraCartaoEmpresa> BandeirasCartaoEmpresa { get; set; }
        public virtual ICollection<BandeiraCartaoIntegracao> BandeiraCartaoIntegracao { get; set; }
        #endregion

        #region [Construtores]

        protected BandeiraCartao()
        {

        }

        #endregion
    }
}
