using MelbeTro.Helpers;

namespace MelbeTro.Domain.Entities
{
    /// <summary>
    /// Every FCP value is nullable, and null means the field does not apply to the item.
    /// </summary>
    public class NfItemFcp
    {
        /// <summary>
        /// The item id has a public setter, so it can bypass the guard in SetNfi_Id.
        /// </summary>
        public long nfi_id { get; set; }
        public decimal? nif_vbcfcp {  get; private set; }
        public decimal? nif_pfcp { get; private set; }
        public decimal? nif_vfcp { get; private set; }
        public decimal? nif_vbcfcpst { get; private set; }
        public decimal? nif_vfcpst { get; private set; }
        public decimal? nif_vbcfcpret { get; private set; }
        public decimal? nif_pfcpret { get; private set; }
        public decimal? nif_vfcpret { get; private set; }

        #region Relacionamentos

        public virtual NotaFiscalItem NotaFiscalItem { get; set; }

        #endregion

        /// <summary>
        /// Construtor protegido para o Entity Framework
        /// </summary>
        protected NfItemFcp()
        {
        }

        /// <summary>
        /// Cria uma nova instancia do Item da Nota Fiscal FCP
        /// </summary>
        /// <param name="idNotaFiscalItem"></param>
        /// <param name="baseCalculoFCP"></param>
        /// <param name="percentualAliquotaFCP"></param>
        /// <param name="valorFCP"></param>
        /// <param name="baseCalculoFCPST"></param>
        /// <param name="valorFCPST"></param>
        /// <param name="baseCalculoFCPRetidoAnteriormente"></param>
        /// <param name="percentualAliquotaFCPRetidoAnteriormente"></param>
        /// <param name="valorFCPRetidoAnteriormente"></param>
        public NfItemFcp(
            long idNotaFiscalItem,
            decimal? baseCalculoFCP,
            decimal? percentualAliquotaFCP,
            decimal? valorFCP,
            decimal? baseCalculoFCPST,
            decimal? valorFCPST,
            decimal? baseCalculoFCPRetidoAnteriormente,
            decimal? percentualAliquotaFCPRetidoAnteriormente,
            decimal? valorFCPRetidoAnteriormente
        )
        {
            // The item id is the only value that is guarded; all FCP values are stored as given.
            this.SetNfi_Id(idNotaFiscalItem);
            this.SetNif_vBCFCP(baseCalculoFCP);
            this.SetNif_pFCP(percentualAliquotaFCP);
            this.SetNif_vFCP(valorFCP);
            this.SetNif_vbcfcpst(baseCalculoFCPST);
            this.SetNif_vfcpst(valorFCPST);
            this.SetNif_vBCFCPSTRet(baseCalculoFCPRetidoAnteriormente);
            this.SetNif_pFCPRet(percentualAliquotaFCPRetidoAnteriormente);
            this.SetNif_vFCPRet(valorFCPRetidoAnteriormente);
        }

        /// <summary>
        /// Private, so the ST FCP values can only be set through the constructor.
        /// </summary>
        private void SetNif_vfcpst(decimal? valorFCPST)
        {
            this.nif_vfcpst = valorFCPST;
        }

        private void SetNif_vbcfcpst(decimal? baseCalculoFCPST)
        {
            this.nif_vbcfcpst = baseCalculoFCPST;
        }
        
        /// <summary>
        /// Valor do FCP da ST retido anteriormente
        /// </summary>
        /// <param name="valorFCPRetidoAnteriormente"></param>
        public void SetNif_vFCPRet(decimal? valorFCPRetidoAnteriormente)
        {
            this.nif_vfcpret = valorFCPRetidoAnteriormente;
        }

        /// <summary>
        /// Percentual do FCP retido anteriormente
        /// </summary>
        /// <param name="percentualAliquotaFCPRetidoAnteriormente"></param>
        public void SetNif_pFCPRet(decimal? percentualAliquotaFCPRetidoAnteriormente)
        {
            this.nif_pfcpret = percentualAliquotaFCPRetidoAnteriormente;
        }

        /// <summary>
        /// Base de Calculo do FCP retido anteriormente
        /// </summary>
        /// <param name="baseCalculoFCPRetidoAnteriormente"></param>
        public void SetNif_vBCFCPSTRet(decimal? baseCalculoFCPRetidoAnteriormente)
        {
            this.nif_vbcfcpret = baseCalculoFCPRetidoAnteriormente;
        }

        /// <summary>
        /// Valor do Fundo de Combate a Pobreza
        /// </summary>
        /// <param name="valorFCP"></param>
        public void SetNif_vFCP(decimal? valorFCP)
        {
            this.nif_vfcp = valorFCP;
        }

        /// <summary>
        /// Percentual do Fundo de Combate a Pobreza
        /// </summary>
        /// <param name="percentualAliquotaFCP"></param>
        public void SetNif_pFCP(decimal? percentualAliquotaFCP)
        {
            this.nif_pfcp = percentualAliquotaFCP;
        }

        /// <summary>
        /// Base de Calculo do Fundo de Combate a Pobreza
        /// </summary>
        /// <param name="baseCalculoFCP"></param>
        public void SetNif_vBCFCP(decimal? baseCalculoFCP)
        {
            this.nif_vbcfcp = baseCalculoFCP;
        }

        /// <summary>
        /// Id da Nota Fiscal Item
        /// </summary>
        /// <param name="idNotaFiscalItem"></param>
        public void SetNfi_Id(long idNotaFiscalItem)
        {
            Guard.ParaIdValido(idNotaFiscalItem, "O código do item da nota fiscal não foi informado!");
            nfi_id = idNotaFiscalItem;
        }
    }
}
