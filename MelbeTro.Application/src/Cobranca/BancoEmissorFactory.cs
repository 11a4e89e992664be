using MelbeTro.Domain.Interfaces.Application.Cobranca;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace MelbeTro.Application.Cobranca
{
    /// <summary>
    /// Picks the Pix strategy by bank code. Each strategy instance is created once, and every
    /// request gets its own copy of it.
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
                // A shallow copy, so Configurar on it cannot change the settings of another
                // company's request in progress; the copies share the token service and provider.
                return (IServicoPixStrategy)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(estrategia, null);
            }

            // An unknown code throws NotImplementedException; null is never returned.
            throw new NotImplementedException($"Banco emissor com código {codigoBanco} não implementado.");
        }
    }
}
