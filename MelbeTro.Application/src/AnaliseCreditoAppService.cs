/*
 * Manages credit analyses for clients, one per client ID. It computes a suggested credit limit
 * from income and questionnaire answers, stores, edits and deletes analysis records, and serves
 * rows for download sync through raw SQL. Each method opens its own MelbeTroContext and repository
 * and calls Commit before returning, so no state is shared between calls.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.DTO.API;
using MelbeTro.Domain.DTO.PdvSincro;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Enuns;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Domain.Interfaces.Repositories;
using MelbeTro.Domain.Services;
using MelbeTro.Helpers;
using ParametrosEmpresa = MelbeTro.Domain.Entities.ParametrosEmpresa;

namespace MelbeTro.Application
{
    public class AnaliseCreditoAppService : EntidadeDownloadAppService, IAnaliseCreditoAppService
    {
        /// <summary>
        /// Returns the combined income times the company's limit factor, adjusted by the
        /// questionnaire. Example: pef_renda 2000, pef_rendaconjuge 1000 and a null
        /// par_percentuallimitecredito give a base of 3000 × 0.3 = 900. A Soma answer whose
        /// rlc_percentual / 100 is 0.1 raises that to 990.
        /// </summary>
        public decimal? GerarLimiteCredito(int codigoEmpresa, MelbeTro.Domain.DTO.API.AnaliseCredito dados)
        {
            decimal fatorMultiplicacao = 100;
            ParametrosEmpresa parametrosempresa = new ParametrosEmpresaRepository(new MelbeTroContext()).Buscar(p => p.emp_id == codigoEmpresa);
            decimal percentual= 0.0m;
            // The company parameter is stored as a whole percentage, so 25 becomes 0.25. When it
            // is null, 30% is used.
            decimal fatorRendaAdicil = parametrosempresa.par_percentuallimitecredito == null ? 0.3m : (decimal)parametrosempresa.par_percentuallimitecredito / fatorMultiplicacao;
            decimal rendaconjuge = dados.pef_rendaconjuge != 0 ? dados.pef_rendaconjuge : 0;
            decimal? calculoLimiteBase = (dados.pef_renda + rendaconjuge) * fatorRendaAdicil;
            foreach(Questionario questao in dados.questionario)
           {
                // Only questions with answer type 2 affect the limit. Their percentages add up, or
                // subtract when rlc_somasubtrai is not Soma, into one net fraction.
                if(questao.pergunta.qlc_tiporesposta == 2)
                {
                    if (questao.resposta.rlc_somasubtrai == SomaSubtrai.Soma) percentual += (questao.resposta).rlc_percentual / 100;
                    else percentual -= (questao.resposta).rlc_percentual / 100;
                }
            }
            // A net fraction of zero leaves the base untouched. A negative fraction lowers the
            // limit.
            if (percentual != 0) return calculoLimiteBase + (calculoLimiteBase * percentual);
            return calculoLimiteBase;

        }
        public MelbeTro.Domain.Entities.AnaliseCredito Incluir(MelbeTro.Domain.Entities.AnaliseCredito analise)
        {
            AnaliseCreditoRepository analiseCreditoRepository = new AnaliseCreditoRepository(new MelbeTroContext());
            analiseCreditoRepository.Inserir(analise);

            analiseCreditoRepository.Commit();
            return analise;
        }
        /// <summary>
        /// Builds the entity from loosely typed input. A missing anc_datainclusao is filled with
        /// the current local time first, so the .Value read below is safe for it, while
        /// anc_valorlimitecredito must already hold a value.
        /// </summary>
        public MelbeTro.Domain.Entities.AnaliseCredito Incluir(dynamic dados)
        {
            if (!dados.anc_datainclusao.HasValue) { dados.anc_datainclusao = DateTime.Now; }
            AnaliseCreditoRepository analiseCreditoRepository = new AnaliseCreditoRepository(new MelbeTroContext());
            MelbeTro.Domain.Entities.AnaliseCredito entidade = new MelbeTro.Domain.Entities.AnaliseCredito(dados.cli_id, dados.anc_datainclusao.Value, dados.anc_valorlimitecredito.Value);

            analiseCreditoRepository.Inserir(entidade);

            analiseCreditoRepository.Commit();
            return entidade;
        }
        /// <summary>
        /// Removes the analysis found for the client ID. Returns true whenever no exception is
        /// thrown.
        /// </summary>
        public bool Excluir(long codigoCliente)
        {
            AnaliseCreditoRepository analiseCreditoRepository = new AnaliseCreditoRepository(new MelbeTroContext());
            analiseCreditoRepository.Deletar(analiseCreditoRepository.Buscar(c => c.cli_id == codigoCliente));

            analiseCreditoRepository.Commit();
            return true;

        }
        /// <summary>
        /// Only the credit limit value is copied from dadosEditar. Every other field of the stored
        /// record keeps its value.
        /// </summary>
        public MelbeTro.Domain.Entities.AnaliseCredito Editar(long codigoCliente, MelbeTro.Domain.Entities.AnaliseCredito dadosEditar)
        {

            AnaliseCreditoRepository analiseCreditoRepository = new AnaliseCreditoRepository(new MelbeTroContext());
            MelbeTro.Domain.Entities.AnaliseCredito entidade = analiseCreditoRepository.Buscar(a => a.cli_id == codigoCliente);
            entidade.SetAnc_valorlimitecredito(dadosEditar.anc_valorlimitecredito);

            analiseCreditoRepository.Editar(entidade);

            analiseCreditoRepository.Commit();
            return entidade;
        }

        /// <summary>
        /// Returns the analyses of every client whose person belongs to the company.
        /// </summary>
        public override RetornoSincroDTO DownloadDados(int codigoEmpresa, long codigoLocal, DateTime? dataSincro = null, int pagina = 0, int nroRegistros = 0)
        {
            AnaliseCreditoRepository analiseCreditoRepository = new AnaliseCreditoRepository(new MelbeTroContext());
            List<dynamic> parametros = new List<dynamic>();
            parametros.Add(codigoEmpresa);
            string sql = "SELECT AnaliseCredito.anc_id, AnaliseCredito.cli_id, AnaliseCredito.anc_datainclusao, AnaliseCredito.anc_valorlimitecredito, AnaliseCredito.data_sincro, " +
                "AnaliseCredito.anc_datavalidade, AnaliseCredito.anc_rendaliquida, AnaliseCredito.anc_valorlimitecalculado, AnaliseCredito.anc_valorlimiteaprovado, AnaliseCredito.anc_observacao " +
                "FROM AnaliseCredito, Cliente, Pessoa " +
                "WHERE AnaliseCredito.cli_id = Cliente.cli_id AND Cliente.pes_id = Pessoa.pes_id AND Pessoa.emp_id = {0}";
            // Placeholders {0} and {1} match the order of parametros. The date filter and its
            // value are added together, so only rows changed after the last sync are returned when
            // a date is supplied.
            if (dataSincro != null)
            {
                sql += " AND AnaliseCredito.data_sincro > {1}";
                parametros.Add(dataSincro);
            }
            return new RetornoSincroDTO
            {
                dados = analiseCreditoRepository.ComandoSql(sql, parametros),
                total = 1
            };
        }
    }
}
