/*
 * Declares fiscal validity period operations per company: a paged listing wrapped in RetornoHttp,
 * include and edit from a description and start date, and delete by id.
 */
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.ValueObjects;
using System;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IVigenciaFiscalAppService
    {
        RetornoHttp<VigenciaFiscal> Listar(int codigoEmpresa, string filtro = null, int pagina = 0, int nroRegistros = 0, string ordem = "");
        VigenciaFiscal Incluir(int codigoEmpresa, string vig_descricao, DateTime vig_datainicial);
        VigenciaFiscal Editar(long vig_id, int codigoEmpresa, string vig_descricao, DateTime vig_datainicial);
        bool Excluir(long vig_id);
    }
}
