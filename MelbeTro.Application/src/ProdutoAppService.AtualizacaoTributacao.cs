/*
 * Applies a tax-classification update, passed as a dynamic object, to one product and its related
 * ICMS and MVA records. The product is loaded by pro_id, its own fields are changed and committed
 * first, and the ICMS and MVA steps run afterwards. When icm_id has a value, the ICMS group is
 * linked to the product for loc_id, and an origin/destination ICMS entry is created or updated.
 * When ncm_id is set and mva_percmva is positive, an MVA entry is added for that NCM unless one
 * already exists.
 */
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.DTO.API;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Helpers;
using System;
using System.Dynamic;
using MelbeTro.Domain.DTO;
using System.Data.Common;
using System.Data.SqlClient;
using Newtonsoft.Json;
using TributacaoIcms = MelbeTro.Domain.DTO.API.TributacaoIcms;
using IcmsUfProduto = MelbeTro.Domain.DTO.API.IcmsUfProduto;

namespace MelbeTro.Application

{
    public partial class ProdutoAppService : EntidadeDownloadAppService, IProdutoAppService
    {
        
        public void AtualizarTributacaoProduto(dynamic tributacaoProduto)
        {
            var repository = new ProdutoRepository(new MelbeTroContext());
            var produto = repository.BuscarPorId((long)tributacaoProduto.pro_id);
            // Each field is applied only when its value, read as a string, is non-empty, so an
            // absent or empty value leaves the product's current value unchanged.
            if (!String.IsNullOrEmpty((string)tributacaoProduto.ncm_id))
            {
                produto.SetNcm_Id((long?)tributacaoProduto.ncm_id);
            }

            if (!String.IsNullOrEmpty((string)tributacaoProduto.pro_descricao))
            {
                produto.SetPro_Descricao((string)tributacaoProduto.pro_descricao);
            }

            if (!String.IsNullOrEmpty((string)tributacaoProduto.orm_id))
            {
                produto.SetOrm_Id((string)tributacaoProduto.orm_id);
            }

            if (!String.IsNullOrEmpty((string)tributacaoProduto.ump_id))
            {
                produto.SetUmp_Id((string)tributacaoProduto.ump_id);
            }

            if (!String.IsNullOrEmpty((string)tributacaoProduto.pis_id))
            {
                produto.SetPis_Id((long?)tributacaoProduto.pis_id);
            }

            // The product is saved and committed before any ICMS or MVA work, so its changes stay
            // stored even if a later step fails.
            repository.Editar(produto);
            repository.Commit();

            // A null icm_id skips the whole ICMS block, including the reads of loc_id, cst_id,
            // cso_id and the iod_ fields.
            if (((long?)tributacaoProduto.icm_id).HasValue)
            {
                var icmsUfProdutoAppService = new IcmsUfProdutoAppService(null);
                var icmsProduto = new TributacaoIcms();
                icmsProduto.icm_id = (long)tributacaoProduto.icm_id;
                var icmsUfProduto = new IcmsUfProduto();
                icmsUfProduto.icm_id = icmsProduto;
                icmsUfProduto.loc_id = (int)tributacaoProduto.loc_id;
                icmsUfProdutoAppService.Incluir((long)tributacaoProduto.pro_id, icmsUfProduto);

                dynamic icmsOrigemDestinoObj = new ExpandoObject();
                icmsOrigemDestinoObj.cst_id = (string)tributacaoProduto.cst_id;
                icmsOrigemDestinoObj.cso_id = (string)tributacaoProduto.cso_id;
                icmsOrigemDestinoObj.iod_uforigem = (string)tributacaoProduto.iod_uforigem;
                icmsOrigemDestinoObj.iod_ufdestino = (string)tributacaoProduto.iod_ufdestino;
                // Missing percentages are stored as 0 rather than null, e.g. an absent
                // iod_percicms becomes 0.
                icmsOrigemDestinoObj.iod_percicms = tributacaoProduto.iod_percicms == null ? 0 : (decimal?)tributacaoProduto.iod_percicms;
                icmsOrigemDestinoObj.iod_percicmsreducaobc = tributacaoProduto.iod_percicmsreducaobc == null ? 0 : (decimal?)tributacaoProduto.iod_percicmsreducaobc;
                icmsOrigemDestinoObj.iod_percdiferimentoicms = tributacaoProduto.iod_percdiferimentoicms == null ? 0 : (decimal?)tributacaoProduto.iod_percdiferimentoicms;
                icmsOrigemDestinoObj.iod_observacao = (string)tributacaoProduto.iod_observacao;
                var tributacaoIcmsOrigemDestino = new IcmsOrigemDestinoAppService(null);
                // The existing entry is looked up by the ICMS group together with the origin and
                // destination states, so each state pair gets its own entry.
                var icmsOrigemDestino = tributacaoIcmsOrigemDestino.RetornaICMSOrigemDestino((long)tributacaoProduto.icm_id, (string)tributacaoProduto.iod_uforigem, (string)tributacaoProduto.iod_ufdestino);

                if(icmsOrigemDestino == null)
                    tributacaoIcmsOrigemDestino.Incluir((long)tributacaoProduto.icm_id, icmsOrigemDestinoObj);
                else
                {
                    // On update, the stored iod_id is carried over so that the existing row is
                    // edited, and the stored observation replaces the incoming one.
                    icmsOrigemDestinoObj.icm_id = tributacaoProduto.icm_id;
                    icmsOrigemDestinoObj.iod_id = icmsOrigemDestino.iod_id;
                    icmsOrigemDestinoObj.iod_observacao = icmsOrigemDestino.iod_observacao;
                    tributacaoIcmsOrigemDestino.Editar(icmsOrigemDestinoObj);
                }
            }

            // This block depends only on ncm_id and mva_percmva and runs whether or not the ICMS
            // block ran.
            if (!String.IsNullOrEmpty((string)tributacaoProduto.ncm_id))
            {
                if ((decimal)tributacaoProduto.mva_percmva > 0)
                {

                    dynamic mvaProduto = new ExpandoObject();
                    mvaProduto.ncm_id = (long)tributacaoProduto.ncm_id;
                    mvaProduto.mva_uforigem = (string)tributacaoProduto.mva_uforigem;
                    mvaProduto.mva_ufdestino = (string)tributacaoProduto.mva_ufdestino;
                    // The incoming rates are scaled by 100, e.g. 0.4 becomes 40; a null rate stays
                    // null because nullable multiplication yields null.
                    mvaProduto.mva_percaliquotaicms = (decimal?)tributacaoProduto.mva_percaliquotaicms * 100;
                    mvaProduto.mva_percaliquotaicmsreducao = (decimal?)tributacaoProduto.mva_percaliquotaicmsreducao * 100;
                    mvaProduto.mva_percmva = (decimal?)tributacaoProduto.mva_percmva * 100;
                    // The adjusted value, Simples Nacional flag and both formulas are always
                    // written as null for new entries.
                    mvaProduto.mva_ajustado = null;
                    mvaProduto.mva_simplesnacional = null;
                    mvaProduto.mva_formulabc = null;
                    mvaProduto.mva_formulast = null;
                    var mvaOrigemDestin = new MvaOrigemDestinoAppService();
                    // The existence check uses the same mva_ origin/destination states written
                    // into the entry. An existing markup entry is never updated.
                    if (mvaOrigemDestin.RetornaMvaOrigemDestino((long)tributacaoProduto.ncm_id, (string)tributacaoProduto.mva_uforigem, (string)tributacaoProduto.mva_ufdestino) == null)
                        mvaOrigemDestin.Incluir(mvaProduto);
                }
            }
        }
    }
}
