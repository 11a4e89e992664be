/*
 * Stores an NfItemIcmsSimples row for an item code, using the orm_id of the Produto found by the
 * caller's pro_id.
 */
using MelbeTro.Data.Local;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Data.Local.Repositorios;
using System;


namespace MelbeTro.PDV.Desktop.AppServices
{
    public class NfItemIcmsSimplesAppService
    {
        public bool Incluir(dynamic dadosItemIcms, int codigoItem)
        {
            var nfItemRepositorio = new RepositorioBase<NfItemIcmsSimples>(new BancoDados());
            var ProdutoRepositorio = new RepositorioBase<Produto>(new BancoDados());
            // Because dadosItemIcms is dynamic, pro_id and nis_csosn are resolved only at run
            // time, so a missing member throws here.
            NfItemIcmsSimples nfItensIcmsSimples = new NfItemIcmsSimples (codigoItem,Convert.ToInt32(ProdutoRepositorio.BuscarPorId(dadosItemIcms.pro_id).orm_id), (string) dadosItemIcms.nis_csosn);
                
            nfItemRepositorio.Incluir(nfItensIcmsSimples);

            // Reached only if the insert didn't throw, so failures arrive as exceptions rather
            // than false.
            return true;
        }
    } 
}
