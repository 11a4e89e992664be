/*
 * Declares Empresa operations: the matriz Local, empresa lists per user, creation from a dynamic
 * payload, activation by id or by email and senha, and a logo update. BuscarEmpresa is overloaded:
 * a string cnpj returns DTOs, and an int id returns the entity.
 */
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.Entities;
using System.Collections.Generic;
using System.Linq;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IEmpresaAppService
    {
        Local RetornaDadosMatriz(int codigoEmpresa);

        IQueryable<Empresa> ListarEmpresasLocalUsuario(long codigoUsuario);
        IQueryable<Empresa> ListarEmpresasLocalUsuarioNewSelect(long codigoUsuario, string filtro = null);
        IEnumerable<NovaEmpresaDTO> BuscarEmpresa(string cnpj);
        RetornoNovaEmpresaDTO Incluir(dynamic empresa);
        Empresa AtivarEmpresa(int emp_id);
        bool AtivarNovaEmpresa(string email, string senhaUsuario);
        Empresa BuscarEmpresa(int codigoEmpresa);

        bool EditarLogoEmpresa(int emp_id, string logo);
    }
}
