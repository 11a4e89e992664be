/*
 * Deletes, looks up, lists, deactivates and downloads PIS/COFINS tax records. Each method builds
 * its own repository on a new context, so calls share no state. Changes go through Deletar or
 * Editar and are saved by the Commit that follows. DownloadDados filters by company and, when
 * given a sync date, by change time.
 */
using System;
using System.Linq;
using System.Web;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Data.Repositories;
using MelbeTro.Data.Context;
using MelbeTro.Domain.DTO.PdvSincro;

namespace MelbeTro.Application
{
    public partial class TributacaoPisCofinsAppService : EntidadeDownloadAppService, ITributacaoPisCofinsAppService
    {
        /// <summary>
        /// Removes the row found by id alone, with no company check, and returns true after Commit.
        /// </summary>
        public bool Excluir(long codigoPisCofins)
        {
            var rep = new TributacaoPisCofinsRepository(new MelbeTroContext());
            var pis = rep.BuscarPorId(codigoPisCofins);
            rep.Deletar(pis);
            rep.Commit();
            return true;
        }

        public TributacaoPisCofins Buscar(int codigoEmpresa, long codigoPisCofins)
        {
            var rep = new TributacaoPisCofinsRepository(new MelbeTroContext());
            return rep.Buscar(c => c.emp_id == codigoEmpresa && c.pis_id == codigoPisCofins);
        }

        public IQueryable<TributacaoPisCofins> ListarAtivos(int codigoEmpresa)
        {
            var rep = new TributacaoPisCofinsRepository(new MelbeTroContext());
            return rep.Consultar(c => c.emp_id == codigoEmpresa && c.pis_ativo == true);
        }

        /// <summary>
        /// Only clears the active flag. ListarAtivos then skips the record, while Buscar and
        /// DownloadDados still return it.
        /// </summary>
        public TributacaoPisCofins Inativar(long idPis)
        {
            var rep = new TributacaoPisCofinsRepository(new MelbeTroContext());
            var pis = rep.BuscarPorId(idPis);
            pis.SetPis_Ativo(false);
            rep.Editar(pis);
            rep.Commit();
            return pis;
        }

        public override RetornoSincroDTO DownloadDados(int codigoEmpresa, long codigoLocal, DateTime? dataSincro = null, int pagina = 0, int nroRegistros = 0)
        {
            RetornoSincroDTO ret = new RetornoSincroDTO();
            var rep = new TributacaoPisCofinsRepository(new MelbeTroContext());
            if (dataSincro == null)
            {
                ret.dados = rep.Consultar(f => f.emp_id == codigoEmpresa);
            }
            else
            {
                // The comparison is strict, so a record whose data_sincro equals the given date is
                // left out.
                ret.dados = rep.Consultar(f => f.emp_id == codigoEmpresa && f.data_sincro > dataSincro);
            }
            ret.total = 1;
            return ret;
        }
    }
}
