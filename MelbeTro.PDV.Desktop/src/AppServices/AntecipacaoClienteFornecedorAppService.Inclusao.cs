/*
 * Saves a new customer/supplier advance built from a dynamic payload, then derives its
 * gift-voucher code from the register number and the record's ids, reloads the saved row and
 * optionally forwards it. The code can only be built after the insert, because it needs the
 * generated Id.
 */
using System;
using MelbeTro.Data.Local;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Data.Local.Repositorios;

namespace MelbeTro.PDV.Desktop.AppServices
{
    public partial class AntecipacaoClienteFornecedorAppService
    {
        public AntecipacaoClienteFornecedor IncluirAntecipacao(int codigoEmpresa, dynamic antecipacao)
        {
            var repositorio = new RepositorioBase<AntecipacaoClienteFornecedor>(new BancoDados());

            // Each cast on the dynamic payload is bound at runtime, so a missing or wrongly typed
            // member throws here, before anything is saved.
            AntecipacaoClienteFornecedor novaAntecipacao = new AntecipacaoClienteFornecedor()
            {
                acf_id = null,
                loc_id = (long?)antecipacao.loc_id,
                acf_valor = (decimal)antecipacao.acf_valor,
                cpg_id = (long?)antecipacao.cpg_id,
                fpg_id = (long?)antecipacao.fpg_id,
                acf_datalancamento = (DateTime)antecipacao.acf_datalancamento,
                acf_nomepresenteado = null,
                acf_observacao = null,
                acf_entradasaida = (int)antecipacao.acf_entradasaida,
                ctc_id = (long?)antecipacao.ctc_id,
                ctg_id = (long?)antecipacao.ctg_id,
                pes_id = (long?)antecipacao.pes_id,
                ntf_id = (long?)antecipacao.ntf_id,
            };

            repositorio.Incluir(novaAntecipacao);

            // Relies on Incluir having filled Id, since .Value throws if it is still null.
            novaAntecipacao.acf_codigovalepresente = EditarCodigoValePresente(novaAntecipacao.Id.Value);

            var lancamentoCadastrado = repositorio.BuscarPorId(novaAntecipacao.Id);

            // Only the reloaded row is forwarded, and only when enviarNew is exactly true.
            if (antecipacao.enviarNew == true)
                EnviarAntecipacaoMelbetro(lancamentoCadastrado, novaAntecipacao.Id.Value);

            return novaAntecipacao;
        }

        public string EditarCodigoValePresente(long idValePresente)
        {
            var repositorio = new RepositorioBase<AntecipacaoClienteFornecedor>(new BancoDados());
            var antecipacao = repositorio.BuscarPorId(idValePresente);

            PdvAppService pdvApp = new PdvAppService();
            var pdv = pdvApp.RetornaDadosPdv();

            if(antecipacao != null)
            {
                // Parts are joined without separators; with register 3, Id 15, loc_id 2 and pes_id
                // 40 the code is "315240". A null loc_id or pes_id adds nothing.
                antecipacao.acf_codigovalepresente = pdv.NroCaixa.ToString() + antecipacao.Id.ToString() + antecipacao.loc_id.ToString() + antecipacao.pes_id.ToString();
                repositorio.Editar(antecipacao);
            }
            // Null when no record has that id.
            return antecipacao?.acf_codigovalepresente;

        }

    }
}
