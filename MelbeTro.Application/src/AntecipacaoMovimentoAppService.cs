/*
 * Serves the sync download of advance-payment movements for a company, and marks the movements
 * tied to an invoice as reversed. DownloadDados builds a raw SQL query joined to the owning
 * advance record. The reversal method loads movements through its own repository and commits each
 * change. Each method opens a fresh context per call, so they share no state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces;
using MelbeTro.Domain.DTO.PdvSincro;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Data.Context;

namespace MelbeTro.Application
{
    public class AntecipacaoMovimentoAppService : EntidadeDownloadAppService, IAntecipacaoMovimentoAppService
    {
        public override RetornoSincroDTO DownloadDados(int codigoEmpresa, long codigoLocal, DateTime? dataSincro = null, int pagina = 0, int nroRegistros = 0)
        {
            RepositoryBase<AntecipacaoMovimento> _antecipacaoMovimentoRepository = new RepositoryBase<AntecipacaoMovimento>(new MelbeTroContext());

            var dados = new List<object>();
            dados.Add(codigoEmpresa);
            dados.Add(codigoLocal);
            // The {n} placeholders point into dados by position, and {0} is the company. The first
            // two Add calls must keep their order so that {2} reaches the sync date.
            var query = @"select AntecipacaoMovimento.anm_valor, AntecipacaoMovimento.ntf_id, AntecipacaoMovimento.data_sincro, AntecipacaoMovimento.acf_id, AntecipacaoMovimento.anm_id, 
                                AntecipacaoMovimento.anm_estornado, AntecipacaoMovimento.anm_dataquitacao, AntecipacaoMovimento.anm_observacao from AntecipacaoMovimento
                                inner join AntecipacaoClienteFornecedor on(AntecipacaoClienteFornecedor.acf_id = AntecipacaoMovimento.acf_id)
                                where AntecipacaoClienteFornecedor.emp_id = {0}";

            // Without a date, every movement of the company is returned; with one, only rows whose
            // data_sincro is later than it.
            if (dataSincro != null)
            {
                dados.Add(dataSincro);
                query = query + " AND AntecipacaoMovimento.data_sincro > {2}";
            }

            return new RetornoSincroDTO()
            {
                dados = _antecipacaoMovimentoRepository.ComandoSql(query, dados),
                total = 1
            };
        }

        public bool EstornaMoEstornarMovimentoAntecipacao(long? idNotaFiscal)
        {
            try
            {
                AntecipacaoMovimentoRepository _intanceRepository = new AntecipacaoMovimentoRepository(new MelbeTroContext());
                var movimentos = _intanceRepository.Consultar(mov => mov.ntf_id == idNotaFiscal).ToList();

                if(movimentos.Count > 0)
                {
                    // Each movement is committed on its own. If a later one throws, the earlier
                    // ones stay reversed while the method returns false.
                    foreach (var mov in movimentos)
                    {
                        mov.anm_estornado = true;
                        _intanceRepository.Editar(mov);
                        _intanceRepository.Commit();
                    }
                }               

                // Also returns true when no movement matches the invoice.
                return true;
            }
            catch (Exception)
            {
                return false;
               
            }
        }
    }
}
