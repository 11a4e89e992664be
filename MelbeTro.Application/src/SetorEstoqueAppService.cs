/*
 * Creates, edits, deletes and queries stock sectors, each belonging to a warehouse identified by
 * aes_id. Every method builds its own repository over a new MelbeTroContext, so calls share no
 * state and each one commits its own work. Deleting relies on ListarPorArmazem, whose raw SQL
 * counts the ProdutoEstoque rows pointing at each sector, so only sectors with no linked product
 * stock are removed.
 */
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Domain.Interfaces.Repositories;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MelbeTro.Application
{
    public class SetorEstoqueAppService : ISetorEstoqueAppService
    {
        /// <summary>
        /// Builds the entity from the API DTO's warehouse, description and active flag, then
        /// inserts and commits it, returning that same instance.
        /// </summary>
        public Domain.Entities.SetorEstoque Incluir(Domain.DTO.API.SetorEstoque data)
        {
            var setorEstoqueRepository = new SetorEstoqueRepository(new MelbeTroContext());
            var SetorEstoque = new Domain.Entities.SetorEstoque(data.aes_id,
                                  data.ses_descricao,
                                   data.ses_ativo);
            setorEstoqueRepository.Inserir(SetorEstoque);
            setorEstoqueRepository.Commit();

            return SetorEstoque;
        }

        public Domain.Entities.SetorEstoque Editar(Domain.DTO.API.SetorEstoque data)
        {
            var setorEstoqueRepository = new SetorEstoqueRepository(new MelbeTroContext());
            // ses_id is nullable in the DTO, and .Value throws InvalidOperationException when it
            // is null, so edits require an id.
            var SetorEstoque = setorEstoqueRepository.BuscarPorId(data.ses_id.Value);

            SetorEstoque.SetAes_Id(data.aes_id);
            SetorEstoque.SetSes_Descricao(data.ses_descricao);
            SetorEstoque.SetSes_Ativo(data.ses_ativo);

            setorEstoqueRepository.Editar(SetorEstoque);
            setorEstoqueRepository.Commit();
            return SetorEstoque;
        }
        public Boolean Excluir(long codigoLocal, long aes_id)
        {
            var produtoEstoqueRepository = new ProdutoEstoqueRepository(new MelbeTroContext());
            var setorEstoqueRepository = new SetorEstoqueRepository(new MelbeTroContext());
            bool cod = false;
            // The result is an in-memory list wrapped with AsQueryable, so the foreach and the
            // later Count() both read that list instead of querying the database again.
            IEnumerable<SetorEstoqueDTO> registros = ListarPorArmazem(codigoLocal, aes_id);
            foreach (var item in registros)
            {
                // Only sectors with no related product stock are deleted; for sectors with Qtde 0,
                // 2 and 0, two are deleted and one is kept.
                if (item.Qtde == 0)
                {
                    var setorEstoque = setorEstoqueRepository.BuscarPorId(item.ses_id);
                    setorEstoqueRepository.Deletar(setorEstoque);
                }
            }
            // All deletions are saved in a single commit, which is skipped when the warehouse has
            // no sectors.
            if (registros.Count() > 0)
            {
                setorEstoqueRepository.Commit();
            }
            cod = true;
            return cod;
        }
        public Boolean ExcluirSetor(long codigoLocal, long ses_id)
        {
            var setorEstoqueRepository = new SetorEstoqueRepository(new MelbeTroContext());
            var produtoEstoqueRepository = new ProdutoEstoqueRepository(new MelbeTroContext());

            // The sector is deleted only when no ProdutoEstoque row references it, but the commit
            // runs and true is returned either way.
            if (produtoEstoqueRepository.Consultar(p => p.ses_id == ses_id).Count() == 0)
            { 
                var setorEstoque = setorEstoqueRepository.BuscarPorId(ses_id);
                setorEstoqueRepository.Deletar(setorEstoque);
            }
            setorEstoqueRepository.Commit();
                return true;
            }        

        public IQueryable<Domain.Entities.SetorEstoque> BuscarSetorEstoque(long codigoLocal, string ses_descricao)
        {
            var setorEstoqueRepository = new RepositoryBase<Domain.Entities.SetorEstoque>(new MelbeTroContext());
            var parametros = new List<object>();
            parametros.Add(codigoLocal);
            // The description is wrapped in wildcards for a contains match, so "cam" becomes
            // "%cam%"; a null description concatenates as empty, giving "%%".
            parametros.Add("%" + ses_descricao + "%");

            // {0} and {1} are filled from parametros in list order: location id, then description
            // pattern.
            var sql = @"select* from SetorEstoque inner join ArmazemEstoque on(SetorEstoque.aes_id = ArmazemEstoque.aes_id) where ArmazemEstoque.loc_id = {0} and SetorEstoque.ses_descricao like {1}";

            return setorEstoqueRepository.ComandoSql(sql, parametros);
        }

        public IQueryable<Domain.Entities.SetorEstoque> ListarAtivos(long codigoLocal, long aes_id)
        {
            var setorEstoqueRepository = new SetorEstoqueRepository(new MelbeTroContext());

            // Filters by warehouse id and active flag only.
            return setorEstoqueRepository.Consultar(m => m.aes_id == aes_id && m.ses_ativo == true);
        }
        public IQueryable<Domain.DTO.SetorEstoqueDTO> ListarPorArmazem(long codigoLocal, long aes_id)
        {
            var parametros = new List<object>();
            // The order of this list matches the placeholders: aes_id fills {0} and codigoLocal
            // fills {1}.
            parametros.Add(aes_id);
            parametros.Add(codigoLocal);
            var setorEstoqueRepository = new RepositoryBase<Domain.DTO.SetorEstoqueDTO>(new MelbeTroContext());

            // Qtde counts the ProdutoEstoque rows for each sector. Because the WHERE clause tests
            // ArmazemEstoque.loc_id, sectors with no matching warehouse row drop out despite the
            // left join.
            string sql = @"select SetorEstoque.*, (select count(*) from ProdutoEstoque where ProdutoEstoque.ses_id = SetorEstoque.ses_id) as Qtde 
                           from SetorEstoque left join ArmazemEstoque on (SetorEstoque.aes_id = ArmazemEstoque.aes_id) 
                           where SetorEstoque.aes_id = {0} and ArmazemEstoque.loc_id = {1}";

            var registrosSql = setorEstoqueRepository.ComandoSql(sql, parametros);
            List<SetorEstoqueDTO> registros = new List<SetorEstoqueDTO>();

            foreach (var item in registrosSql)
            {
                SetorEstoqueDTO local = new SetorEstoqueDTO();
                local.aes_id = item.aes_id;
                local.Qtde = item.Qtde;
                local.ses_ativo = item.ses_ativo;
                local.ses_descricao = item.ses_descricao;
                local.ses_id = item.ses_id;

                // Sectors with related product stock get a message explaining why they cannot be
                // deleted; others get an empty string.
                if (item.Qtde > 0)
                {
                    local.msgnaopodeexcluir = "Possui registros relacionados";
                }
                else
                {
                    local.msgnaopodeexcluir = "";
                }
                registros.Add(local);
            }
            return registros.AsQueryable();
        }
    }
}
