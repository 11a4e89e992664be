/*
 * Fetches ICMS assessment rows for a location, a period and a date range.
 */
using MelbeTro.Domain.Entities.SPED.SpedFiscal;
using System;
using System.Collections.Generic;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IApuracaoIcmsAppService
    {
        List<ApuracaoIcms> BuscarIcms(long codigoLocal, int periodo, DateTime dataInicial, DateTime dataFinal);
    }
}
