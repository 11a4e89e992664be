/*
 * Declares Contador account operations: lookup by empresa or id, create and edit from the
 * API.Contador DTO, and login by email and senha. Password change and activation share the
 * API.AlterarSenha DTO, and NFe XML bytes are returned in batches chosen by
 * API.FiltroDownloadLoteXmlNFe.
 */
using MelbeTro.Domain.DTO;
using API = MelbeTro.Domain.DTO.API;
using MelbeTro.Domain.Entities;
using System.Collections.Generic;
using System.Linq;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IContadorAppService
    {
        Contador BuscarContador(int codigoEmpresa);
        Contador IncluirContador(int codigoEmpresa, API.Contador contador);
        Contador EditarContador(int codigoEmpresa, API.Contador contador);
        Contador EfetuarLogin(string email, string senha);
        bool AlterarSenha(API.AlterarSenha dadosAlterarSenha);
        bool AtivarConta(API.AlterarSenha dadosConta);
        bool EsqueciMinhaSenha(string emailContador);
        Contador BuscarPorId(long idContador);
        IQueryable<ClientesContadorDTO> RetornaClientesContador(long codigoContador);
        List<BytesLoteXmlNFeDTO> DownloadLoteXmlNfe(API.FiltroDownloadLoteXmlNFe filtros);
    }
}
