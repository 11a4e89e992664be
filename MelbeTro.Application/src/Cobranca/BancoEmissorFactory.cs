using MelbeTro.Domain.Interfaces.Application.Cobranca;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MelbeTro.Application.Cobranca
{
    /// <summary>
    /// Picks the Pix strategy by bank code. Each strategy instance is created once and reused for
    /// every request.
    /// </summary>
    public class BancoEmissorFactory : IBancoEmissorFactory
    {
        private readonly IDictionary<string, IServicoPixStrategy> _estrategias;

        public BancoEmissorFactory(IServicoPixStrategy[] estrategias)
        {
            // ToDictionary throws if two strategies report the same bank code, so codes must be
            // unique.
            _estrategias = estrategias.ToDictionary(e => e.CodigoBanco, e => e);
        }

        public IServicoPixStrategy CriarBancoEmissorPix(string codigoBanco)
        {
            if (_estrategias.TryGetValue(codigoBanco, out var estrategia))
            {
                return estrategia;
            }

            // An unknown code throws NotImplementedException; null is never returned.
            throw new NotImplementedException($"Banco emissor com código {codigoBanco} não implementado.");
        }
    }
}
