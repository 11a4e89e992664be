/*
 * Stores the ICMS tax data of one note item through a repository. Incluir reads its values as
 * members of a dynamic object and always builds an NfItemIcms. IncluirDevolucao reads its values
 * by key from a dictionary-like object and picks the entity by regime: 1 builds an
 * NfItemIcmsSimples, and any other value builds an NfItemIcms. Each call opens its own repository
 * over a new BancoDados, and the class keeps no state between calls.
 */
using MelbeTro.Data.Local;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Data.Local.Repositorios;
using System;

namespace MelbeTro.PDV.Desktop.AppServices
{
    public class NfItemIcmsAppService
    {
        /// <summary>
        /// The nullable casts let a null field pass through as null. The origin is converted with
        /// Convert.ToInt32, so it must be present and numeric. The method returns true once the
        /// repository call returns.
        /// </summary>
        public bool Incluir(dynamic dadosItemIcms, int codigoItem)
        {
            var repositorio = new RepositorioBase<NfItemIcms>(new BancoDados());

            NfItemIcms ii = new NfItemIcms(
                codigoItem, Convert.ToInt32(dadosItemIcms.nig_origemmercadoria),
                (string)dadosItemIcms.nig_cst, (int?)dadosItemIcms.nig_modalidadebc,
                (decimal?)dadosItemIcms.nig_valorbc, (decimal?)dadosItemIcms.nig_percicms,
                (decimal?)dadosItemIcms.nig_valoricms, null, null, null, null, null, null,
                (decimal?)dadosItemIcms.nig_percreducaobc, null, null, null, null, null, null, null);

            repositorio.Incluir(ii);

            return true;
        }

        /// <summary>
        /// Unlike Incluir, values are read with ContainsKey and the indexer, so the argument must
        /// support both.
        /// </summary>
        public bool IncluirDevolucao(dynamic dadosItemIcms, int codigoItem, int regimeTributario)
        {
            if(regimeTributario == 1)
            {
                decimal? percentualCreditosn = null;
                // An absent key and a value of zero or less both give null. For example,
                // "nis_perccreditosn" of 0 stores null, and 2.5 stores 2.5.
                if (dadosItemIcms.ContainsKey("nis_perccreditosn"))
                    percentualCreditosn = Convert.ToDecimal(dadosItemIcms["nis_perccreditosn"]) > 0 ?
                        (decimal?)Convert.ToDecimal(dadosItemIcms["nis_perccreditosn"]) : null;

                decimal? valorCreditosn = null;
                if (dadosItemIcms.ContainsKey("nis_valorcreditoicmssn"))
                    valorCreditosn = Convert.ToDecimal(dadosItemIcms["nis_valorcreditoicmssn"]) > 0 ?
                        (decimal?)Convert.ToDecimal(dadosItemIcms["nis_valorcreditoicmssn"]) : null;

                int? modalidadebc = null;
                if (dadosItemIcms.ContainsKey("nis_modalidadebc"))
                    modalidadebc = Convert.ToInt32(dadosItemIcms["nis_modalidadebc"]) > 0 ?
                        (int?)Convert.ToInt32(dadosItemIcms["nis_modalidadebc"]) : null;

                // The origin and "nis_csosn" keys are read without a ContainsKey check, so the
                // indexer must find them.
                NfItemIcmsSimples ii = new NfItemIcmsSimples(
                    codigoItem, Convert.ToInt32(dadosItemIcms["nig_origemmercadoria"]),
                    Convert.ToString(dadosItemIcms["nis_csosn"]), percentualCreditosn, valorCreditosn, null, null,
                    null, null, null, null, null, null, modalidadebc, null, null, null, null);

                var repositorio = new RepositorioBase<NfItemIcmsSimples>(new BancoDados());
                repositorio.Incluir(ii);
            }
            else
            {
                decimal? vbc = null;
                if (dadosItemIcms.ContainsKey("nig_valorbc"))
                    vbc = Convert.ToDecimal(dadosItemIcms["nig_valorbc"]) > 0 ?
                        (decimal?)Convert.ToDecimal(dadosItemIcms["nig_valorbc"]) : null;

                decimal? picms = null;
                if (dadosItemIcms.ContainsKey("nig_percicms"))
                    picms = Convert.ToDecimal(dadosItemIcms["nig_percicms"]) > 0 ?
                        (decimal?)Convert.ToDecimal(dadosItemIcms["nig_percicms"]) : null;

                decimal? vicms = null;
                if (dadosItemIcms.ContainsKey("nig_valoricms"))
                    vicms = Convert.ToDecimal(dadosItemIcms["nig_valoricms"]) > 0 ?
                        (decimal?)Convert.ToDecimal(dadosItemIcms["nig_valoricms"]) : null;

                decimal? predbc = null;
                if (dadosItemIcms.ContainsKey("nig_percreducaobc"))
                    predbc = Convert.ToDecimal(dadosItemIcms["nig_percreducaobc"]) > 0 ?
                        (decimal?)Convert.ToDecimal(dadosItemIcms["nig_percreducaobc"]) : null;

                var repositorio = new RepositorioBase<NfItemIcms>(new BancoDados());
                // Here the base-calculation modality is always the constant 3 rather than a value
                // taken from the input, as Incluir does.
                NfItemIcms ii = new NfItemIcms(
                    codigoItem, Convert.ToInt32(dadosItemIcms["nig_origemmercadoria"]),
                    Convert.ToString(dadosItemIcms["nig_cst"]), 3, vbc, picms,
                    vicms, null, null, null, null, null, null, predbc, null, null, null, null, null, null, null);

                repositorio.Incluir(ii);
            }

            // Both branches return true. A failure shows only as an exception from a conversion or
            // from the repository.
            return true;
        }
    }
}
