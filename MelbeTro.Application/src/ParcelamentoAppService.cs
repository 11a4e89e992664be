/*
 * Builds the sync download payload of Parcelamento records for one company, matched through each
 * record's Condicao.emp_id. When a sync moment is passed, only records changed after it are
 * included.
 */
using System;
using MelbeTro.Domain.Interfaces.Repository;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Helpers;
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.DTO.PdvSincro;

namespace MelbeTro.Application
{
    public class ParcelamentoAppService : EntidadeDownloadAppService, IParcelamentoAppService
    {
        public override RetornoSincroDTO DownloadDados(int codigoEmpresa, long codigoLocal, DateTime? dataSincro = null, int pagina = 0, int nroRegistros = 0)
        {
            var retornoSincro = new RetornoSincroDTO();
            var parcelamentoRepository = new RepositoryBase<Parcelamento>(new MelbeTroContext());
            // A null date means a full download. Otherwise the comparison is strict: with
            // dataSincro at 10:00, a record stamped exactly 10:00 is left out and one stamped
            // 10:01 is sent.
            if (dataSincro == null)
            {
                retornoSincro.dados = parcelamentoRepository.Consultar(p => p.Condicao.emp_id == codigoEmpresa); //todos
            }
            else
            {
                retornoSincro.dados = parcelamentoRepository.Consultar(p => p.Condicao.emp_id == codigoEmpresa && p.data_sincro > dataSincro); //do período
            }

            // total is set to 1 whatever number of records the query matched.
            retornoSincro.total = 1;
            return retornoSincro;
        }
    }
}
