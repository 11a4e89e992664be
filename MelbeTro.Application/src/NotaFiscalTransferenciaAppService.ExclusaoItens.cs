/*
 * Deletes every item of one transfer invoice together with its COFINS, PIS, ICMS, ICMS Simples and
 * ISSQN rows. All repositories are built on the same this._contexto. For each item, the tax rows
 * matching its nfi_id are deleted and saved one tax type at a time, and then the item is marked
 * for deletion. The items are saved together once, after the loop.
 */
namespace MelbeTro.Application
{
    using MelbeTro.Data.Context;
    using MelbeTro.Data.Repositories;
    using MelbeTro.Domain.Entities;
    using MelbeTro.Domain.Interfaces.Application;
    using System;

    public partial class NotaFiscalTransferenciaAppService : INotaFiscalTransferenciaAppService
    {

        /// <summary>
        /// ntfId selects the items by ntf_id; when no item matches, the loop is skipped and only
        /// the final Salvar runs.
        /// </summary>
        private void DeletarItensNotaFiscalTransferencia(long ntfId)
        {
            try
            {
                NotaFiscalItemRepository repositoryItemNF = new NotaFiscalItemRepository(this._contexto);
                var itensNF = repositoryItemNF.Consultar(i => i.ntf_id == ntfId);

                var cofinsRepository = new NfItemCofinsRepository(this._contexto);
                var pisRepository = new NfItemPisRepository(this._contexto);
                var icmsRepository = new NfItemIcmsRepository(this._contexto);
                var issqnRepository = new NfItemIssqnRepository(this._contexto);
                var icmsSimplesRepository = new NfItemIcmsSimplesRepository(this._contexto);

                // Each item's tax rows are removed and saved before the item itself, so no tax row
                // is left pointing at a deleted item's nfi_id.
                foreach (var itemNF in itensNF)
                {
                    foreach(var cofins in cofinsRepository.Consultar(ic => ic.nfi_id == itemNF.nfi_id))
                    {
                        cofinsRepository.Deletar(cofins);
                    }
                    cofinsRepository.Salvar();

                    foreach (var pis in pisRepository.Consultar(ip => ip.nfi_id == itemNF.nfi_id))
                    {
                        pisRepository.Deletar(pis);
                    }
                    pisRepository.Salvar();

                    foreach (var icms in icmsRepository.Consultar(icm => icm.nfi_id == itemNF.nfi_id))
                    {
                        icmsRepository.Deletar(icms);
                    }
                    icmsRepository.Salvar();

                    foreach (var icmsSimples in icmsSimplesRepository.Consultar(ics => ics.nfi_id == itemNF.nfi_id))
                    {
                        icmsSimplesRepository.Deletar(icmsSimples);
                    }
                    icmsSimplesRepository.Salvar();

                    foreach (var issqn in issqnRepository.Consultar(iss => iss.nfi_id == itemNF.nfi_id))
                    {
                        issqnRepository.Deletar(issqn);
                    }
                    issqnRepository.Salvar();

                    // The item is only marked here; it is persisted by the single Salvar after the
                    // loop.
                    repositoryItemNF.Deletar(itemNF);
                }

                repositoryItemNF.Salvar();
            }
            catch (Exception fx)
            {
                // Any exception from querying, deleting or saving is passed on to the caller.
                throw fx;
            }
        }
    }
}
