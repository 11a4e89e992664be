/*
 * Records settlements ("movements") against a customer or supplier advance, reverses them by
 * invoice, and reports whether an advance is fully settled. An advance is looked up by
 * gift-voucher code, by Id or by acf_id, and every method builds its own repositories over a new
 * BancoDados rather than sharing state between calls. All four insertion methods save movements
 * with anm_estornado false. EstornarMovimentoAntecipacao later sets that flag to true for an
 * invoice, and BuscarMovimentosAntecipacao leaves flagged movements out of the settled total.
 */
using MelbeTro.Data.Local;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Data.Local.Repositorios;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MelbeTro.PDV.Desktop.AppServices
{
    /// <summary>
    /// Holds no fields, so nothing carries over between calls or instances.
    /// </summary>
    public class AntecipacaoMovimentoAppService
    {
        /// <summary>
        /// Expects JSON with idValePresente (the voucher code) and anm_valor. The movement is dated
        /// now and linked to no invoice. When no advance has that code, nothing is saved and an
        /// unsaved entity with default values is returned.
        /// </summary>
        public MelbeTro.Data.Local.Entidades.AntecipacaoMovimento Incluir(string dadosAntecipacao)
        {

            RepositorioBase<AntecipacaoMovimento> _repositorio = new RepositorioBase<AntecipacaoMovimento>(new BancoDados());

            AntecipacaoMovimento movimentoAntecipdacao = new AntecipacaoMovimento();
            // The fields are read through dynamic binding, so their names and types are checked
            // only when the casts below run.
            dynamic dadosNovaAntecipacao = JsonConvert.DeserializeObject(dadosAntecipacao);

            RepositorioBase<AntecipacaoClienteFornecedor> _repositorioAntecipacao = new RepositorioBase<AntecipacaoClienteFornecedor>(new BancoDados());

            string codigoVale = (string)dadosNovaAntecipacao.idValePresente;
            AntecipacaoClienteFornecedor antecipacaoClienteFornecedor = _repositorioAntecipacao.Buscar(a => a.acf_codigovalepresente == codigoVale);

            if (antecipacaoClienteFornecedor != null)
            {
                movimentoAntecipdacao.acf_id = antecipacaoClienteFornecedor.acf_id;
                // Both acf_id and the advance's Id are stored; BuscarMovimentosAntecipacao looks
                // movements up by id_Antecipacao first and by acf_id second.
                movimentoAntecipdacao.id_Antecipacao = (int)antecipacaoClienteFornecedor.Id;
                movimentoAntecipdacao.anm_dataquitacao = DateTime.Now;
                movimentoAntecipdacao.anm_valor = (decimal)dadosNovaAntecipacao.anm_valor;
                movimentoAntecipdacao.ntf_id = null;
                movimentoAntecipdacao.anm_estornado = false;

                _repositorio.Incluir(movimentoAntecipdacao);
            }
            return movimentoAntecipdacao;
        }

        /// <summary>
        /// Settles an advance in one movement whose value, date and invoice are copied from the
        /// advance itself, not from the caller. An unknown Id gives back an unsaved default entity.
        /// </summary>
        public MelbeTro.Data.Local.Entidades.AntecipacaoMovimento Incluir(int idAntecipacao)
        {

            RepositorioBase<AntecipacaoClienteFornecedor> _repositorioAntecipacao = new RepositorioBase<AntecipacaoClienteFornecedor>(new BancoDados());
            AntecipacaoClienteFornecedor antecipacaoClienteFornecedor = _repositorioAntecipacao.BuscarPorId(idAntecipacao);

            RepositorioBase<AntecipacaoMovimento> _repositorio = new RepositorioBase<AntecipacaoMovimento>(new BancoDados());

            AntecipacaoMovimento movimentoAntecipacao = new AntecipacaoMovimento();

            if (antecipacaoClienteFornecedor != null)
            {
                movimentoAntecipacao.acf_id = antecipacaoClienteFornecedor.acf_id;
                movimentoAntecipacao.anm_dataquitacao = antecipacaoClienteFornecedor.acf_datalancamento;
                movimentoAntecipacao.anm_valor = antecipacaoClienteFornecedor.acf_valor;
                movimentoAntecipacao.ntf_id = antecipacaoClienteFornecedor.ntf_id;
                movimentoAntecipacao.id_Antecipacao = (int)antecipacaoClienteFornecedor.Id;
                movimentoAntecipacao.anm_estornado = false;

                _repositorio.Incluir(movimentoAntecipacao);
            }
            return movimentoAntecipacao;
        }
        /// <summary>
        /// Returns true only when the voucher code matches an advance and its non-reversed
        /// movements add up to exactly acf_valor. An unknown code or an advance with no movements
        /// gives false.
        /// </summary>
        public bool BuscarMovimentosAntecipacao(string codigoValePresente)
        {
            RepositorioBase<AntecipacaoClienteFornecedor> _repositorio = new RepositorioBase<AntecipacaoClienteFornecedor>(new BancoDados());

            AntecipacaoClienteFornecedor antecipacaoClienteFornecedor = _repositorio.Buscar(acf => acf.acf_codigovalepresente == codigoValePresente);

            RepositorioBase<AntecipacaoMovimento> _repositorioMovimentoAntecipacao = new RepositorioBase<AntecipacaoMovimento>(new BancoDados());
            List<AntecipacaoMovimento> movimentosAntecipacao = new List<AntecipacaoMovimento>();

            if (antecipacaoClienteFornecedor != null)
            {
                // The first lookup uses id_Antecipacao; the acf_id query below runs only when this
                // one finds nothing.
                movimentosAntecipacao = _repositorioMovimentoAntecipacao.Consultar<AntecipacaoMovimento>(atm => atm.id_Antecipacao == antecipacaoClienteFornecedor.Id).ToList();

                if (movimentosAntecipacao.Count != 0)
                {
                    decimal valorTotalQuitado = 0;
                    foreach (var movimentoAntecipacao in movimentosAntecipacao.Where(a => !a.anm_estornado))
                    {
                        valorTotalQuitado = valorTotalQuitado + movimentoAntecipacao.anm_valor;
                    }
                    // This is an exact match, not a threshold: with acf_valor 100, movements of 60
                    // and 40 give true. If the 60 is reversed, the total is 40 and the result is
                    // false, as it would be for an overpaid total of 110.
                    if (valorTotalQuitado == antecipacaoClienteFornecedor.acf_valor)
                        return true;
                    else
                        return false;
                }
                else
                {
                    movimentosAntecipacao = _repositorioMovimentoAntecipacao.Consultar<AntecipacaoMovimento>(atm => atm.acf_id == antecipacaoClienteFornecedor.acf_id).ToList();

                    // With no movements under either key, the advance counts as unsettled.
                    if (movimentosAntecipacao.Count == 0) return false;

                    decimal valorTotalQuitado = 0;
                    foreach (var movimentoAntecipacao in movimentosAntecipacao.Where(a => !a.anm_estornado))
                    {
                        valorTotalQuitado = valorTotalQuitado + movimentoAntecipacao.anm_valor;
                    }
                    if (valorTotalQuitado == antecipacaoClienteFornecedor.acf_valor)
                        return true;
                    else
                        return false;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// The dynamic argument is read by indexer with the keys "acf_id" and "valorUtilizado". The
        /// advance must exist, because its Id is read without a null check. ntf_id and idNotaFiscal
        /// are stored separately, as ntf_id and NotaFiscalId.
        /// </summary>
        public AntecipacaoMovimento IncluirMovimentoAntecipacao(dynamic dadosAntecipacao, long? ntf_id, int idNotaFiscal)
        {


            RepositorioBase<AntecipacaoClienteFornecedor> _repositorioAntecipacao = new RepositorioBase<AntecipacaoClienteFornecedor>(new BancoDados());

            int idAntecipacao = (int)dadosAntecipacao["acf_id"];
            AntecipacaoClienteFornecedor antecipacaoClienteFornecedor = _repositorioAntecipacao.Buscar(acf => acf.acf_id == idAntecipacao);

            RepositorioBase<AntecipacaoMovimento> _repositorioMovimentoAntecipacao = new RepositorioBase<AntecipacaoMovimento>(new BancoDados());


            AntecipacaoMovimento movimentoAntecipdacao = new AntecipacaoMovimento();

            // The value comes from the input, but it is the same acf_id the lookup above matched
            // on.
            movimentoAntecipdacao.acf_id = (int)dadosAntecipacao["acf_id"];
            movimentoAntecipdacao.anm_dataquitacao = DateTime.Now;
            movimentoAntecipdacao.anm_valor = (decimal)dadosAntecipacao["valorUtilizado"];
            movimentoAntecipdacao.ntf_id = ntf_id;
            movimentoAntecipdacao.id_Antecipacao = (int)antecipacaoClienteFornecedor.Id;
            movimentoAntecipdacao.anm_estornado = false;
            movimentoAntecipdacao.NotaFiscalId = idNotaFiscal;
            _repositorioMovimentoAntecipacao.Incluir(movimentoAntecipdacao);

            return movimentoAntecipdacao;


        }

        /// <summary>
        /// Marks every movement whose ntf_id equals the given value as reversed and saves each one
        /// separately, so those amounts stop counting toward the settled total.
        /// </summary>
        public bool EstornarMovimentoAntecipacao(long? idNotaFiscal)
        {
            try
            {
                RepositorioBase<AntecipacaoMovimento> _repositorioMovimentoAntecipacao = new RepositorioBase<AntecipacaoMovimento>(new BancoDados());
                List<AntecipacaoMovimento> listaMovimentos = new List<AntecipacaoMovimento>();
                listaMovimentos = _repositorioMovimentoAntecipacao.Consultar<AntecipacaoMovimento>(mov => mov.ntf_id == idNotaFiscal).ToList();

                if (listaMovimentos.Count > 0)
                {
                    foreach (var movimento in listaMovimentos)
                    {
                        movimento.anm_estornado = true;
                        _repositorioMovimentoAntecipacao.Editar(movimento);
                    }
                }

                // Also true when no movement matches, so true does not mean that anything was
                // reversed.
                return true;
            }
            catch (Exception)
            {
                // Any exception gives false, even if some movements in the list were already saved
                // as reversed.
                return false;
            }
        }
        /// <summary>
        /// Works like the JSON overload of Incluir, but the value and the invoice link come from
        /// the parameters. An unknown voucher code again returns an unsaved default entity.
        /// </summary>
        public AntecipacaoMovimento IncluirMovimentoVale(long? codNotaFiscal, string codigoVale, decimal valorVale, DateTime dataEmissaoNota)
        {
            RepositorioBase<AntecipacaoMovimento> _repositorio = new RepositorioBase<AntecipacaoMovimento>(new BancoDados());

            AntecipacaoMovimento movimentoAntecipdacao = new AntecipacaoMovimento();

            RepositorioBase<AntecipacaoClienteFornecedor> _repositorioAntecipacao = new RepositorioBase<AntecipacaoClienteFornecedor>(new BancoDados());

            AntecipacaoClienteFornecedor antecipacaoClienteFornecedor = _repositorioAntecipacao.Buscar(a => a.acf_codigovalepresente == codigoVale);

            if (antecipacaoClienteFornecedor != null)
            {
                movimentoAntecipdacao.acf_id = antecipacaoClienteFornecedor.acf_id;
                movimentoAntecipdacao.id_Antecipacao = (int)antecipacaoClienteFornecedor.Id;
                movimentoAntecipdacao.anm_dataquitacao = DateTime.Now;
                movimentoAntecipdacao.anm_valor = valorVale;
                movimentoAntecipdacao.ntf_id = null;
                movimentoAntecipdacao.anm_estornado = false;

                // This invoice code becomes the movement's ntf_id, which is the key
                // EstornarMovimentoAntecipacao searches on when it reverses.
                movimentoAntecipdacao.ntf_id = codNotaFiscal;
                _repositorio.Incluir(movimentoAntecipdacao);
            }
            return movimentoAntecipdacao;
        }
    }
}
