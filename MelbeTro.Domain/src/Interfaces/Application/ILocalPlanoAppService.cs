/*
 * Declares how the LocalPlano of a local is created, fetched, switched and checked for being
 * current.
 */
using MelbeTro.Domain.Entities;
using System;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface ILocalPlanoAppService
    {
        LocalPlano BuscarPorId(long localPlanoId);
        /// <summary>
        /// numeroPdvs defaults to 0 and periodoAssinatura to 1 when omitted; both dates must be
        /// passed.
        /// </summary>
        LocalPlano Incluir(int codigoPlano, long codigoLocal, bool planoLocalAtivoInativo, bool periodoTeste, DateTime dataInclusao, DateTime dataValidade, int numeroPdvs = 0, int periodoAssinatura = 1);
        LocalPlano RetornaLocalPlanoUsuario(long codigoUsuario, long codigoLocal);
        LocalPlano MudarLocalPlanoUsuario(long codigoLocalPlano, int novoPlano);

        LocalPlano RetornaPlanoAtual(long codigoLocal);
        bool LocalPossuiPlanoAtualmente(long codigoLocal);

    }
}
