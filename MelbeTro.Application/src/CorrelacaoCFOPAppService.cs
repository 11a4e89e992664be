/*
 * Looks up and stores CFOP correlations that pair an entry code with an exit code. CorrelacaoCFOP
 * runs raw SQL on the instance's context to map one code to its counterpart. DownloadDados returns
 * the correlations for a location plus those with no location, optionally only rows changed after
 * a sync date. IncluirCorrelacaoCfopLocal adds any received pairs not yet stored. Both of these
 * methods open a new context instead of the one the instance holds.
 */
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.DTO.PdvSincro;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Enuns;
using MelbeTro.Domain.Interfaces.Application;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MelbeTro.Application
{
    public class CorrelacaoCFOPAppService : EntidadeDownloadAppService, ICorrelacaoCFOPAppService
    {
        private MelbeTroContext _contexto;

        public CorrelacaoCFOPAppService(MelbeTroContext contexto = null)
        {
            // If no context is passed in, the service creates its own.
            _contexto = contexto ?? new MelbeTroContext();
        }

        public string CorrelacaoCFOP(int tipoNota, int tipoCorrelacao, string cfop, long? codigoLocal = null)
        {
            CorrelacaoCFOPRepository repositorio = new CorrelacaoCFOPRepository(_contexto);
            List<object> parametros = new List<object>();
   
            // Order matters: {0} takes tipoCorrelacao and {1} takes cfop, so the crr_tiponota
            // column is compared with tipoCorrelacao, not tipoNota.
            parametros.Add(tipoCorrelacao);
            parametros.Add(cfop);
            string sql = "";
            
            // With tipoNota 0 the given code is matched as cfop_entrada and that row's cfop_saida
            // is returned; any other value does the reverse.
            if (tipoNota == 0)
                sql = "SELECT * from correlacaocfop where crr_tiponota = {0} AND cfop_entrada = {1}";
            else
                sql = "SELECT * from correlacaocfop where crr_tiponota = {0} AND cfop_saida = {1}";

                // If several rows match, only the first is used.
                var correlacao = repositorio.ComandoSql(sql, parametros).FirstOrDefault();

            if (correlacao == null)                
                throw new Exception("CORRELAÇÃO CFOP NÃO CADASTRADA NO BANCO DE DADOS!");

            if (tipoNota == 0)
                return correlacao.cfop_saida;
            else
                return correlacao.cfop_entrada;
        }

        public override RetornoSincroDTO DownloadDados(int codigoEmpresa, long codigoLocal, DateTime? dataSincro = null, int pagina = 0, int nroRegistros = 0)
        {
            RetornoSincroDTO ret = new RetornoSincroDTO();
            CorrelacaoCFOPRepository repositorio = new CorrelacaoCFOPRepository(new MelbeTroContext());

            if (dataSincro == null)
            {
                ret.dados = repositorio.Consultar(c => c.loc_id == codigoLocal || c.loc_id == null);
            }
            else
            {
                // The comparison is strict, so rows stamped exactly at dataSincro are left out.
                ret.dados = repositorio.Consultar(c => (c.loc_id == codigoLocal || c.loc_id == null) && c.data_sincro > dataSincro);
            }

            ret.total = 1;
            return ret;
        }

        public CorrelacaoCfop IncluirCorrelacaoCfopLocal(long codigoLocal, List<MelbeTro.Domain.DTO.API.CorrelacaoCfop> dadosCorrelacao)
        {
            CorrelacaoCFOPRepository repositorio = new CorrelacaoCFOPRepository(new MelbeTroContext());
            CorrelacaoCfop retorno = null;

            foreach (var item in dadosCorrelacao)
            {
                // Pairs are matched on both codes only, with no check on location or note type.
                retorno = repositorio.Buscar(c => c.cfop_saida == item.cfop_saida && c.cfop_entrada == item.cfop_entrada);

                if (retorno == null)
                {
                    //Correlacao existe no servidor do local, inserir na base do servidor de API PDV
                    retorno = new CorrelacaoCfop(item.cfop_entrada, item.cfop_saida, TipoNotaCorrelacaoCFOP.MODELO_E_F, codigoLocal);

                    repositorio.Inserir(retorno);
                    // Each new pair is committed on its own, so pairs added before a failure stay
                    // stored.
                    repositorio.Commit();
                }
            }

            // Returns the found or inserted correlation for the last item only, or null when the
            // list is empty.
            return retorno;
        }
    }
}
