/*
 * Declares version lookup by Guid, lookup of the latest version by number, and creation without
 * arguments.
 */
using MelbeTro.Domain.Entities;
using System;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IVersaoAppService
    {
        Versao BuscarPorId(Guid idVersao);
        Versao BuscarUltimaVersao(long numeroVersao);
        Versao Incluir();
    }
}
