/*
 * Builds one NfItemCofins record per call from a dynamic payload plus the given item code, and
 * saves it through a repository opened over a new BancoDados. Incluir copies the four payload
 * fields unchanged. IncluirDevolucao reads them by key, converts them, and turns missing or
 * non-positive amounts into null. Both methods return true once repo.Incluir returns.
 */
using System;
using MelbeTro.Data.Local;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Data.Local.Repositorios;

namespace MelbeTro.PDV.Desktop.AppServices
{
    public class NfItemCofinsAppService
    {
        /// <summary>
        /// The fields are read as dynamic members, so whether they exist and have fitting types is
        /// only checked when the method runs.
        /// </summary>
        public bool Incluir(dynamic dadosItemCofins, int codigoItem)
        {
            var repo = new RepositorioBase<NfItemCofins>(new BancoDados());

            int nco_coditem = codigoItem;
            string nco_cstcofins = dadosItemCofins.nco_cstcofins;
            decimal? nco_valorbccofins = dadosItemCofins.nco_valorbccofins;
            decimal? nco_perccofins = dadosItemCofins.nco_perccofins;
            decimal? nco_valorcofins = dadosItemCofins.nco_valorcofins;

            var itemNfe = new NfItemCofins(
                nco_coditem,
                nco_cstcofins,
                nco_valorbccofins,
                nco_perccofins,
                nco_valorcofins);

            repo.Incluir(itemNfe);

            return true;
        }

        /// <summary>
        /// The payload must support ContainsKey and an indexer. The CST key is read without a
        /// check, unlike the three amounts.
        /// </summary>
        public bool IncluirDevolucao(dynamic dadosItemCofins, int codigoItem)
        {
            IRepositorio<NfItemCofins> repo = new RepositorioBase<NfItemCofins>(new BancoDados());

            decimal? nco_valorbccofins = null;
            decimal? nco_perccofins = null;
            decimal? nco_valorcofins = null;

            if (dadosItemCofins.ContainsKey("nco_valorbccofins"))
            {
                // Convert.ToDecimal turns a null value into 0, and the next line then stores null.
                decimal? nco_valorbccofins_aux = Convert.ToDecimal(dadosItemCofins["nco_valorbccofins"]);
                // Zero or negative amounts become null; for example, 0 gives null, while 12.5
                // stays 12.5.
                nco_valorbccofins = nco_valorbccofins_aux > 0 ? nco_valorbccofins_aux : null;
            }

            if (dadosItemCofins.ContainsKey("nco_perccofins"))
            {
                decimal? nco_perccofins_aux = Convert.ToDecimal(dadosItemCofins["nco_perccofins"]);
                nco_perccofins = nco_perccofins_aux > 0 ? nco_perccofins_aux : null;
            }

            if (dadosItemCofins.ContainsKey("nco_valorcofins"))
            {
                decimal? nco_valorcofins_aux = Convert.ToDecimal(dadosItemCofins["nco_valorcofins"]);
                nco_valorcofins = nco_valorcofins_aux > 0 ? nco_valorcofins_aux : null;
            }

            NfItemCofins itemNfe = new NfItemCofins(
                            nco_coditem: codigoItem,
                            nco_cstcofins: Convert.ToString(dadosItemCofins["nco_cstcofins"]),
                            nco_valorbccofins: nco_valorbccofins,
                            nco_perccofins: nco_perccofins,
                            nco_valorcofins: nco_valorcofins);

            repo.Incluir(itemNfe);

            return true;
        }
    }
}
