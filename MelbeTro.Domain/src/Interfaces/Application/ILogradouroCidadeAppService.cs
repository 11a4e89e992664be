/*
 * Declares creating a LogradouroCidade and reading its Estado or its DTO by code.
 */
using System;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.DTO;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface ILogradouroCidadeAppService
    {
        /// <summary>
        /// Only codigoLogradouro is required; the cep, cidade and bairro codes may be null.
        /// </summary>
        LogradouroCidade Incluir(Int32? codigoCep, Int32 codigoLogradouro, Int32? codigoCidade, Int64? codigoBairro);
        Estado RetornaEstado(Int32 codigoLogradouroCidade);
        LogradouroCidadeDTO BuscarLogradouroCidade(Int32 codigoLogradouroCidade, Int32 estrangeiro);
        
    }
}
