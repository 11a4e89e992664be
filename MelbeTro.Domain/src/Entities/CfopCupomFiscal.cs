/*
 * Stores a combination of CST, CFOP, establishment type, NCM and an outside-the-premises sale flag
 * for fiscal receipts. Unlike the entities around it, it carries no DataContract attributes.
 */
using MelbeTro.Helpers;
using MelbeTro.Domain.Enuns;

namespace MelbeTro.Domain.Entities
{
    public class CfopCupomFiscal : EntidadeSincro
    {
        public int ccf_id { get; set; }
        public string ccf_cst { get; private set; }
        public string ccf_cfop { get; private set; }
        /// <summary>
        /// Holds the enum as its underlying integer, so the property is an int while the
        /// constructor and setter take a TipoContribuinte.
        /// </summary>
        public int ccf_tipoestabelecimento { get; private set; }
        public string ccf_ncm { get; private set; }
        public bool ccf_vendaforaestabelecimento { get; private set; }

        protected CfopCupomFiscal() { }

        public CfopCupomFiscal(string cst, string cfop, TipoContribuinte tipoEstabelecimento, string ncm, bool vendaForaEstabelecimento)
        {

            Set_CcfCst(cst);
            Set_CcfCfop(cfop);
            Set_CcfTipoEstabelecimento(tipoEstabelecimento);
            Set_CcfNcm(ncm);
            Set_CcfVendaForaEstabelecimento(vendaForaEstabelecimento);
        }

        public void Set_CcfCst(string cst)
        {
            Guard.ParaNullOuEmBranco(cst, "O CST deve ser informado!");
            ccf_cst = cst;
        }

        public void Set_CcfCfop(string cfop)
        {
            Guard.ParaNullOuEmBranco(cfop, "O CFOP deve ser informado");
            ccf_cfop = cfop;
        }

        public void Set_CcfTipoEstabelecimento(TipoContribuinte tipoEstabelecimento)
        {
            // The cast keeps the enum's numeric value, so reading it back as TipoContribuinte
            // needs the reverse cast.
            ccf_tipoestabelecimento = (int)tipoEstabelecimento;
        }

        public void Set_CcfNcm(string ncm)
        {
            // Unlike CST and CFOP, the NCM gets no guard, so null or empty is stored as given.
            ccf_ncm = ncm;
        }

        public void Set_CcfVendaForaEstabelecimento(bool vendaForaEstabelecimento)
        {
            ccf_vendaforaestabelecimento = vendaForaEstabelecimento;
        }
    }
}
