/*
 * Declares Local operations: lookups by code or cnpj, listings per user or per company, creation
 * and editing, address, UF and company lookups, and checks of a senha gerencial.
 */
using MelbeTro.Domain.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using MelbeTro.Domain.DTO;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface ILocalAppService
    {
        IQueryable<Local> ListarLocalUsuario(long codigoUsuario, int codigoEmpresa);
        /// <summary>
        /// Same parameters as ListarLocalUsuario plus an optional filtro that defaults to null.
        /// </summary>
        IQueryable<Local> ListarLocalUsuarioNewSelect(long codigoUsuario, int codigoEmpresa, string filtro = null);
        Local BuscarLocal(string cnpj);
        Local BuscarLocalDaEmpresa(long codigoEmpresa, string cnpjLocal);
        IEnumerable<Local> PesquisarLocal(long codigoEmpresa, string cnpjLocal);
        /// <summary>
        /// Overloads BuscarLocal(string): the argument type alone decides whether the lookup is by
        /// cnpj or by numeric code.
        /// </summary>
        Local BuscarLocal(long codigoLocal);
        Local Incluir(Int32 codigoEmpresa, int codigoLogradouroCidade, String codigoLocal, String descricaoLocal,
            String cnpj, String siglaEstado, String inscricaoEstadual, String telefone, String numeroEstabelecimento, String complemento
            , String enderecoEmail, int tipoContribuinte);

        /// <summary>
        /// Defaults when omitted: no filtro, apenasAtivas false and ordem "+loc_codigo".
        /// </summary>
        IQueryable<Local> ListarFiliaisEmpresa(int codigoEmpresa, string filtro = null, bool apenasAtivas = false, string ordem = "+loc_codigo");

        IQueryable<Local> verificaMatriz(int codigoEmpresa, string cnpj);

        /// <summary>
        /// This Incluir overload takes a DTO.API.Local instead of the loose fields above; Editar
        /// takes the same DTO.
        /// </summary>
        Local Incluir(int codigoEmpresa, DTO.API.Local filial);
        Local Editar(int codigoEmpresa, DTO.API.Local filial);
        string RetornaUfLocal(long codigoLocal);
        int RetornaEmpresaId(long localId);
        LogradouroCidadeDTO RetornaEndereco(long codigoLocal);


        bool PossuiSenhaGerencial(long codigoLocal);
        bool ValidarSenhaGerencial(long codigoLocal, string senhaGerencial);
    }
}
