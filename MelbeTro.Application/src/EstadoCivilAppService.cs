/*
 * Serves marital status (EstadoCivil) records, both as a listing with an optional case-insensitive
 * description filter and as a sync download that is either full or incremental by data_sincro.
 */
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.DTO.PdvSincro;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using System;
using System.Data.Entity;
using System.Linq;

namespace MelbeTro.Application
{
    public class EstadoCivilAppService : EntidadeDownloadAppService, IEstadoCivilAppService
    {

        public IQueryable<EstadoCivil> ListarEstadoCivil(string filtro = null)
        {
            EstadoCivilRepository rep = new EstadoCivilRepository(new MelbeTroContext());

            if (string.IsNullOrEmpty(filtro))
            {
                return rep.ListarTodos();
            }

            // Both sides are upper-cased, so "solteiro" matches "SOLTEIRO", and the whole filter
            // is matched as one substring.
            return rep.Consultar(e => e.ecv_descricao.ToUpper().Contains(filtro.ToUpper()));
        }

        public override RetornoSincroDTO DownloadDados(int codigoEmpresa, long codigoLocal, DateTime? dataSincro = null, int pagina = 0, int nroRegistros = 0)
        {
            RetornoSincroDTO dto = new RetornoSincroDTO();

            EstadoCivilRepository rep = new EstadoCivilRepository(new MelbeTroContext());

            // Without dataSincro every row is sent. With it, only rows whose data_sincro is
            // strictly later are sent, so a row stamped exactly at dataSincro is left out.
            if (!dataSincro.HasValue)
            {
                dto.dados = rep.ListarTodos();
            }
            else
            {
                dto.dados = rep.Consultar(e => e.data_sincro > dataSincro);
            }

            // Paging arguments are ignored and total stays 1.
            dto.total = 1;
            return dto;
        }
    }
}
