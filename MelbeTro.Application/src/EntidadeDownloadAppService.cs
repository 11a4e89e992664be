/*
 * Abstract base whose subclasses must return a RetornoSincroDTO for a company code and location
 * code, given an optional date and two int arguments that default to zero.
 */
using MelbeTro.Domain.DTO.PdvSincro;
using System;

namespace MelbeTro.Application
{
    public abstract class EntidadeDownloadAppService
    {
        public abstract RetornoSincroDTO DownloadDados(int codigoEmpresa, long codigoLocal, DateTime? dataSincro = null, int pagina = 0, int nroRegistros = 0);
    }
}
