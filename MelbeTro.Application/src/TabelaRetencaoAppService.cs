/*
 * Creates, edits, deletes and lists a company's retention tables. Each call opens its own new
 * context, so no tracked state is shared between calls. Each write ends with Commit on that
 * context.
 */
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Enuns;
using MelbeTro.Domain.Interfaces.Application;
using System;
using System.Linq;

namespace MelbeTro.Application
{
    public class TabelaRetencaoAppService : ITabelaRetencaoAppService
    {
        
        public TabelaRetencao Incluir(int codigoEmpresa, MelbeTro.Domain.DTO.API.TabelaRetencao ret)
        {


            var repository = new TabelaRetencaoRepository(new MelbeTroContext());
            // The company comes from codigoEmpresa, not from the DTO, and tar_tiporetencao is cast
            // straight to TipoRetencao.
            var tabelaRetencao = new TabelaRetencao(codigoEmpresa, ret.tar_descricao, ret.tar_percentuaretencao, (TipoRetencao)ret.tar_tiporetencao);
           
            repository.Inserir(tabelaRetencao);
            repository.Commit();
            return tabelaRetencao;
        }
        public TabelaRetencao Editar(MelbeTro.Domain.DTO.API.TabelaRetencao ret)
        {


            var repository = new TabelaRetencaoRepository(new MelbeTroContext());
            // Only description, type and percentage change; the owning company stays as stored.
            var tabelaRetencao = repository.BuscarPorId((long)ret.tar_id);
            tabelaRetencao.SetTar_Descricao(ret.tar_descricao);
            tabelaRetencao.SetTar_TipoRetencao((TipoRetencao)ret.tar_tiporetencao);
            tabelaRetencao.SetTar_PercentualRetencao(ret.tar_percentuaretencao);
            repository.Editar(tabelaRetencao);
            repository.Commit();
            return tabelaRetencao;
        }

        public bool Excluir(int id)
        {

            var repository = new TabelaRetencaoRepository(new MelbeTroContext());
            

            // Loads the row by id, deletes it, and returns true once Commit returns.
            var tabelaRetencao = repository.BuscarPorId(id);
            repository.Deletar(tabelaRetencao);
            
            repository.Commit();
            return true;
        }

        public IQueryable<TabelaRetencao> Listar(int codigoEmpresa, string filtro)
        {

            var repository = new TabelaRetencaoRepository(new MelbeTroContext());
            // With a null or empty filter, every table of the company is returned. Otherwise the
            // description must contain the filter, ignoring case; for example, the filter "ir"
            // matches the description "Retencao IR".
            if (string.IsNullOrEmpty(filtro))
            {
               return repository.Consultar(t => t.emp_id == codigoEmpresa);
            }
            else
                return repository.Consultar(t => t.emp_id == codigoEmpresa && t.tar_descricao.ToLower().Contains(filtro.ToLower()));

        }
    }
}
