/*
 * Manages stock warehouses, each belonging to a location and owning a set of stock sectors handled
 * by SetorEstoqueAppService. Each method builds its own repositories over a new MelbeTroContext,
 * so nothing is shared between calls. Creating or editing a warehouse saves the warehouse row
 * first, then creates, edits or removes its sectors from the request's sector list. Deletion is
 * refused while any product stock still points at the warehouse or one of its sectors. Listing
 * uses LINQ over the repository, and the description search uses a raw SQL command.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.Interfaces.Application;
using System.Data.SqlClient;
using MelbeTro.Domain.Interfaces.Repositories; 
using MelbeTro.Helpers;

namespace MelbeTro.Application
{
    public class ArmazemEstoqueAppService : IArmazemEstoqueAppService
    {
        /// <summary>
        /// Returns a deferred query, so it only runs when the caller enumerates it. With a filter,
        /// a warehouse matches by case-insensitive substring on description, address, district or
        /// number, or by exact id.
        /// </summary>
        public IQueryable<ArmazemEstoque> ListarTodas(long loc_id, string filtro = null, bool apenasAtivos = false)
        {
            var repository = new ArmazemEstoqueRepository(new MelbeTroContext());
            if (!string.IsNullOrEmpty(filtro))
            {
                // The digits extracted from the filter are tried as an id. If parsing fails the
                // value stays 0, so the id test only matches an aes_id of 0 while the text tests
                // still apply.
                int.TryParse(TextoHelper.RetornaNumeros(filtro), out int idArmazemEstoqueFiltro);
                if (apenasAtivos)
                {
                    return repository.Consultar(a => a.loc_id == loc_id && a.aes_ativo == true && (a.aes_descricao.ToLower().Contains(filtro.ToLower())
                     || a.aes_id == idArmazemEstoqueFiltro || a.aes_endereco.ToLower().Contains(filtro.ToLower()) || a.aes_bairro.ToLower().Contains(filtro.ToLower()) || a.aes_numero.ToLower().Contains(filtro.ToLower())));
                }
                else
                {
                    return repository.Consultar(a => a.loc_id == loc_id && (a.aes_descricao.ToLower().Contains(filtro.ToLower())
                    || a.aes_id == idArmazemEstoqueFiltro || a.aes_endereco.ToLower().Contains(filtro.ToLower()) || a.aes_bairro.ToLower().Contains(filtro.ToLower()) || a.aes_numero.ToLower().Contains(filtro.ToLower())));
                }
            }
            else
            {
                // Without a filter, apenasAtivos false makes the second condition always true, so
                // every warehouse of the location is returned.
                return repository.Consultar(a => a.loc_id == loc_id && (!apenasAtivos || a.aes_ativo == true));
            }
        }
        public ArmazemEstoque Incluir(MelbeTro.Domain.DTO.API.ArmazemEstoque data)
        {
            var repository = new ArmazemEstoqueRepository(new MelbeTroContext());
            ArmazemEstoque armazem = new ArmazemEstoque(data.loc_id, data.aes_descricao, data.aes_endereco, data.aes_bairro, data.aes_numero, data.aes_ativo);
            repository.Inserir(armazem);
            // The commit comes before the sectors are created, so they are given the aes_id that
            // the save assigned to the warehouse. A null data.setor throws at the foreach, after
            // the warehouse is already saved.
            repository.Commit();

            SetorEstoqueAppService setorEstoqueAppService = new SetorEstoqueAppService();
            foreach (MelbeTro.Domain.DTO.API.SetorEstoque setor in data.setor)
            {
                setor.aes_id = armazem.aes_id;
                setorEstoqueAppService.Incluir(setor);
            }

            return armazem;

        }
        public ArmazemEstoque Editar(MelbeTro.Domain.DTO.API.ArmazemEstoque data)
        {
            var repository = new ArmazemEstoqueRepository(new MelbeTroContext());
            var produtoEstoqueRepository = new ProdutoEstoqueRepository(new MelbeTroContext());
            var setorEstoqueRepository = new SetorEstoqueRepository(new MelbeTroContext());

            // A null data.aes_id throws here before anything is changed.
            var armazem = repository.BuscarPorId((long)data.aes_id);
            armazem.SetLoc_Id(data.loc_id);
            armazem.SetAes_Descricao(data.aes_descricao);
            armazem.SetAes_Endereco(data.aes_endereco);
            armazem.SetAes_Bairro(data.aes_bairro);
            armazem.SetAes_Numero(data.aes_numero);
            armazem.SetAes_Ativo(data.aes_ativo);

            repository.Editar(armazem);
            repository.Commit();

            SetorEstoqueAppService setorEstoqueAppService = new SetorEstoqueAppService();
            long _aes_id = data.aes_id.Value;
            // Removes the stored sectors that the request no longer lists. A stored sector is kept
            // only when the request has an entry with the same positive ses_id. Example: stored
            // sectors 5, 6 and 7 with request entries {ses_id 5} and {ses_id null} delete 6 and 7.
            foreach (SetorEstoque setorExistente in setorEstoqueRepository.Consultar(s => s.aes_id == _aes_id))
            {
                bool excluir = true;
                foreach (MelbeTro.Domain.DTO.API.SetorEstoque setor in data.setor)
                {
                    if (setor.ses_id.HasValue && setorExistente.ses_id == setor.ses_id && setor.ses_id > 0)
                    {
                        excluir = false;
                    }
                }
                if (excluir)
                {
                    setorEstoqueAppService.ExcluirSetor(data.loc_id, setorExistente.ses_id);
                }
            }

            // Entries without ses_id are created under this warehouse. Every entry with a value is
            // edited, including 0 or negative ids that the removal step did not count as matches.
            // In the example, 5 is edited and the null entry is created.
            foreach (MelbeTro.Domain.DTO.API.SetorEstoque setor in data.setor)
            {
                if (!setor.ses_id.HasValue)
                {
                    setor.aes_id = _aes_id;
                    setorEstoqueAppService.Incluir(setor);
                }
                else
                {
                    setorEstoqueAppService.Editar(setor);
                }
            }

            return armazem;
        }
        public bool Excluir(long codigoLocal, long aes_id)
        {
            var repository = new ArmazemEstoqueRepository(new MelbeTroContext());
            var produtoEstoqueRepository = new ProdutoEstoqueRepository(new MelbeTroContext());
            var setorEstoqueRepository = new SetorEstoqueRepository(new MelbeTroContext());

            // Gathers the product stock rows linked to the warehouse directly or to any of its
            // sectors. Any such row blocks the deletion.
            var setores = setorEstoqueRepository.Consultar(s => s.aes_id == aes_id);
            var produtosEstoque = produtoEstoqueRepository.Consultar(p => p.aes_id == aes_id).ToList();
            foreach(var item in setores)
            {
                foreach(var prod in produtoEstoqueRepository.Consultar(p => p.ses_id == item.ses_id))
                {
                    produtosEstoque.Add(prod);
                }
            }

            if (produtosEstoque.Count() == 0)
            {
                ArmazemEstoque armazem = repository.BuscarPorId(aes_id);
                SetorEstoqueAppService setorEstoqueAppService = new SetorEstoqueAppService();
                // Sectors are removed through their own service before the warehouse row is
                // deleted and committed.
                setorEstoqueAppService.Excluir(codigoLocal, aes_id);
                repository.Deletar(armazem);
                repository.Commit();

                return true;
            }
            else
            {
                // The method never returns false: it either deletes and returns true, or throws.
                throw new System.InvalidOperationException();
            }
        }
        public IEnumerable<ArmazemEstoque> BuscarArmazemEstoque(long codigoLocal, string aes_descricao)
        {
            var _repository = new RepositoryBase<ArmazemEstoque>(new MelbeTroContext());

            List<object> dbParameters = new List<object>();
            dbParameters.Add(codigoLocal);
            // The description is wrapped in % for a substring match. A null description gives
            // "%%", which matches every non-null description.
            dbParameters.Add("%" + aes_descricao + "%");

            // ilike is PostgreSQL's case-insensitive LIKE. {0} and {1} are filled by position from
            // dbParameters.
            string _sql = @" SELECT distinct * from ArmazemEstoque WHERE loc_id = {0} AND aes_descricao ilike {1}";

            return _repository.ComandoSql(_sql, dbParameters);
        }
    }
}
