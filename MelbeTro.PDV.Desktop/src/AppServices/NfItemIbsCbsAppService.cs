/*
 * Saves the IBS/CBS tax figures of one invoice item. Values read from a dynamic object go
 * positionally into a new NfItemIbsCbs entity, which a repository over a new BancoDados then
 * inserts.
 */
using MelbeTro.Data.Local;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Data.Local.Repositorios;
using MelbeTro.Domain.DTO;

namespace MelbeTro.PDV.Desktop.AppServices
{
    public class NfItemIbsCbsAppService
    {
        /// <summary>
        /// Members of dadosItemIbsCbs are bound at run time, so a misspelled or absent member fails
        /// only when this method runs.
        /// </summary>
        public bool Incluir(dynamic dadosItemIbsCbs, int codigoItem)
        {
            RepositorioBase<NfItemIbsCbs> repositorioNfItemIbsCbs = new RepositorioBase<NfItemIbsCbs>(new BancoDados());

            // Arguments are positional, and each
            // null leaves that slot unset.
            NfItemIbsCbs nfItemIbsCbs = new NfItemIbsCbs(
                codigoItem,
                dadosItemIbsCbs.cst_codigo,
                dadosItemIbsCbs.cct_codigo,
                dadosItemIbsCbs.nic_valorbcibscbs,
                dadosItemIbsCbs.nic_aliqibsuf,
                null,
                null,
                null,
                dadosItemIbsCbs.nic_percreducibsuf,
                dadosItemIbsCbs.nic_aliqefetibsuf,
                dadosItemIbsCbs.nic_valoribsuf,
                dadosItemIbsCbs.nic_aliqibsmun,
                null,
                null,
                null,
                dadosItemIbsCbs.nic_percreducibsmun,
                dadosItemIbsCbs.nic_aliqefetibsmun,
                dadosItemIbsCbs.nic_valoribsmun,
                dadosItemIbsCbs.nic_aliqcbs,
                null,
                null,
                null,
                dadosItemIbsCbs.nic_percreduccbs,
                dadosItemIbsCbs.nic_aliqefetcbs,
                dadosItemIbsCbs.nic_valorcbs
            );

            // The entity is saved under codigoItem; nothing here checks that the item exists.
            repositorioNfItemIbsCbs.Incluir(nfItemIbsCbs);

            // Returns true whenever the insert call completes, since an exception from it would
            // leave the method before this line.
            return true;
        }
    }
}
