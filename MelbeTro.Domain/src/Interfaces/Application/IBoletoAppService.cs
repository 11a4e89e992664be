/*
 * Generates boletos from an invoice code, prints them by boleto code, reads return files from a
 * stream and lists boletos by date, customer and bank.
 */
using System;
using System.IO;
using System.Linq;
using MelbeTro.Domain.DTO;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IBoletoAppService
    {
        #region Novo boleto

        byte[] GerarBoleto(long? codigoLocal, string codigoNota);
        void LerRetorno(Stream arquivo);
        IQueryable<BoletoDTO> ListarBoletos(DateTime? dataInicial, DateTime? dataFinal, long? codigoCliente, string codigoBanco, string filtro=null);
        byte[] ImprimirBoleto(long? codigoLocal, string codigoBoleto);

        #endregion
    }
}
