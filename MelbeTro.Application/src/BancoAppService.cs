/*
 * Serves bank records: filtered or full listings, lookup by code, an existence check, and the full
 * bank list for a sync download. Every method builds its own repository over a fresh context, so
 * calls share no state.
 */
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.DTO.PdvSincro;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using System;
using System.Linq;

namespace MelbeTro.Application
{
    public class BancoAppService : EntidadeDownloadAppService, IBancoAppService
    {
        public IQueryable<Banco> Listar(string filtro = null)
        {
            var bancoRepository = new BancoRepository(new MelbeTroContext());

            if (!String.IsNullOrEmpty(filtro))
            {
                // Lowercases both sides so matching ignores case, e.g. filter "BRA" matches a
                // description "Banco do Brasil"; a null or empty filter returns all banks instead.
                return bancoRepository.Consultar((c) => c.ban_descricao.ToLower().Contains(filtro.ToLower()));
            }
            else
            {
                return bancoRepository.ListarTodos();
            }
        }

        public Banco BuscarPorId(string codigoBanco)
        {
            var repoBanco = new BancoRepository(new MelbeTroContext());
            return repoBanco.BuscarPorId(codigoBanco);
        }

        public override RetornoSincroDTO DownloadDados(Int32 codigoEmpresa, Int64 codigoLocal, DateTime? dataSincro = null, Int32 pagina = 0, Int32 nroRegistros = 0)
        {
            BancoRepository repoBanco = new BancoRepository(new MelbeTroContext());

            // Sends every bank in one response with total fixed at 1, whatever company, location,
            // date or paging values are passed.
            return new RetornoSincroDTO()
            {
                dados = repoBanco.ListarTodos(),
                total = 1
            };
        }

        public Boolean VerificaBanco(string bancoId)
        {
            // A null lookup result means no bank has that id.
            if ((new BancoRepository(new MelbeTroContext()).Buscar(b => b.ban_id == bancoId)) == null)
            {
                return false;
            }

            return true;
        }
    }
}
