/*
 * Maps card brand text to a domain brand value, and fetches brand records from the local database.
 * RetornaBandeira is static and works only on the string it gets, through ordered substring tests.
 * The instance methods share one repository field: Buscar finds a brand by partial name, and
 * Listar exposes every stored brand as a query. No call order is needed between these members.
 */
using MelbeTro.Data.Local;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Data.Local.Repositorios;
using MelbeTro.Domain.Enuns;
using MelbeTro.Helpers;
using System.Linq;
using BandeiraCartao = MelbeTro.Domain.Enuns.BandeiraCartao;

namespace MelbeTro.PDV.Desktop.AppServices
{
    public class BandeiraCartaoIntegracaoAppService
    {
    }
    public class BandeiraCartaoAppService
    {
        /// <summary>
        /// Created once per service instance and shared by Buscar and Listar. The static
        /// RetornaBandeira does not use it.
        /// </summary>
        private RepositorioBase<MelbeTro.Data.Local.Entidades.BandeiraCartao> repositorioBandeiraCartao = new RepositorioBase<MelbeTro.Data.Local.Entidades.BandeiraCartao>(new BancoDados());

        /// <summary>
        /// Tests the text against brand names in a fixed order and returns the first match. Because
        /// the first hit wins, the order of the checks decides the result when one name contains
        /// another.
        /// </summary>
        public static BandeiraCartao RetornaBandeira(string dadosRedeBandeira)
        {
            // Keeps only the first element that the helper returns for a space separator. A null
            // argument throws NullReferenceException at the ToString call.
            dadosRedeBandeira = TextoHelper.ConverterStringParaArray(dadosRedeBandeira.ToString(), ' ')[0];

            // Each test lowercases both sides, so matching ignores case. The brand name comes from
            // the enum member's own name. For example, "VISA" becomes "visa" and contains "visa",
            // so the result is Visa.
            if (dadosRedeBandeira.ToLower().Contains(BandeiraCartao.Visa.ToString().ToLower()))
                return BandeiraCartao.Visa;

            if (dadosRedeBandeira.ToLower().Contains(BandeiraCartao.MasterCard.ToString().ToLower()))
                return BandeiraCartao.MasterCard;

            // Spelled-out forms with a space are checked after the enum-name form of the same
            // brand.
            if (dadosRedeBandeira.ToLower().Contains("master card"))
                return BandeiraCartao.MasterCard;

            if (dadosRedeBandeira.ToLower().Contains(BandeiraCartao.SoroCred.ToString().ToLower()))
                return BandeiraCartao.SoroCred;

            if (dadosRedeBandeira.ToLower().Contains(BandeiraCartao.RedeCard.ToString().ToLower()))
                return BandeiraCartao.RedeCard;

            if (dadosRedeBandeira.ToLower().Contains("rede card"))
                return BandeiraCartao.RedeCard;

            if (dadosRedeBandeira.ToLower().Contains(BandeiraCartao.AmericanExpress.ToString().ToLower()))
                return BandeiraCartao.AmericanExpress;

            if (dadosRedeBandeira.ToLower().Contains("american express"))
                return BandeiraCartao.AmericanExpress;

            if (dadosRedeBandeira.ToLower().Contains(BandeiraCartao.Alelo.ToString().ToLower()))
                return BandeiraCartao.Alelo;

            if (dadosRedeBandeira.ToLower().Contains(BandeiraCartao.AURA.ToString().ToLower()))
                return BandeiraCartao.AURA;

            if (dadosRedeBandeira.ToLower().Contains(BandeiraCartao.BanesCard.ToString().ToLower()))
                return BandeiraCartao.BanesCard;

            if (dadosRedeBandeira.ToLower().Contains("banes card"))
                return BandeiraCartao.BanesCard;

            if (dadosRedeBandeira.ToLower().Contains(BandeiraCartao.DinersClub.ToString().ToLower()))
                return BandeiraCartao.DinersClub;

            if (dadosRedeBandeira.ToLower().Contains(BandeiraCartao.Cabal.ToString().ToLower()))
                return BandeiraCartao.Cabal;

            if (dadosRedeBandeira.ToLower().Contains(BandeiraCartao.Calcard.ToString().ToLower()))
                return BandeiraCartao.Calcard;

            if (dadosRedeBandeira.ToLower().Contains(BandeiraCartao.Credz.ToString().ToLower()))
                return BandeiraCartao.Credz;

            if (dadosRedeBandeira.ToLower().Contains(BandeiraCartao.Discover.ToString().ToLower()))
                return BandeiraCartao.Discover;

            if (dadosRedeBandeira.ToLower().Contains(BandeiraCartao.Elo.ToString().ToLower()))
                return BandeiraCartao.Elo;

            if (dadosRedeBandeira.ToLower().Contains(BandeiraCartao.GoodCard.ToString().ToLower()))
                return BandeiraCartao.GoodCard;

            if (dadosRedeBandeira.ToLower().Contains(BandeiraCartao.GreenCard.ToString().ToLower()))
                return BandeiraCartao.GreenCard;

            if (dadosRedeBandeira.ToLower().Contains(BandeiraCartao.Hipercard.ToString().ToLower()))
                return BandeiraCartao.Hipercard;

            // Hipercard must stay ahead of Hiper. For example, "hipercard" contains "hiper", so
            // with Hiper first an input of "HIPERCARD" would return Hiper.
            if (dadosRedeBandeira.ToLower().Contains(BandeiraCartao.Hiper.ToString().ToLower()))
                return BandeiraCartao.Hiper;

            if (dadosRedeBandeira.ToLower().Contains(BandeiraCartao.JCB.ToString().ToLower()))
                return BandeiraCartao.JCB;

            if (dadosRedeBandeira.ToLower().Contains(BandeiraCartao.Mais.ToString().ToLower()))
                return BandeiraCartao.Mais;

            if (dadosRedeBandeira.ToLower().Contains(BandeiraCartao.MaxVan.ToString().ToLower()))
                return BandeiraCartao.MaxVan;

            if (dadosRedeBandeira.ToLower().Contains(BandeiraCartao.PoliCard.ToString().ToLower()))
                return BandeiraCartao.PoliCard;

            if (dadosRedeBandeira.ToLower().Contains(BandeiraCartao.Sodexo.ToString().ToLower()))
                return BandeiraCartao.Sodexo;

            if (dadosRedeBandeira.ToLower().Contains(BandeiraCartao.Ticket.ToString().ToLower()))
                return BandeiraCartao.Ticket;

            if (dadosRedeBandeira.ToLower().Contains(BandeiraCartao.ValeCard.ToString().ToLower()))
                return BandeiraCartao.ValeCard;

            if (dadosRedeBandeira.ToLower().Contains(BandeiraCartao.VeroCheque.ToString().ToLower()))
                return BandeiraCartao.VeroCheque;

            if (dadosRedeBandeira.ToLower().Contains(BandeiraCartao.VR.ToString().ToLower()))
                return BandeiraCartao.VR;

            // Returned when no brand name appears in the text, including for empty input.
            return BandeiraCartao.Outros;
        }
        public MelbeTro.Data.Local.Entidades.BandeiraCartao Buscar(string nomeBandeira)
        {
            // Matches by substring, not by equality. For example, "Card" can match several brands,
            // and the repository's Buscar decides which one comes back.
            return repositorioBandeiraCartao.Buscar(a => a.bnd_nome.Contains(nomeBandeira));
        }

        public System.Linq.IQueryable<MelbeTro.Data.Local.Entidades.BandeiraCartao> Listar()
        {
            // Returns a query rather than a loaded list, so callers can still filter or page it
            // before it runs.
            return repositorioBandeiraCartao.ListarTodos();
        }
    }
}
