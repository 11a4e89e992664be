/*
 * Cheque service per location: several ways to add cheques, a paged listing with a matching count,
 * return codes, status changes, returning a customer's cheque, and CRM summary data.
 */
using Newtonsoft.Json;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.DTO.API;
using MelbeTro.Domain.DTO.ClienteCRM;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Enuns;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IChequeAppService
    {
        /// <summary>
        /// Adds from a Cheques DTO and can link a current-account movement id; Incluir takes the
        /// entity and IncluirCheques takes a list of DTO.API.Cheque.
        /// </summary>
        Entities.Cheque IncluirCheque(long codigoLocal, Cheques dados, long? movimentoContaCorrenteId = null);
        IQueryable<ListaChequeDTO> Listar(long codigoLocal, string filtro = null, string ordem = null, int? pagina = null, int? nroRegistros = null, int? status = null);
        int TotalRegistros(long codigoLocal, string filtro = null, int? status = null);
        Entities.Cheque Incluir(Entities.Cheque dados, long? ctc_id = null);
        bool IncluirCheques(List<DTO.API.Cheque> dados, long codigoLocal, long? ctc_id = null);
        Entities.Cheque IncluirSemRegistroDeEntrada(Entities.Cheque dados);
        bool VerificarCheque(dynamic dados);

        IQueryable<CodigoDevolucaoCheque> ListarCodigosDevolucao(string filtro = null);
        bool ModificarStatusCheque(long idCheque, StatusCheque statusCheque);
        void DevolverChequeCliente(long idMovimentoContaCorrente);
        /// <summary>
        /// The default for dataInicial is null, as for dataFinal, since a DateTime? defaults to
        /// null.
        /// </summary>
        DTO.ClienteCRM.ChequeDTO RetornaDadosChequeCRM(int codigoEmpresa, long codigoLocal, long codigoPessoa, DateTime? dataInicial = default, DateTime? dataFinal = null);
    }
}
